/*
 * A small panel shown after a category suggestion is sent: it uses the small header, and its Okay
 * button clears the suggestion field and goes back.
 */
using UnityEngine;

public class CategorySuggestionSuccessPanel : TransitionPanel
{
    public SuggestCategoryPanel m_suggestCategoryPanel;

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }

    public void OnOkayButtonClicked()
    {
        m_suggestCategoryPanel.ResetField();
        OnBackButtonClicked();
    }
}
