/// <summary>
/// Message screen. Okay returns the same way as back.
/// </summary>
public class EmailUnavailablePanel : TransitionPanel
{
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(68f);
  }

  public void OnOkayButtonClicked()
  {
    OnBackButtonClicked();
  }
}
