using UnityEngine;

/// <summary>
/// Panel that allows users to start a new game with various methods: create first-available
/// random matchmaking, create with Facebook friend, create with username, or create with email.
/// </summary>
public class StartGameWithFriendPanel : TransitionPanel
{
    public OverviewPanel m_overviewPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public UserNotFoundPanel m_userNotFoundPanel;
    public EmailAddressNotFoundPanel m_emailAddressNotFoundPanel;
    public MaximumActiveGamesPanel m_maximumActiveGamesPanel;
    public GameAgainstSelfPanel m_gameAgainstSelfPanel;
    public UnknownErrorPanel m_unknownErrorPanel;
    public StartGameByUsernamePanel m_startGameByUsernamePanel;
    public StartGameByEmailPanel m_startGameByEmailPanel;
    
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }
    
    /// <summary>
    /// Transitions to StartGameByUsernamePanel panel to allow the player
    /// to start a game by entering a valid username.
    /// </summary>
    public void OnUsernameButtonClicked()
    {
        m_startGameByUsernamePanel.ResetField();
        m_startGameByUsernamePanel.SetDefaultCategoryPackIds();
        m_transitionManager.TransitionForward(m_startGameByUsernamePanel);
    }
    
    /// <summary>
    /// Transitions to StartGameByEmailPanel panel to allow the player
    /// to start a game by entering a valid email address.
    /// </summary>
    public void OnEmailButtonClicked()
    {
        m_startGameByEmailPanel.ResetField();
        m_startGameByEmailPanel.SetDefaultCategoryPackIds();
        m_transitionManager.TransitionForward(m_startGameByEmailPanel);
    }
}
