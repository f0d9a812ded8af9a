/*
 * Asks the player to confirm a new game against a Facebook opponent, then requests it with the
 * current category pack ids and routes on the returned status. The ids come either from
 * SetDefaultCategoryPackIds or from the category chooser. OnChooseCategoriesButtonClicked passes
 * the current ids to the chooser and names this object as its target, so the chooser's back step
 * returns the edited ids through SetCategoryPackIds. The screen stays modal with a spinner from
 * the request until the response arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfirmFacebookGamePanel : TransitionPanel
{
  string m_opponentFacebookId;
  string m_opponentDisplayName;
  
  int[] m_categoryPackIds;

  public string OpponentFacebookId
  {
    get { return m_opponentFacebookId; }
    set { m_opponentFacebookId = value; }
  }

  public string OpponentDisplayName
  {
    get { return m_opponentDisplayName; }
    set { m_opponentDisplayName = value; }
  }

  public OverviewPanel m_overviewPanel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
  public MaximumActiveGamesPanel m_maximumActiveGamesPanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public ChooseCategoriesPanel m_chooseCategoriesPanel;
  public FacebookUserNotFoundPanel m_facebookUserNotFoundPanel;
  public UILabel m_confirmGameLabel;

  public void SetCategoryPackIds(int[] packIds)
  {
    // Keeps the caller's array as given and logs each id.
    m_categoryPackIds = packIds;

    for (int i = 0, n = packIds.Length; i < n; i++)
    {
      FCUtility.Log("packId: " + packIds[i]);
    }
  }

  public void SetDefaultCategoryPackIds()
  {
    List<int> purchases = SocialCoreManager.GetInstance().GetLoggedInPurchases();
    int numPurchases = purchases == null ? 0 : purchases.Count;

    // The array holds one more slot than there are purchases, and slot 0 is always id 0. For
    // example, purchases [3, 7] give [0, 3, 7], and no purchase list gives [0].
    int[] purchaseIds = new int[numPurchases + 1];
    purchaseIds[0] = 0;

    for (int i = 0; i < numPurchases; i++)
    {
      purchaseIds[i + 1] = purchases[i];
    }

    m_categoryPackIds = purchaseIds;
  }

  protected override void OnPanelActivated()
  {
    m_confirmGameLabel.text = "Start a new game against " + m_opponentDisplayName + "?";
    
    // Truncation uses "...?" so that a long name still ends as a question.
    FCUtility.TruncateLabel(m_confirmGameLabel, "...?");
  }

  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void OnStartGameButtonClicked()
  {
    FCFacebookManager fb = FCFacebookManager.GetInstance();
    FacebookCacheEntry entry = fb.GetCacheEntry(m_opponentFacebookId);

    // If the opponent has no cache entry, a new one is made so the display name is recorded before
    // the game is requested.
    if (entry == null)
    {
      entry = new FacebookCacheEntry();
    }

    entry.m_displayName = m_opponentDisplayName;

    fb.SetCacheEntry(m_opponentFacebookId, entry);

    GameInvitation invite = GameInvitation.CreateByFacebookId(m_opponentFacebookId);

    List<GameInvitation> invites = new List<GameInvitation>();
    invites.Add(invite);

    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);

    SocialCoreManager.GetInstance().CreateGame(invites, m_categoryPackIds, OnCreateGameResponse);
  }

  public void OnCreateGameResponse(SocialCoreStatus status, GameUpdate gameUpdate, List<InvalidInvite> invalidInvites)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);
    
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
    else if (status == SocialCoreStatus.InvalidInvite)
    {
      m_transitionManager.TransitionForward(m_facebookUserNotFoundPanel);
    }
    else if (status == SocialCoreStatus.Success)
    {
      // On success, the overview panel receives the game id before it is shown.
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
    // m_categoryPackIds must already be set here, because SetSelectedIds reads its Length.
    m_chooseCategoriesPanel.SetSelectedIds(m_categoryPackIds);
    m_chooseCategoriesPanel.SetTargetPanel(gameObject);

    m_transitionManager.TransitionForward(m_chooseCategoriesPanel);
  }
}
