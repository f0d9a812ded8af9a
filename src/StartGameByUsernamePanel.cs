using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Panel allowing users to start a game with a friend by providing their username.
/// </summary>
public class StartGameByUsernamePanel : TransitionPanel
{
    /// <summary>
    /// Pack ids sent with the next CreateGame call. Reset by SetDefaultCategoryPackIds and replaced
    /// by SetCategoryPackIds.
    /// </summary>
    private int[] m_categoryPackIds;
    
    public OverviewPanel m_overviewPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public UserNotFoundPanel m_userNotFoundPanel;
    public EmailAddressNotFoundPanel m_emailAddressNotFoundPanel;
    public MaximumActiveGamesPanel m_maximumActiveGamesPanel;
    public GameAgainstSelfPanel m_gameAgainstSelfPanel;
    public UnknownErrorPanel m_unknownErrorPanel;
    public ChooseCategoriesPanel m_chooseCategoriesPanel;
    public UIInput m_usernameInput;
    
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }   
    
    /// <summary>
    /// Clears the username field.
    /// </summary>
    public void ResetField()
    {
        m_usernameInput.text = string.Empty;
    }
    
    /// <summary>
    /// Sets the category pack ids for new games.
    /// </summary>
    /// <param name="packIds">The id of each category pack to use for the game.</param>
    public void SetCategoryPackIds(int[] packIds)
    {
        m_categoryPackIds = packIds;
        
        for (int i = 0, n = packIds.Length; i < n; i++)
        {
            FCUtility.Log("packId: " + packIds[i]);
        }
    }
    
    /// <summary>
    /// Sets the category pack ids back to the defaults based on the logged-in user's purchases.
    /// </summary>
    public void SetDefaultCategoryPackIds()
    {
        List<int> purchases = SocialCoreManager.GetInstance().GetLoggedInPurchases();
        
        int numPurchases = purchases == null ? 0 : purchases.Count;
        
        int[] defaultPackIds = new int[numPurchases + 1];
        
        defaultPackIds[0] = 0;
        
        for (int i = 0; i < numPurchases; i++)
        {
            defaultPackIds[i + 1] = purchases[i];
        }
        
        m_categoryPackIds = defaultPackIds;
    }
    
    /// <summary>
    /// Starts the game against the username in the input field.
    /// </summary>
    public void OnStartGameButtonClicked()
    {
        string username = m_usernameInput.text;
        
        // ignore if username is empty
        if(username.Equals(string.Empty))
        {
            return;
        }
        
        // The match against the logged-in name ignores case and ignores whitespace around the
        // typed name.
        if(username.ToLower().Trim().Equals(SocialCoreManager.GetInstance().GetLoggedInUsername().ToLower()))
        {
            m_transitionManager.TransitionForward(m_gameAgainstSelfPanel);
            return;
        }
        
        GameInvitation inv = GameInvitation.CreateByUsername(username);
        
        List<GameInvitation> invites = new List<GameInvitation>();
        invites.Add(inv);
        
        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);
        
        SocialCoreManager.GetInstance().CreateGame(invites, m_categoryPackIds, OnCreateGameResponse);
    }
    
    /// <summary>
    /// Response handler for SocialCoreManager.CreateGame
    /// </summary>
    /// <param name="status">Status from SocialCoreManager.CreateGame</param>
    /// <param name="gameUpdate">Game information from SocialCoreManager.CreateGame</param>
    /// <param name="invalidInvites">Invites with invalid information from SocialCoreManager.CreateGame</param>
    public void OnCreateGameResponse(SocialCoreStatus status, GameUpdate gameUpdate, List<InvalidInvite> invalidInvites)
    {        
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);
                
        if(status == SocialCoreStatus.RequestTimedOut ||
           status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
            return;
        }
        
        if(status == SocialCoreStatus.InvalidAuthToken)
        {
            m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
            return;
        }
            
        if(status == SocialCoreStatus.InvalidInvite)
        {
            m_transitionManager.TransitionForward(m_userNotFoundPanel);
            return;
        }
        
        if(status == SocialCoreStatus.MaxActiveGamesReached)
        {
            m_transitionManager.TransitionForward(m_maximumActiveGamesPanel);
            return;
        }
        
        if(status == SocialCoreStatus.Success)
        {
            m_overviewPanel.GameId = gameUpdate.gameId;
            m_transitionManager.TransitionForward(m_overviewPanel);
            return;
        }
        
        m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
    
    /// <summary>
    /// Transitions forward to the ChooseCategoriesPanel to allow users to select the categories.
    /// </summary>
    public void OnChooseCategoriesButtonClicked()
    {
        // The chooser starts from the current pack selection and is given this panel as its
        // target.
        m_chooseCategoriesPanel.SetSelectedIds(m_categoryPackIds);
        m_chooseCategoriesPanel.SetTargetPanel(gameObject);
        
        m_transitionManager.TransitionForward(m_chooseCategoriesPanel);
    }
}
