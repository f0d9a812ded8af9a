/// <summary>
/// Shows an error screen with the small header, whose okay button acts as the back button.
/// </summary>
public class EmailAddressNotFoundPanel : TransitionPanel
{
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void OnOkayButtonClicked()
  {
    OnBackButtonClicked();
  }
}
