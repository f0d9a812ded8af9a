using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the player's Facebook friends who have the game, with their names and profile pictures.
/// Picking one fills in ConfirmFacebookGamePanel and moves on to it. The list is rebuilt only when
/// ShouldPopulate is set, that is when fresh friend data has arrived.
/// </summary>
public class SelectFacebookFriendPanel : TransitionPanel
{
	// Child panels
	public ConfirmFacebookGamePanel m_confirmFacebookGamePanel;

	// UI elements
	public UIPanel m_uiPanel;
	public UIDragPanelContents m_dragPanelContents;
	public UIScrollBar m_scrollBar;
	public VerticalLayout m_layout;
	public Transform m_facebookFriendButtonPrefab;

	public float m_topPadding;
	public float m_bottomPadding;

	// private members
	private UIDraggablePanel m_draggablePanel;
	private FBFriendInfo[] m_friendInfo;
	private bool m_shouldPopulate;
	private List<FacebookFriendButton> m_buttons;
	private Dictionary<string, FacebookFriendButton> m_buttonsByFacebookId;

	#region Properties

	/// <summary>
	/// The friends to list, sorted by the caller; null means none.
	/// </summary>
	public FBFriendInfo[] FriendInfo
	{
		get { return m_friendInfo; }
		set { m_friendInfo = value; }
	}

	/// <summary>
	/// Set to rebuild the list from FriendInfo on the next activation. Cleared once the list is built.
	/// </summary>
	public bool ShouldPopulate
	{
		get { return m_shouldPopulate; }
		set { m_shouldPopulate = value; }
	}

	#endregion

	#region Panel Events

	/// <summary>
	/// 68 is the header height, also used for the scroll bar, the drag bound and the layout position.
	/// </summary>
	protected override void OnPanelInitialized()
	{
		m_buttons = new List<FacebookFriendButton>();
		m_buttonsByFacebookId = new Dictionary<string, FacebookFriendButton>();

		UIDraggablePanel draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();
		m_draggablePanel = draggablePanel;

		m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0f);

		draggablePanel.boundTopOffset = HeaderPanel.Sizes.Small + m_topPadding;
		draggablePanel.boundBottomOffset = m_bottomPadding;

		Vector3 position = m_layout.transform.localPosition;
		position.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
		m_layout.transform.localPosition = position;
	}

	protected override void OnPanelActivated()
	{
		m_dragPanelContents.draggablePanel = m_draggablePanel;

		if (m_shouldPopulate)
		{
			m_shouldPopulate = false;
			PopulateList();
		}

		// Pictures that arrived while the panel was hidden are picked up from the cache, and the
		// callback delivers the rest.
		FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
		if (null != facebookManager)
		{
			facebookManager.RegisterCacheEntryCallback(OnFacebookCacheEntryUpdated);
			UpdateIcons(facebookManager);
		}
	}

	protected override void OnPanelDeactivated()
	{
		// Stops any spring still moving the panel after it is hidden.
		SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
		if (null != springPanel)
		{
			springPanel.enabled = false;
		}

		FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
		if (null != facebookManager)
		{
			facebookManager.UnregisterCacheEntryCallback(OnFacebookCacheEntryUpdated);
		}
	}

	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
		m_titleText.SetText("friends");
	}

	#endregion

	#region List

	/// <summary>
	/// Replaces the rows with one row per friend, in FriendInfo order, and scrolls back to the top.
	/// </summary>
	private void PopulateList()
	{
		ResetScrollPosition(m_uiPanel);

		// Destroy takes effect at the end of the frame, so old rows are hidden now and dropped from
		// the layout at once.
		for (int i = 0, count = m_buttons.Count; i < count; ++i)
		{
			GameObject oldButton = m_buttons[i].gameObject;
			oldButton.SetActiveRecursively(false);
			Destroy(oldButton);
		}
		m_buttons.Clear();
		m_buttonsByFacebookId.Clear();
		m_layout.ClearItems();

		if (null == m_friendInfo)
		{
			return;
		}

		Transform layoutTransform = m_layout.transform;

		for (int i = 0, count = m_friendInfo.Length; i < count; ++i)
		{
			FBFriendInfo friendInfo = m_friendInfo[i];
			if (null == friendInfo)
			{
				continue;
			}

			Transform buttonTransform = Instantiate(m_facebookFriendButtonPrefab, Vector3.zero, Quaternion.identity) as Transform;
			buttonTransform.parent = layoutTransform;
			buttonTransform.localPosition = Vector3.zero;
			buttonTransform.localScale = new Vector3(1f, 1f, 1f);

			FacebookFriendButton button = buttonTransform.GetComponent<FacebookFriendButton>();
			button.Initialize(friendInfo, this, m_dragPanelContents.gameObject);

			m_layout.AddItem(button.GetComponent<LayoutItem>());

			m_buttons.Add(button);
			// The first row for an id gets its picture updates.
			if (!string.IsNullOrEmpty(friendInfo.m_id) && !m_buttonsByFacebookId.ContainsKey(friendInfo.m_id))
			{
				m_buttonsByFacebookId[friendInfo.m_id] = button;
			}
		}

		m_layout.UpdateLayout();
	}

	/// <summary>
	/// Applies cached pictures to rows that have none yet. Asking for an entry also starts its
	/// refresh, whose result arrives through OnFacebookCacheEntryUpdated.
	/// </summary>
	private void UpdateIcons(FCFacebookManager facebookManager)
	{
		for (int i = 0, count = m_buttons.Count; i < count; ++i)
		{
			FacebookFriendButton button = m_buttons[i];
			if (button.HasIcon())
			{
				continue;
			}

			FacebookCacheEntry cacheEntry = facebookManager.GetCacheEntry(button.m_facebookId);
			if (null != cacheEntry && null != cacheEntry.m_profilePictureTexture)
			{
				button.UpdateIcon(cacheEntry.m_profilePictureTexture);
			}
		}
	}

	private void OnFacebookCacheEntryUpdated(string facebookId, FacebookCacheEntry entry)
	{
		// Name-only updates are ignored: the row shows the name from the friends list.
		if (null == entry || null == entry.m_profilePictureTexture || null == facebookId)
		{
			return;
		}

		FacebookFriendButton button;
		if (m_buttonsByFacebookId.TryGetValue(facebookId, out button))
		{
			button.UpdateIcon(entry.m_profilePictureTexture);
		}
	}

	#endregion

	#region Button Event Methods

	/// <summary>
	/// The default category packs (the free pack plus the player's purchases) are set here, so the
	/// confirmation can start the game or open the category picker.
	/// </summary>
	public void OnFacebookFriendButtonClicked(FacebookFriendButton button)
	{
		m_confirmFacebookGamePanel.OpponentFacebookId = button.m_facebookId;
		m_confirmFacebookGamePanel.OpponentDisplayName = button.m_displayName;
		m_confirmFacebookGamePanel.SetDefaultCategoryPackIds();

		m_transitionManager.TransitionForward(m_confirmFacebookGamePanel);
	}

	#endregion
}
