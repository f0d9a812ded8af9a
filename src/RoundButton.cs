/*
 * Shows one round's entry and forwards its 0-indexed round to the overview panel when clicked.
 * SetButtonEnabled switches the button, its collider and the more-arrow together, so the entry can
 * be shown but made unclickable.
 */
using UnityEngine;

public class RoundButton : MonoBehaviour
{
	public OverviewPanel m_overviewPanel;
	public Color m_backgroundColor = Color.white;
	public Color m_youNumberColor;
	public Color m_themNumberColor;
	public Color m_unsetNumberColor;

	/// <summary>0-indexed as expected - 0th element refers to round 1</summary>
	public int m_roundIndex;

	public UILabel m_youLabel;
	public UILabel m_themLabel;
	public UILabel m_roundLabel;
	public UISprite m_moreArrowSprite;
	public UISlicedSprite m_backgroundSprite;

	public void SetButtonEnabled(bool enabled)
	{
		// The background color is set back to m_backgroundColor on every call, whether the button
		// is being enabled or disabled.
		m_backgroundSprite.color = m_backgroundColor;

		UIButton button = GetComponent<UIButton>();

		button.enabled = enabled;

		collider.enabled = enabled;

		m_moreArrowSprite.enabled = enabled;
	}

	public void OnClick()
	{
		m_overviewPanel.OnRoundButtonClicked(m_roundIndex);
	}
}
