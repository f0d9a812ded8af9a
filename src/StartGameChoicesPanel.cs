using UnityEngine;

/// <summary>
/// Panel allowing users to select how to start a new game.
/// </summary>
public class StartGameChoicesPanel : TransitionPanel
{
    public StartGameWithFriendPanel m_startGameWithFriendPanel;
    public StartGameWithFriendFacebookPanel m_startGameWithFriendFacebookPanel;
    public OverviewPanel m_overviewPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public MaximumActiveGamesPanel m_maximumActiveGamesPanel;
    public UnknownErrorPanel m_unknownErrorPanel;
    
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }
    
    /// <summary>
    /// Transitions forward to the StartGameWithFriendFacebookPanel to allow the users to select
    /// from a list of their facebook friends who have downloaded the app.
    /// </summary>
    public void OnInviteFriendButtonClicked()
    {
        if(SocialCoreManager.GetInstance().IsUsingFacebook())
        {
            m_transitionManager.TransitionForward(m_startGameWithFriendFacebookPanel);
        }
        else
        {
            m_transitionManager.TransitionForward(m_startGameWithFriendPanel);
        }
    }
    
    /// <summary>
    /// Starts a game with a first-available matchmaking match.
    /// </summary>
    public void OnRandomOpponentButtonClicked()
    {
        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);
        
        SocialCoreManager.GetInstance().FindRandomMatch(OnFindRandomMatchResponse);
    }
    
    /// <summary>
    /// Response handler for SocialCoreManager.FindRandomMatch
    /// </summary>
    /// <param name="status">Status from SocialCoreManager.FindRandomMatch</param>
    /// <param name="gameUpdate">Game information from SocialCoreManager.FindRandomMatch</param>
    public void OnFindRandomMatchResponse(SocialCoreStatus status, GameUpdate gameUpdate)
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
}
