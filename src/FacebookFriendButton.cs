using UnityEngine;

/// <summary>
/// One row of SelectFacebookFriendPanel: a Facebook friend's name and profile picture. A tap picks
/// the friend as the opponent.
/// </summary>
public class FacebookFriendButton : MonoBehaviour
{
	private SelectFacebookFriendPanel m_selectFacebookFriendPanel;

	public string m_facebookId;
	public string m_displayName;

	public UILabel m_nameLabel;
	public UITexture m_profilePicture;
	public UISlicedSprite m_backgroundSprite;

	/// <summary>
	/// The picture stays hidden until UpdateIcon gives it a texture. Drag events go to
	/// forwardEventsTarget so the list scrolls when a drag starts on a row. Sets the row's
	/// LayoutItem height.
	/// </summary>
	public void Initialize(FBFriendInfo friendInfo, SelectFacebookFriendPanel panel, GameObject forwardEventsTarget)
	{
		m_selectFacebookFriendPanel = panel;
		m_facebookId = friendInfo.m_id;
		m_displayName = friendInfo.m_name;

		UIForwardEvents forwardEvents = this.GetComponent<UIForwardEvents>();
		if (null != forwardEvents)
		{
			forwardEvents.target = forwardEventsTarget;
		}

		m_nameLabel.text = m_displayName;
		FCUtility.TruncateLabel(m_nameLabel);

		// The row is measured with every widget shown, so its height does not depend on whether the
		// picture has arrived or the row is pressed.
		m_profilePicture.enabled = true;
		m_backgroundSprite.enabled = true;
		this.GetComponent<LayoutItem>().CalculateHeight();

		UpdateIcon(null);
		SetBackgroundEnabled(false);
	}

	/// <summary>
	/// A null texture hides the picture.
	/// </summary>
	public void UpdateIcon(Texture2D facebookTexture)
	{
		m_profilePicture.mainTexture = facebookTexture;
		m_profilePicture.enabled = (facebookTexture != null);
	}

	public bool HasIcon()
	{
		return m_profilePicture.mainTexture != null;
	}

	/// <summary>
	/// OnClick and OnPress arrive as NGUI event messages.
	/// </summary>
	private void OnClick()
	{
		m_selectFacebookFriendPanel.OnFacebookFriendButtonClicked(this);
	}

	private void OnPress(bool isPressed)
	{
		// The background shows only while the row is held down.
		SetBackgroundEnabled(isPressed);
	}

	private void SetBackgroundEnabled(bool enabled)
	{
		m_backgroundSprite.enabled = enabled;
	}
}
