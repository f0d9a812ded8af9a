/*
 * Takes an email address, starts a game with one invitation to it, and shows a result panel chosen
 * from the server's reply. The category pack ids sent with the request come either from the
 * category chooser, through SetCategoryPackIds, or from SetDefaultCategoryPackIds.
 * OnStartGameButtonClicked puts up the modal and spinner and sends the request.
 * OnCreateGameResponse, the callback, takes them down and then picks the panel. Only a successful
 * reply carries a game id on to the overview panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartGameByEmailPanel : TransitionPanel
{
    public OverviewPanel m_overviewPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public UserNotFoundPanel m_userNotFoundPanel;
    public EmailAddressNotFoundPanel m_emailAddressNotFoundPanel;
    public MaximumActiveGamesPanel m_maximumActiveGamesPanel;
    public GameAgainstSelfPanel m_gameAgainstSelfPanel;
    public UnknownErrorPanel m_unknownErrorPanel;
    public ChooseCategoriesPanel m_chooseCategoriesPanel;

    public UIInput m_emailInput;

    /// <summary>
    /// Stays null until one of the two setters runs. It is passed as it is to CreateGame and to the
    /// chooser.
    /// </summary>
    private int[] m_categoryPackIds = null;

    protected override void OnTransitionStarting()
    {
        this.m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }

    public void ResetField()
    {
        this.m_emailInput.text = string.Empty;
    }

    /// <summary>
    /// packIds.Length is read, so a null array throws here instead of being stored.
    /// </summary>
    public void SetCategoryPackIds(int[] packIds) {
        this.m_categoryPackIds = packIds;

        int length = packIds.Length;
        for (int i = 0; i < length; i++) {
            FCUtility.Log("packId: " + packIds[i]);
        }
    }

    /// <summary>
    /// Pack 0 always comes first, followed by each purchase in order. For example, purchases [4, 7]
    /// give [0, 4, 7], and no purchases give [0].
    /// </summary>
    public void SetDefaultCategoryPackIds() {
        List<int> loggedInPurchases = SocialCoreManager.GetInstance().GetLoggedInPurchases();
        int loggedInCount = (loggedInPurchases == null) ? 0 : loggedInPurchases.Count;
        int[] defaultPackIds = new int[loggedInCount + 1];
        defaultPackIds[0] = 0;
        for (int i = 0; i < loggedInCount; i++) {
            defaultPackIds[i+1] = loggedInPurchases[i];
        }
        this.m_categoryPackIds = defaultPackIds;
    }

    public void OnStartGameButtonClicked()
    {
        string text = this.m_emailInput.text;
        // Only the exact empty string is rejected. Whitespace passes, and the untrimmed text is
        // what goes into the invitation.
        if (text.Equals(string.Empty))
        {
            return;
        }
        // Comparison is case-insensitive, so inviting your own address under any casing leads to
        // the self-game panel. An account without an address (Facebook) never matches.
        if (text.Trim().Equals(SocialCoreManager.GetInstance().GetLoggedInEmailAddress(), StringComparison.OrdinalIgnoreCase))
        {
            this.m_transitionManager.TransitionForward(this.m_gameAgainstSelfPanel);
            return;
        }
        GameInvitation invite = GameInvitation.CreateByEmailAddress(text);
        List<GameInvitation> invites = new List<GameInvitation>();
        invites.Add(invite);
        // Both are switched off again at the top of OnCreateGameResponse before any status is
        // examined, so every reply clears them.
        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);
        SocialCoreManager.GetInstance().CreateGame(invites, this.m_categoryPackIds, new OnCreateGameDelegate(this.OnCreateGameResponse));
    }

    public void OnCreateGameResponse(SocialCoreStatus status, GameUpdate gameUpdate, List<InvalidInvite> invalidInvites)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);
        // Time-outs and connection failures share one panel. Any status not listed below, apart
        // from Success, falls through to the unknown-error panel.
        if (status.Equals(SocialCoreStatus.RequestTimedOut) || status.Equals(SocialCoreStatus.UnableToConnect))
        {
            this.m_transitionManager.TransitionForward(this.m_unableToConnectPanel);
            return;
        }
        if (status.Equals(SocialCoreStatus.InvalidAuthToken))
        {
            this.m_transitionManager.TransitionForward(this.m_incorrectAuthTokenPanel);
            return;
        }
        if (status.Equals(SocialCoreStatus.InvalidInvite))
        {
            this.m_transitionManager.TransitionForward(this.m_emailAddressNotFoundPanel);
            return;
        }
        if (status.Equals(SocialCoreStatus.MaxActiveGamesReached))
        {
            this.m_transitionManager.TransitionForward(this.m_maximumActiveGamesPanel);
            return;
        }
        if (status == SocialCoreStatus.Success)
        {
            // gameUpdate is read only on success, so the other branches do not depend on it.
            this.m_overviewPanel.GameId = gameUpdate.gameId;
            this.m_transitionManager.TransitionForward(this.m_overviewPanel);
            return;
        }
        this.m_transitionManager.TransitionForward(this.m_unknownErrorPanel);
    }

    /// <summary>
    /// The chooser gets the current ids, which may still be null, along with this panel's object as
    /// the target for its selection.
    /// </summary>
    public void OnChooseCategoriesButtonClicked()
    {
        this.m_chooseCategoriesPanel.SetSelectedIds(this.m_categoryPackIds);
        this.m_chooseCategoriesPanel.SetTargetPanel(this.gameObject);
        this.m_transitionManager.TransitionForward(this.m_chooseCategoriesPanel);
    }
}
