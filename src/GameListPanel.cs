/*
 * Builds and maintains a scrolling list of game buttons, one per game in the social manager's game
 * data, sorting each into a your-turn, waiting or inactive list. UpdateGameList reuses or creates
 * buttons and queues the buttons of vanished games. UpdateLayout then asks for a rebuild, which
 * UpdateLayoutNow carries out at once on the first call and on the next Update after that. Buttons
 * are also indexed by opponent Facebook id, so pictures arriving in the Facebook cache, or a
 * change of Facebook link, can refresh their icons. Callbacks are registered on activation and
 * removed on deactivation, and the UI panel is kept non-static for a few frames after every list
 * update.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameListPanel : TransitionPanel
{
    /// <summary>
    /// Extra gap under the header before the layout starts, subtracted from the layout's start
    /// position in OnPanelInitialized.
    /// </summary>
    public float m_scrollTopPadding = 20.0f;

    /// <summary>
    /// Button for each game id; its key set is compared with fresh game data to find games that are
    /// no longer present.
    /// </summary>
    private Dictionary<string, GameListButton> m_gameListButtons;
    /// <summary>
    /// Opponent Facebook id to every button showing that opponent; DeleteButtonByFacebookId drops a
    /// key once its list is empty, so stored lists are never empty.
    /// </summary>
    private Dictionary<string, List<GameListButton>> m_buttonsByFacebookId;
    /// <summary>
    /// Game ids whose buttons were detached in UpdateGameList but are only destroyed in
    /// UpdateLayoutNow.
    /// </summary>
    private List<string> m_buttonsToRemove;
    /// <summary>
    /// Buttons that moved between lists and may still be animating; the panel is not made static
    /// until each one reports ready.
    /// </summary>
    private List<GameListButton> m_animatingButtons;

    /// <summary>
    /// Loaded in OnPanelInitialized and written back whenever a recently finished game's button is
    /// clicked.
    /// </summary>
    PersistentData.RecentlyFinishedSeenFlags m_recentlyFinishedFlags;

    private UIDraggablePanel m_draggablePanel;

    /// <summary>
    /// Countdown run by Update and set to 3 by MakePanelNonStatic: at 1 the panel is refreshed, and
    /// at 0 it goes static if no button is still animating.
    /// </summary>
    private int m_framesUntilStatic;

    /// <summary>
    /// Set by every UpdateLayout call after the first, so several calls in one frame collapse into
    /// one rebuild on the next Update.
    /// </summary>
    private bool m_pendingUpdateLayout;
    private bool m_firstUpdateLayout;
    private bool m_firstGameUpdate;

    private bool m_resetScrollPosition;

    /// <summary>
    /// Facebook state seen at the last activation; icons are refreshed on activation only when the
    /// current state differs from it.
    /// </summary>
    private bool m_cachedUsingFacebook;

    public BackgroundPositioning m_backgroundPositioning;

    public VerticalLayout m_layout;

    public UIButton m_settingsButton;

    public StartGameChoicesPanel m_startGameChoicesPanel;
    public SettingsPanel m_settingsPanel;
    public OverviewPanel m_overviewPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public ShopPanel m_shopPanel;
    public HowToPlayPanel m_howToPlayPanel;

    public Transform m_emptySpritePrefab;
    public Transform m_adMobCollider;

    public UIPanel m_uiPanel;
    public UIDragPanelContents m_dragPanelContents;
    public UIScrollBar m_scrollBar;

    public AsyncProgressIndicator m_asyncProgressIndicator;

    public GameObject m_buttonForwardEventsTarget;

    public GameList m_recentlyFinishedGameList;
    public GameList m_yourTurnGameList;
    public GameList m_waitingForGameList;
	public GameList m_inactiveGameList;

	public UIButton m_startGameButton;
    public UIButton m_howToPlayButton;

    public Transform m_gameListButtonPrefab;

    void Start()
    {
        // The welcome alert is shown only while the stored flag is unset, and ShowWelcomePopUp
        // sets that flag.
        ReviewRequester.AskForReview();
        if(!PersistentData.WelcomePopUpShown())
        {
            ShowWelcomePopUp();
        }
    }

    private void ShowWelcomePopUp()
    {
        string title = "Welcome to Categorical!"; 
		string message = "Thanks for playing Categorical! We'd love to hear your suggestions to make the game even better. Please feel free to email us with ideas, issues, or comments!"; 
		string okButton = "Okay!";
		EtceteraAndroid.showAlert(title, message, okButton);
        // The flag is stored right after the alert is shown, so later starts skip it.
        PersistentData.SetWelcomePopUpShown(true);
    }

    protected override void OnPanelInitialized()
    {
        m_gameListButtons = new Dictionary<string, GameListButton>();
        m_buttonsToRemove = new List<string>();
        m_animatingButtons = new List<GameListButton>();
        m_buttonsByFacebookId = new Dictionary<string, List<GameListButton>>();

        m_recentlyFinishedFlags = PersistentData.GetRecentlyFinishedSeenFlags();

        m_draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();

        m_framesUntilStatic = 0;
        m_resetScrollPosition = false;

        m_pendingUpdateLayout = false;
        m_firstUpdateLayout = true;
        m_firstGameUpdate = true;

        m_cachedUsingFacebook = SocialCoreManager.GetInstance().IsUsingFacebook();

        // With ads on, the bottom bound is raised by 70 to leave room for the banner; OnRemoveAds
        // sets it back to 0.
        if(AdManager.AreAdsEnabled())
        {
            m_draggablePanel.boundBottomOffset = 70.0f;
        }

        Transform emptySpriteTransform = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
        emptySpriteTransform.parent = m_uiPanel.transform;
        emptySpriteTransform.localPosition = new Vector3(0.0f, FCGUI.ScreenTop, 0.0f);
        emptySpriteTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // With the default padding, the layout's top sits 106 units below FCGUI.ScreenTop: 86 for
        // the GameList header plus 20.
        float startPosition = FCGUI.ScreenTop - HeaderPanel.Sizes.GameList - m_scrollTopPadding;
        m_layout.transform.localPosition = new Vector3(0.0f, startPosition, 0.0f);

        m_startGameButton.GetComponent<LayoutItem>().CalculateHeight();
        m_howToPlayButton.GetComponent<LayoutItem>().CalculateHeight();

        // The scroll bar is placed against the GameList header height to match the list's starting
        // position.
        m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.GameList, 0.0f);
    }

    protected override void OnPanelActivated()
    {
        m_dragPanelContents.draggablePanel = m_draggablePanel;

        // Only the first activation passes true, which reaches GameList.AddGameButton as its
        // firstUpdate argument.
        UpdateGameList(m_firstGameUpdate);
        if(m_firstGameUpdate)
        {
            m_firstGameUpdate = false;
        }

        SocialCoreManager socialManager = SocialCoreManager.GetInstance();
        if(null != socialManager)
        {
            // These registrations are paired with the unregistrations in OnPanelDeactivated, so
            // the list reacts to data and picture updates only while it is active.
            socialManager.RegisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
        }

        FCFacebookManager fbManager = FCFacebookManager.GetInstance();
        if(null != fbManager)
        {
            fbManager.RegisterCacheEntryCallback(OnFacebookCacheEntryUpdated);
        }

        // The Facebook link can change while the panel is inactive; icons are refreshed only when
        // the cached state no longer matches.
        bool usingFacebook = SocialCoreManager.GetInstance().IsUsingFacebook();
        if(m_cachedUsingFacebook != usingFacebook)
        {
            m_cachedUsingFacebook = usingFacebook;
            OnFacebookLinkUpdated();
        }

        // A reset requested through ShouldResetScrollPosition is done once, on the next
        // activation, and then cleared.
        if(m_resetScrollPosition)
        {
            ResetScrollPosition(m_uiPanel);
            m_resetScrollPosition = false;
        }
    }

    private void OnApplicationPause(bool isPaused)
    {
        // When the app resumes (isPaused false), the list is rebuilt from the current game data
        // and the banner is shown again.
        if(!isPaused)
        {
            UpdateGameList(false);
            AdManager.ShowBanner(true);
        }
    }

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.GameList);
    }

    protected override void OnTransitionFinished()
    {
        m_backgroundPositioning.UpdatePosition(HeaderPanel.Sizes.Small);
        m_headerPanel.SetGradientEnabled(false);
        m_asyncProgressIndicator.SetCanAdjustAlpha(true);
        // Asks for fresh game data after the panel is fully shown; the results arrive through
        // OnGameDataUpdateFinished, which rebuilds the list only when something changed.
        SocialCoreManager.GetInstance().UpdateGameData();
        AdManager.ShowBanner(true);
        if(!AdManager.AreAdsEnabled())
        {
            // When ads are disabled, the collider for the ad area is switched off.
            m_adMobCollider.gameObject.SetActiveRecursively(false);
        }
    }

    protected override void OnPanelDeactivated()
    {
        //Disable spring panel components. They aren't useful when transitioning
        SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
        if(null != springPanel)
        {
            springPanel.enabled = false;
        }

        m_asyncProgressIndicator.SetCanAdjustAlpha(false);

        SocialCoreManager socialManager = SocialCoreManager.GetInstance();
        if(null != socialManager)
        {
            // Callbacks are unregistered so that updates arriving while other panels are shown
            // don't touch this list.
            socialManager.UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
        }

        FCFacebookManager fbManager = FCFacebookManager.GetInstance();
        if(null != fbManager)
        {
            fbManager.UnregisterCacheEntryCallback(OnFacebookCacheEntryUpdated);
        }

        // The banner is hidden while any other panel is shown and shown again in
        // OnTransitionFinished.
        AdManager.ShowBanner(false);
    }

    protected override void OnTransitionOutStarting()
    {
        m_backgroundPositioning.UpdatePosition(52.0f);
        m_headerPanel.SetGradientEnabled(true);
    }
	
	public bool ShouldResetScrollPosition
	{
		get { return m_resetScrollPosition; }
		set { m_resetScrollPosition = value; }
	}

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // The Escape key, which is also the Android back button, quits the app from this
            // panel.
            Application.Quit();
        }

        // Rebuilds requested through UpdateLayout are done here, at most once per frame.
        if(m_pendingUpdateLayout)
        {
            m_pendingUpdateLayout = false;
            UpdateLayoutNow();
        }

        if(m_framesUntilStatic > 0)
        {
            //Static panels need to be hacked in order to work properly
            //the panel needs to be updated to not be static N frames before it becomes
            //static. It also needs to be refreshed on the frame it's made static
            --m_framesUntilStatic;
            if(1 == m_framesUntilStatic)
            {
                //1 frame before the panel is static refresh it so it updates properly
                m_uiPanel.BroadcastMessage("Refresh");
            }
            else if(0 == m_framesUntilStatic)
            {
                //If the panel is about to go static make sure all the animations have completed first
                if(AreButtonsReadyForStatic())
                {
                    m_uiPanel.widgetsAreStatic = true;
                }
                else
                {
                    // Setting the count to 1 makes the next frame decrement it to 0 and check
                    // again, without repeating the Refresh broadcast. Starting from 3: the first
                    // frame reaches 2, the second reaches 1 and refreshes, and the third reaches 0
                    // and checks.
                    m_framesUntilStatic = 1;
                }
            }
        }
    }

    /// <summary>
    /// Walks the list backwards, dropping buttons that are ready, and returns false at the first
    /// one that isn't. Buttons already dropped stay dropped, and an empty list returns true.
    /// </summary>
    private bool AreButtonsReadyForStatic()
    {
        // We have to remove elements from this list and cannot use the common "for(int i =0; i < count; ...)" loop
        for(int i = m_animatingButtons.Count-1; i >= 0; --i)
        {
            GameListButton gameListButton = m_animatingButtons[i];
            if(gameListButton.IsReadyForStaticPanel())
            {
                m_animatingButtons.RemoveAt(i);
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    private void MakePanelNonStatic()
    {
        // Restarts the countdown from 3, even if one is already running, and turns off static
        // widgets so that changes to buttons are drawn.
        m_framesUntilStatic = 3;
        m_uiPanel.widgetsAreStatic = false;
    }

    /// <summary>
    /// Creates the list for a new id; a button already in the list is not added twice.
    /// </summary>
    private void AddButtonByFacebookId(GameListButton button, string facebookId)
    {
        List<GameListButton> buttons = m_buttonsByFacebookId.ContainsKey(facebookId) ? m_buttonsByFacebookId[facebookId] : null;
        if(null == buttons)
        {
            buttons = new List<GameListButton>();
            m_buttonsByFacebookId[facebookId] = buttons;
        }
        if(!buttons.Contains(button))
        {
            buttons.Add(button);
        }
    }

    /// <summary>
    /// Does nothing for an unknown id, and removes the id once its last button is gone.
    /// </summary>
    private void DeleteButtonByFacebookId(GameListButton button, string facebookId)
    {
        List<GameListButton> buttons = m_buttonsByFacebookId.ContainsKey(facebookId) ? m_buttonsByFacebookId[facebookId] : null;
        if(null == buttons)
        {
            return;
        }
        buttons.Remove(button);
        if(0 == buttons.Count)
        {
            m_buttonsByFacebookId.Remove(facebookId);
        }
    }

    /// <summary>
    /// Returns null, not an empty list, for an id with no buttons.
    /// </summary>
    private List<GameListButton> GetButtonsByFacebookId(string facebookId)
    {
        List<GameListButton> buttons = m_buttonsByFacebookId.ContainsKey(facebookId) ? m_buttonsByFacebookId[facebookId] : null;
        return buttons;
    }

    /// <summary>
    /// Only a successful update that found changes rebuilds the list.
    /// </summary>
    private void OnGameDataUpdateFinished(SocialCoreStatus status, bool foundUpdates)
    {
        if(status != SocialCoreStatus.Success)
        {
            return;
        }

        if(!foundUpdates)
        {
            return;
        }

        UpdateGameList(false);
    }

    /// <summary>
    /// Ignores entries without a profile picture, or arriving while Facebook is not in use, and
    /// applies the picture to every button for that opponent.
    /// </summary>
    private void OnFacebookCacheEntryUpdated(string facebookId, FacebookCacheEntry entry)
    {
        if(null == entry.m_profilePictureTexture)
        {
            return;
        }

        if(!SocialCoreManager.GetInstance().IsUsingFacebook())
        {
            return;
        }

        List<GameListButton> buttons = GetButtonsByFacebookId(facebookId);
        if(null == buttons)
        {
            return;
        }

        for(int i = 0, count = buttons.Count; i < count; ++i)
        {
            GameListButton button = buttons[i];
            button.UpdateIcon(entry.m_profilePictureTexture);
        }
    }

    private void UpdateGameList(bool firstUpdate)
    {
        // The panel is made non-static before any button changes, so moved or updated buttons are
        // redrawn until the countdown ends.
        MakePanelNonStatic();

        // Drops buttons whose animation has already ended before new moves are added.
        for(int i = m_animatingButtons.Count-1; i >= 0; --i)
        {
            if(m_animatingButtons[i].IsReadyForStaticPanel())
            {
                m_animatingButtons.RemoveAt(i);
            }
        }

        SocialCoreManager socialManager = SocialCoreManager.GetInstance();

        long currentTime = FCUtility.CurrentUnixTimeMillis();
        string loggedInContactId = socialManager.GetLoggedInUserId();
        int loggedInAccountType = socialManager.GetLoggedInAccountType();
        bool usingFacebook = socialManager.IsUsingFacebook();

        // Starts with every known game id; each id found in the game data is removed, so the ids
        // left over are games that no longer exist.
        HashSet<string> oldGameIds = new HashSet<string>(m_gameListButtons.Keys);
        Dictionary<string, SocialCoreGameData> gameData = socialManager.GetGameData();
        foreach(KeyValuePair<string, SocialCoreGameData> pair in gameData)
        {
            string gameId = pair.Key;
            WKGameData wkGameData = (WKGameData)pair.Value;

            bool gameListButtonExists = false;

            GameListButton gameListButton;
            if(m_gameListButtons.ContainsKey(gameId))
            {
                oldGameIds.Remove(gameId);
                gameListButton = m_gameListButtons[gameId];
                gameListButton.UpdateButton(wkGameData, currentTime, usingFacebook);
                gameListButtonExists = true;
            }
            else
            {
                gameListButton = CreateGameButton(gameId, wkGameData, currentTime, usingFacebook);
            }
            // Pending clicks are cancelled on every button, whether it was reused or newly
            // created.
            gameListButton.CancelPendingClick();

            // The local player's own entry is found through m_playerId in m_players.
            SocialCorePlayerStatus playerStatus = wkGameData.m_players[wkGameData.m_playerId].m_playerStatus;

            GameList gameList = null;
            // A game goes to the inactive list when its round index is 3 or its status is
            // Finished, to the your-turn list when the player is taking a turn or invited, and to
            // the waiting list when the player is waiting. Any other player status also sends it
            // to the inactive list.
            if(wkGameData.m_wkCurrentRoundIndex == 3 || wkGameData.m_gameStatus == SocialCoreGameStatus.Finished)
            {
                gameList = m_inactiveGameList;
            }
            else if(playerStatus == SocialCorePlayerStatus.TakingTurn ||
                    playerStatus == SocialCorePlayerStatus.Invited)
            {
                gameList = m_yourTurnGameList;
            }
            else if(playerStatus == SocialCorePlayerStatus.Waiting)
            {
                gameList = m_waitingForGameList;
            }
            else
            {
                gameList = m_inactiveGameList;
            }
            bool recentlyFinished = m_inactiveGameList == gameList;
            gameListButton.m_recentlyFinished = false;

            // AddGameButton reports whether the button moved; moved buttons are tracked so the
            // panel doesn't go static mid-animation.
            bool wasMoved = gameList.AddGameButton(gameListButton, firstUpdate);
            if(wasMoved)
            {
                m_animatingButtons.Add(gameListButton);
            }
        }
        // A vanished game's button is reparented to this panel, out of its game list, and queued;
        // it is destroyed in UpdateLayoutNow. Ids without a button are queued too, and
        // RemoveGameButton ignores them.
        foreach(string gameId in oldGameIds)
        {
            if(m_gameListButtons.ContainsKey(gameId))
            {
                GameListButton gameListButton = m_gameListButtons[gameId];
                gameListButton.CancelPendingClick();
                gameListButton.transform.parent = this.transform;
            }
            m_buttonsToRemove.Add(gameId);
        }

        UpdateLayout();
    }

    public void UpdateLayout()
    {
        // Every grid is flagged to reposition, whichever lists changed.
        m_recentlyFinishedGameList.m_grid.repositionNow = true;
        m_yourTurnGameList.m_grid.repositionNow = true;
        m_waitingForGameList.m_grid.repositionNow = true;
        m_inactiveGameList.m_grid.repositionNow = true;

        // The first call rebuilds immediately so the panel opens laid out; later calls are
        // deferred to the next Update.
        if(m_firstUpdateLayout)
        {
            UpdateLayoutNow();
            m_firstUpdateLayout = false;
        }
        else
        {
            m_pendingUpdateLayout = true;
        }
    }

    private void UpdateLayoutNow()
    {
        // Queued buttons are destroyed first, so the emptiness checks below see the final
        // contents.
        for(int i = 0, count = m_buttonsToRemove.Count; i < count; ++i)
        {
            RemoveGameButton(m_buttonsToRemove[i]);
        }
        m_buttonsToRemove.Clear();
        
        bool recentlyFinishedGameListEmpty = m_recentlyFinishedGameList.IsEmpty();

        // When the recently finished list is empty, the your-turn list moves into its position.
        if(recentlyFinishedGameListEmpty)
        {
            m_yourTurnGameList.transform.localPosition = m_recentlyFinishedGameList.transform.localPosition;
        }

        // Empty lists are deactivated, and cells and the vertical layout are only recomputed after
        // that.
        m_recentlyFinishedGameList.gameObject.SetActiveRecursively(!recentlyFinishedGameListEmpty);
        m_waitingForGameList.gameObject.SetActiveRecursively(!m_waitingForGameList.IsEmpty());
        m_inactiveGameList.gameObject.SetActiveRecursively(!m_inactiveGameList.IsEmpty());

        m_recentlyFinishedGameList.UpdateCells();
        m_yourTurnGameList.UpdateCells();
        m_waitingForGameList.UpdateCells();
        m_inactiveGameList.UpdateCells();

        m_layout.UpdateLayout();
    }

    private GameListButton CreateGameButton(string gameId, WKGameData gameData, long currentTime, bool usingFacebook)
    {
        // The new button is initialized with this panel and the forward-events target, and then
        // registered under its game id.
        Transform buttonTransform = Instantiate(m_gameListButtonPrefab, Vector3.zero, Quaternion.identity) as Transform;
        GameListButton listButton = buttonTransform.GetComponent<GameListButton>();
        listButton.Initialize(gameData, currentTime, usingFacebook, this, m_buttonForwardEventsTarget);

        m_gameListButtons[gameId] = listButton;
        string facebookId = gameData.GetTheirFacebookId();
        // Only games with a non-empty opponent Facebook id are indexed for picture updates.
        if(!string.IsNullOrEmpty(facebookId))
        {
            AddButtonByFacebookId(listButton, facebookId);
        }

        return listButton;
    }

    private void RemoveGameButton(string gameId)
    {
        // Unknown ids, such as vanished games that never had a button, are ignored.
        if(!m_gameListButtons.ContainsKey(gameId))
        {
            return;
        }

        GameListButton listButton = m_gameListButtons[gameId];
        m_gameListButtons.Remove(gameId);
        // The id stored on the button is used, so removal matches however the button was indexed.
        string facebookId = listButton.m_facebookId;
        if(!string.IsNullOrEmpty(facebookId))
        {
            DeleteButtonByFacebookId(listButton, facebookId);
        }

        GameObject button = listButton.gameObject;

        // The button is deactivated before Destroy, so it stops showing from this frame on.
        button.SetActiveRecursively(false);
        Destroy(button);
    }

    public void OnStartGameButtonClicked()
    {
        m_transitionManager.TransitionForward(m_startGameChoicesPanel);
    }

    public void OnShopButtonClicked()
    {
        m_transitionManager.TransitionForward(m_shopPanel);
    }

    public void OnSettingsButtonClicked()
    {
        m_transitionManager.TransitionForward(m_settingsPanel);
    }

    public void OnGameListButtonClicked(GameListButton button)
    {
        // The overview panel gets the game id before the transition so it opens on that game.
        m_overviewPanel.GameId = button.m_gameId;
        if(button.m_recentlyFinished)
        {
            // A recently finished game is marked as seen for the logged-in user, and the flags are
            // saved at once.
            m_recentlyFinishedFlags.AddGame(SocialCoreManager.GetInstance().GetLoggedInUserId(), button.m_gameId);
            m_recentlyFinishedFlags.Write();
        }
        m_transitionManager.TransitionForward(m_overviewPanel);
    }

    public void OnHowToPlayButtonClicked()
    {
        m_transitionManager.TransitionForward(m_howToPlayPanel);
    }

    public void OnRemoveAds()
    {
        // Undoes the 70-unit bottom offset that OnPanelInitialized reserved for the banner.
        m_draggablePanel.boundBottomOffset = 0;
    }

    public void OnFacebookLinkUpdated()
    {
        bool usingFacebook = SocialCoreManager.GetInstance().IsUsingFacebook();
        // When Facebook is in use, each indexed button gets the cached picture of its opponent,
        // and ids without a cached texture are skipped. Otherwise every indexed icon is reset by
        // passing null.
        if(usingFacebook)
        {
            FCFacebookManager fbManager = FCFacebookManager.GetInstance();
            if(null == fbManager)
            {
                // Nothing is changed when no Facebook manager exists.
                return;
            }

            foreach(KeyValuePair<string, List<GameListButton>> pair in m_buttonsByFacebookId)
            {
                string facebookId = pair.Key;
                List<GameListButton> buttons = pair.Value;

                FacebookCacheEntry cacheEntry = fbManager.GetCacheEntry(facebookId);
                if(null == cacheEntry || cacheEntry.m_profilePictureTexture == null)
                {
                    continue;
                }

                for(int i = 0, count = buttons.Count; i < count; ++i)
                {
                    buttons[i].UpdateIcon(cacheEntry.m_profilePictureTexture);
                }
            }
        }
        else
        {
            foreach(KeyValuePair<string, List<GameListButton>> pair in m_buttonsByFacebookId)
            {
                List<GameListButton> buttons = pair.Value;
                for(int i = 0, count = buttons.Count; i < count; ++i)
                {
                    buttons[i].UpdateIcon(null);
                }
            }
        }
    }
}
