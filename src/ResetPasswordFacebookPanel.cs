/*
 * Small-header notice panel whose Okay button just does the back navigation.
 */
using UnityEngine;

public class ResetPasswordFacebookPanel : TransitionPanel {
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }

    public void OnOkayButtonClicked()
    {
        OnBackButtonClicked();
    }
}
