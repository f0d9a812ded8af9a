using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// User's facebook friend information.
/// </summary>
public class FBFriendInfo
{
    public string m_name;
    public string m_id;
    public bool m_installed;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="FBFriendInfo"/> class.
    /// </summary>
    /// <param name='name'>The user's name.</param>
    /// <param name='id'>The user's ID.</param>
    /// <param name='installed'>
    /// True if the user has Categorical installed on Facebook and has logged in at least once.
    /// </param>
    public FBFriendInfo(string name, string id, bool installed)
    {
        m_name = name;
        m_id = id;
        m_installed = installed;
    }
}

/// <summary>
/// Panel that allows user to determine if they want to play a user selected from their 
/// facebook friends list, user selected from the full facebook friends list, select a
/// first-available matchmaking game, or enter a username or email to start a game.
/// </summary>
public class StartGameWithFriendFacebookPanel : StartGameWithFriendPanel
{	
	public SelectFacebookFriendPanel m_selectFacebookFriendPanel;
    public UnableToConnectFacebookPanel m_unableToConnectFacebookPanel;
    public NoFacebookFriendsPanel m_noFacebookFriendsPanel;       
    
    /// <summary>
    /// Cache lifetime in seconds. Friends fetched at 120 s of real time are reused until 3720 s.
    /// </summary>
    private const long FACEBOOK_DATA_UPDATE_INTERVAL = 3600L;
    
    private string m_facebookDataUserId;
    private string m_nameOnDevice;
    /// <summary>
    /// Zero means the first click always fetches, because realtimeSinceStartup is never negative.
    /// </summary>
    private float m_nextFacebookDataUpdateTime;   
    
    protected override void OnPanelInitialized()
    {
        m_facebookDataUserId = string.Empty;
        m_nextFacebookDataUpdateTime = 0f;
    }
    
    /// <summary>
    /// Checks if we have cached data and either transitions or starts server call to
    /// retrieve list of Facebook friends.
    /// </summary>
    private void OnFacebookButtonClicked()
    {
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        
        string userId = socialCore.GetLoggedInUserId();
        if(userId == null)
        {
            return;
        }
        
        if( userId.Equals(m_facebookDataUserId) &&
            Time.realtimeSinceStartup < m_nextFacebookDataUpdateTime)
        {
            if(m_selectFacebookFriendPanel.FriendInfo == null)
            {
                m_transitionManager.TransitionForward(m_noFacebookFriendsPanel);
            }
            else
            {
                m_transitionManager.TransitionForward(m_selectFacebookFriendPanel);
            }
            return;
        }
        
        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);      
        
        // If the user has not logged in with Facebook yet, there is currently
        // a Facebook mismatch. Do not call GetMe because that would work, but 
        // it would then lead back to this screen because we have cached data and 
        // would then encounter a mismatch error when trying to log in.
        if(!socialCore.GetFacebookLinkEnabled())
        {
            FCFacebookManager.GetInstance().GetFriends(true, OnFacebookGetFriendsResult);
            return;
        }    
        
