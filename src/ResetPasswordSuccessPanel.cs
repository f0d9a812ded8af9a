using UnityEngine;

public class ResetPasswordSuccessPanel : TransitionPanel {
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(68);
    }

    public void OnOkayButtonClicked()
    {
        // Okay behaves exactly like the back button.
        OnBackButtonClicked();
    }
}
