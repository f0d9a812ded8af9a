/// <summary>
/// Shown when a rejected challenge has no reason; the okay button behaves like back.
/// </summary>
public class ChallengeResponseRequiredPanel : TransitionPanel
{
	protected override void OnTransitionStarting()
	{
		// there's a small frame-lag between setting the header's panel height and calculating the screenTop so
		// we need to set the panel's height before hand to guarantee that the headerWidget's position is correct
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}

	public void OnOkayButtonClicked()
	{
		OnBackButtonClicked();
	}
}
