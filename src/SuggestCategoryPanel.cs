using UnityEngine;

/// <summary>
/// Panel that allows user to suggest a category.
/// </summary>
public class SuggestCategoryPanel : TransitionPanel
{
    public UnableToConnectPanel m_unableToConnectPanel;
    public UnknownErrorPanel m_unknownErrorPanel;
    public CategorySuggestionSuccessPanel m_categorySuggestionSuccessPanel;
    public UIInput m_suggestionInput;
    
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }
    
    /// <summary>
    /// Clear the suggestion input field.
    /// </summary>
    public void ResetField()
    {
        m_suggestionInput.text = string.Empty;
    }
    
    /// <summary>
    /// Called when submitting a category suggestion.
    /// </summary>
    public void OnSendButtonClicked()
    {
        string suggestion = m_suggestionInput.text;
        
        // ignore if suggestion is empty
        if(suggestion.Trim().Equals(string.Empty))
        {
            return;
        }
        
        suggestion = suggestion.ToLower();
        
        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);
        
        SocialCoreManager.GetInstance().SuggestCategory(suggestion, OnSuggestCategoryResponse);
    }
    
    /// <summary>
    /// Response handler for SocialCoreManager.SuggestCategory
    /// </summary>
    /// <param name="status">Status from SocialCoreManager.SuggestCategory</param>
    public void OnSuggestCategoryResponse(SocialCoreStatus status)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);
        
        if(status == SocialCoreStatus.RequestTimedOut ||
           status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
            return;
        }
        
        if(status == SocialCoreStatus.Success)
        {
            m_transitionManager.TransitionForward(m_categorySuggestionSuccessPanel);
            return;
        }
        
        m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
}
