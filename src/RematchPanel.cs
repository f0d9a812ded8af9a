/*
 * Asks the player to start a new game against a previous opponent, then routes the server's answer
 * to the matching child panel. The opponent id and name and the category pack ids must be set
 * before the panel is shown. The name is used in the prompt, and the pack ids are sent with the
 * create-game request or passed to the category chooser for editing. The create-game callback
 * turns off the modal and spinner that the rematch button turned on, and then picks the next panel
 * from the status.
 */
using System.Collections.Generic;
using UnityEngine;

public class RematchPanel : TransitionPanel {
    // Game data below
    private string m_opponentUserId;
    public string OpponentUserId
    {
        get { return m_opponentUserId; }
        set { this.m_opponentUserId = value; }
    }

    private string m_opponentDisplayName;
    public string OpponentDisplayName
    {
        get { return m_opponentDisplayName; }
        set { this.m_opponentDisplayName = value; }
    }

    /// <summary>
    /// Pack ids sent with the new game; null until SetCategoryPackIds or SetDefaultCategoryPackIds
    /// is called.
    /// </summary>
    private int[] m_categoryPackIds;
    /// <summary>
    /// Keeps the caller's array itself, not a copy, so later changes to that array show up here; a
    /// null array throws on Length.
    /// </summary>
    public void SetCategoryPackIds(int[] packIds)
    {
        this.m_categoryPackIds = packIds;

        for (int i = 0, c = packIds.Length; i < c; i++)
        {
            FCUtility.Log("packId: " + packIds[i]);
        }
    }

    /// <summary>
    /// Builds the list as base pack 0 followed by the player's purchases, e.g. purchases [3, 7]
    /// give [0, 3, 7], and no purchase list gives [0].
    /// </summary>
    public void SetDefaultCategoryPackIds()
    {
        List<int> loggedInPurchases = SocialCoreManager.GetInstance().GetLoggedInPurchases();
        int loggedInPurchasesCount = (null == loggedInPurchases) ? 0 : loggedInPurchases.Count;
        int[] idsWithBasePackId = new int[loggedInPurchasesCount + 1];

        idsWithBasePackId[0] = 0;

        for (int i = 0; i < loggedInPurchasesCount; i++)
        {
            idsWithBasePackId[i+1] = loggedInPurchases[i];
        }

        m_categoryPackIds = idsWithBasePackId;
    }

    // Children panels below
    public OverviewPanel m_overviewPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public MaximumActiveGamesPanel m_maximumActiveGamesPanel;
    public UnknownErrorPanel m_unknownErrorPanel;

    public ChooseCategoriesPanel m_chooseCategoriesPanel;

    // UI data below
    public UILabel m_rematchLabel;

    protected override void OnPanelActivated()
    {
        m_rematchLabel.text = "Start a new game against " + m_opponentDisplayName + "?";

        // Long opponent names are handled by FCUtility.TruncateLabel, which is given "...?" as its
        // ending text.
        FCUtility.TruncateLabel(m_rematchLabel, "...?");
    }

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }

    public void OnRematchButtonClicked()
    {
        // Create game invitation
        GameInvitation invite = GameInvitation.CreateByUserId(m_opponentUserId);
        List<GameInvitation> invites = new List<GameInvitation>();
        invites.Add(invite);

        // Create new game
        FCGUI.SetModalEnabled(true);
        FCGUI.SetSpinnerEnabled(true);

        SocialCoreManager.GetInstance().CreateGame(invites, m_categoryPackIds, new OnCreateGameDelegate(OnCreateGameResponse));
    }

    public void OnCreateGameResponse(SocialCoreStatus status, GameUpdate gameUpdate, List<InvalidInvite> invalidInvites)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false);

        // Timeouts and connection failures share one panel, and any status not listed here goes to
        // the unknown-error panel.
        if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
        }
        else if (status == SocialCoreStatus.InvalidAuthToken)
        {
            m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
        }
        else if (status == SocialCoreStatus.MaxActiveGamesReached)
        {
            m_transitionManager.TransitionForward(m_maximumActiveGamesPanel);
        }
        else if (status == SocialCoreStatus.Success)
        {
            // The new game's id is handed over before the transition so the overview opens on that
            // game.
            m_overviewPanel.GameId = gameUpdate.gameId;
            m_transitionManager.TransitionForward(m_overviewPanel);
        }
        else
        {
            m_transitionManager.TransitionForward(m_unknownErrorPanel);
        }
    }

    public void OnChooseCategoriesButtonClicked()
    {
        // The chooser receives the current ids and this panel's GameObject as its target before
        // the transition starts.
        m_chooseCategoriesPanel.SetSelectedIds(m_categoryPackIds);
        m_chooseCategoriesPanel.SetTargetPanel(gameObject);
        m_transitionManager.TransitionForward(m_chooseCategoriesPanel);
    }
}