        FCFacebookManager.GetInstance().GetMe(OnFacebookGetMeResult);        
    }
    
    /// <summary>
    /// Response handler for FCFacebookManager.GetMe
    /// </summary>
    /// <param name='error'>If the request failed, contains the exception that caused the failure</param>
    /// <param name='result'>Data returned from request that failed if successful</param>
    private void OnFacebookGetMeResult(string error, object result)
    {
        if(error != null || result == null)
        {
            FCGUI.SetSpinnerEnabled(false);
            FCGUI.SetModalEnabled(false, false);
            m_transitionManager.TransitionForward(m_unableToConnectFacebookPanel);
            return;
        }
        
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        
        // Check if we are currently mismatched with Facebook (e.g. they are logged in as one person
        // on this device but linked to another person in the database)
        string linkId = socialCore.GetFacebookLinkId();
        Hashtable meResult = (Hashtable)result;
        string fbId = meResult["id"] as string;
        // A mismatch needs both ids present and different. If either one is missing, the friend
        // fetch goes ahead.
        if(!string.IsNullOrEmpty(fbId) && !string.IsNullOrEmpty(linkId) && !fbId.Equals(linkId))
        {
            string fbName = meResult["name"] as string;
            if(fbName == null)
            {
                fbName = "another user";
            }
            
            FacebookCacheEntry linkedUser = FCFacebookManager.GetInstance().GetCacheEntry(linkId);
            // A cached linked user lets the alert show without another request. Otherwise the
            // device name is kept in m_nameOnDevice for OnFacebookGetUserResult.
            if(linkedUser != null)
            {
                string linkName = linkedUser.m_displayName;
                if(linkName == null)
                {
                    linkName = "one user";
                }
                ShowFacebookMismatchError(fbName, linkName);
                return;
            }
            m_nameOnDevice = fbName;
            FCFacebookManager.GetInstance().GetUser(linkId, OnFacebookGetUserResult);
            return;
        }

        
        FCFacebookManager.GetInstance().GetFriends(true, OnFacebookGetFriendsResult);       
    }
    
    /// <summary>
    /// Response handler for FCFacebookManager.GetUser
    /// </summary>
    /// <param name='error'>If the request failed, contains the exception that caused the failure</param>
    /// <param name='result'>Data returned from request that failed if successful</param>
    private void OnFacebookGetUserResult(string error, object result)
    {
        if(error != null || result == null)
        {
            FCGUI.SetSpinnerEnabled(false);
            FCGUI.SetModalEnabled(false, false);
            m_transitionManager.TransitionForward(m_unableToConnectFacebookPanel);
            return;
        }
        
        Hashtable linkUser = (Hashtable)result;
        
        string fbName = linkUser["name"] as string;
        if(fbName == null)
        {
            fbName = "one user";
        }
        
        ShowFacebookMismatchError(m_nameOnDevice, fbName);        
    }
    
    /// <summary>
    /// Shows the facebook mismatch error.
    /// </summary>
    /// <param name='nameOnDevice'>Name on device.</param>
    /// <param name='nameInLink'>Name in link.</param>
    private void ShowFacebookMismatchError(string nameOnDevice, string nameInLink)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);
            
        FCUtility.ShowAlert(
            "Facebook account mismatch", 
            "Your Categorical account is linked to " + nameInLink +  ", but your device is signed into Facebook as " + nameOnDevice + ". " +
            "To find Facebook friends, link Categorical to the same Facebook profile " +
            "that is signed in on this device.", 
            "Ok");
    }
    
    /// <summary>
    /// Response handler for FCFacebookManager.GetFriends
    /// </summary>
    /// <param name='error'>If the request failed, contains the exception that caused the failure</param>
    /// <param name='result'>Data returned from request that failed if successful</param>
    private void OnFacebookGetFriendsResult(string error, object result)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);
        
        if(error != null || result == null)
        {            
            m_transitionManager.TransitionForward(m_unableToConnectFacebookPanel);
            return;
        }
        
		// Parse result data into friend info for SelectFacebookFriendPanel
        ArrayList friends = (ArrayList)((Hashtable)result)["data"];
        
        // A response without data leaves the user on this panel and does not update the cache.
        if(friends == null)
        {
            return;
        }
        
        List<FBFriendInfo> friendsList = new List<FBFriendInfo>();
        
        for(int i = 0, n = friends.Count; i < n; i++)
        {
            // Add user if they have the app installed
            if(friends[i] == null)
            {
                continue;
            }
			
           Hashtable friendInfo = (Hashtable)friends[i];
            
            // Entries missing a name, id or installed flag are skipped, as are friends without the
            // app installed.
            if( friendInfo["name"] == null ||
                friendInfo["id"] == null ||
                friendInfo["installed"] == null)
            {
                continue;
            }
            
            bool installed = (bool)friendInfo["installed"];
            
            if(!installed)
            {
                continue;
            }
            
            friendsList.Add(new FBFriendInfo((string)friendInfo["name"], (string)friendInfo["id"], true));
        }
        
        // An empty list is stored as null, because null is what selects the no-friends panel both
        // here and on the cached path.
        if(friendsList.Count == 0)
        {
            m_selectFacebookFriendPanel.FriendInfo = null;
        }
        else
        {
            // Sorted alphabetically by name with string.CompareTo, which is culture-sensitive.
            friendsList.Sort((FBFriendInfo i1, FBFriendInfo i2) => { 
                return i1.m_name.CompareTo(i2.m_name); 
            });
            m_selectFacebookFriendPanel.FriendInfo = friendsList.ToArray();
        }
        
        // The cache is stamped only after a successful parse, so failures are retried on the next
        // click.
        m_nextFacebookDataUpdateTime = Time.realtimeSinceStartup + FACEBOOK_DATA_UPDATE_INTERVAL;
        m_facebookDataUserId = SocialCoreManager.GetInstance().GetLoggedInUserId();
        
        if(m_selectFacebookFriendPanel.FriendInfo == null)
        {
            m_transitionManager.TransitionForward(m_noFacebookFriendsPanel);
        }
        else
        {
            // Populate is requested only for fresh data. The cached path shows the list that is
            // already there.
            m_selectFacebookFriendPanel.ShouldPopulate = true;
            m_transitionManager.TransitionForward(m_selectFacebookFriendPanel);
        }
    }        
    
}
