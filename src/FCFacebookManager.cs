/*
 * A singleton MonoBehaviour that wraps the Android social-network plugin for login,
 * publish-permission reauthorization and graph requests, and keeps an FCFacebookCache of names and
 * profile pictures current. Login and reauthorization each start a coroutine that issues the
 * plugin call and then waits frame by frame until a plugin event handler clears the in-progress
 * flag or the timeout passes, so the stored callback runs once either way. Cache refreshes are
 * queued by id and run one at a time: a name-and-picture request, then an optional picture
 * download, then UpdateEntryFinished, which purges and saves the cache once the queue empties.
 * Listeners added through RegisterCacheEntryCallback hear about each updated entry.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FCFacebookManager : MonoBehaviour
{
	public const float DEFAULT_REQUEST_TIMEOUT = 30;

	/// <summary>
	/// True from the start of the coroutine until a login event or the timeout. While it is true,
	/// new login calls are ignored, and the event handlers act only when it is set.
	/// </summary>
	private bool m_loggingIn = false;

	private OnFacebookLoginDelegate m_loggingInCallback = null;

	private bool m_reauthorizing = false;

	private OnFacebookReauthorizationDelegate m_reauthorizingCallback = null;

	/// <summary>
	/// Created and loaded in Initialize, and the cache accessors below do nothing while it is null.
	/// </summary>
	private FCFacebookCache m_facebookCache = null;

	// When new updates are requested, add them to this list. Data is fetched in one of two ways:
	//   1) Lazily, using the cached entry if one exists.
	//   2) Forced, fetching the entry again even if it is cached.
	// Each id is forcefully fetched only once - future calls then use the cache, so that
	// whoever is in the Game List, Friends List, etc. is validated once without slowing
	// down every later update of their information.
	private List<string> m_pendingCacheUpdates = null;

	/// <summary>
	/// Never cleared, so it grows by one for each distinct id that is requested.
	/// </summary>
	private List<string> m_forcedCacheUpdates = null;

	/// <summary>
	/// The id whose request is in flight. Being non-null acts as a lock that makes queued refresh
	/// coroutines wait, and the texture download reports to its listeners with this id.
	/// </summary>
	private string m_currentlyUpdatingId = null;

	private FacebookCacheEntryUpdatedDelegate m_cacheEntryUpdatedDelegate = null;

	private static FCFacebookManager s_singletonInstance;

	public static FCFacebookManager GetInstance()
	{
		if (null != s_singletonInstance)
		{
			return s_singletonInstance;
		}
		else
		{
			// Found by tag when GetInstance runs before any Awake has set the singleton, and
			// Initialize then records it.
			GameObject go = GameObject.FindWithTag("FCFacebookManager");
			if (null != go)
			{
				FCFacebookManager manager = go.GetComponent<FCFacebookManager>();
				manager.Initialize();
				return manager;
			}
			else
			{
				return null;
			}
		}
	}

	void Awake()
	{
		// A second manager is deactivated and destroyed so that the first one keeps its state.
		if ((null != s_singletonInstance) && (this != s_singletonInstance))
		{
			gameObject.active = false;
			Destroy(gameObject);
		}
		else
		{
			Initialize();
		}
	}

	/// <summary>
	/// Initializes this instance. 
	/// </summary>
	private void Initialize()
	{
		s_singletonInstance = this;
		// Kept across scene loads, so the cache, queues and callbacks last for the whole run.
		DontDestroyOnLoad(this);
		
		m_loggingIn = false;
		m_reauthorizing = false;
		m_currentlyUpdatingId = null;
		
		m_pendingCacheUpdates = new List<string>();
		m_forcedCacheUpdates = new List<string>();
		
		m_facebookCache = new FCFacebookCache();
		m_facebookCache.LoadSavedData();

		FacebookAndroid.init();
	}

	void OnEnable()
	{
		// Plugin events are subscribed only while the component is enabled, and a disabled manager
		// never sees them, so a pending login can then end only by timeout.
		FacebookManager.sessionOpenedEvent += OnSessionOpened;
		FacebookManager.loginFailedEvent += OnLoginFailed;
		FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceeded;
		FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;
	}

	void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceeded;
		FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailed;
	}

	public void RegisterCacheEntryCallback(FacebookCacheEntryUpdatedDelegate callback)
	{
		m_cacheEntryUpdatedDelegate += callback;
	}

	public void UnregisterCacheEntryCallback(FacebookCacheEntryUpdatedDelegate callback)
	{
		m_cacheEntryUpdatedDelegate -= callback;
	}

	public void LoginWithReadPermissions(string[] permissions, string urlSchemeSuffix, float timeout,
		OnFacebookLoginDelegate callback)
	{
		// Check if already trying to log in
		if (m_loggingIn)
		{
			// A call made while a login is in progress returns without ever calling its callback.
			return;
		}

		StartCoroutine(LoginWithReadPermissionsCoroutine(permissions, urlSchemeSuffix, timeout,
			callback));
	}

	private IEnumerator LoginWithReadPermissionsCoroutine(string[] permissions, string urlSchemeSuffix,
		float timeout, OnFacebookLoginDelegate callback)
	{
		m_loggingIn = true;
		m_loggingInCallback = callback;

		// Time.time is scaled game time. Example: a timeout of 30 started at time 12 gives up on
		// the first frame after 42.
		float endTime = Time.time + timeout;

		LoginWithReadPermissions(permissions, urlSchemeSuffix);

		while (m_loggingIn)
		{
			if (Time.time > endTime)
			{
				// Timeout occured
				m_loggingIn = false;
				if (callback != null)
				{
					callback(false, true);
				}
				m_loggingInCallback = null;
				yield break;
			}

			// Waits one frame, then checks again the flag that OnSessionOpened or OnLoginFailed
			// clears.
			yield return 0;
		}
	}
	
	/// <summary>
	/// Works like the overload above but without a URL scheme suffix, and both share m_loggingIn,
	/// so only one login runs at a time.
	/// </summary>
	public void LoginWithReadPermissions(string[] permissions, float timeout, OnFacebookLoginDelegate callback)
	{
		// Check if already trying to log in
		if (m_loggingIn)
		{
			return;
		}

		StartCoroutine(LoginWithReadPermissionsCoroutine(permissions, timeout, callback));
	}
	
	private IEnumerator LoginWithReadPermissionsCoroutine(string[] permissions, float timeout,
		OnFacebookLoginDelegate callback)
	{
		m_loggingIn = true;
		m_loggingInCallback = callback;

		float endTime = Time.time + timeout;

		LoginWithReadPermissions(permissions);
		while (m_loggingIn)
		{
			if (Time.time > endTime)
			{
				// Timeout occured
				m_loggingIn = false;
				if (callback != null)
				{
					callback(false, true);
				}
				m_loggingInCallback = null;
				yield break;
			}

			yield return 0;
		}
	}

	/// <summary>
	/// Reauthorizes with publish permissions. This is only used if you have a subset of the needed
	/// permissions already - new use of Login...() should be used if there are no permissions.
	/// </summary>
	public void ReauthorizeWithPublishPermissions(string[] permissions, FCFacebookDefaultAudience defaultAudience,
		float timeout, OnFacebookReauthorizationDelegate callback)
	{
		// Check if already trying to log in
		if (m_reauthorizing)
		{
			return;
		}

		// Check if already reauthorized with the previous permissions
		string[] currentPermissions = GetSessionPermissions();
		// Every requested permission must appear in the session's list, and a null list counts as
		// empty. Example: asking for [a, b] when the session has [a] fails the check and starts
		// the coroutine.
		bool hasAllPermissions = true;
		for (int i = 0, iMax = permissions.Length; i < iMax; i++)
		{
			bool contains = false;
			for (int j = 0, jMax = (currentPermissions == null ? 0 : currentPermissions.Length); j < jMax; j++)
			{
				if (permissions[i].Equals(currentPermissions[j]))
				{
					contains = true;
					break;
				}
			}

			if (!contains)
			{
				hasAllPermissions = false;
				break;
			}
		}

		if (hasAllPermissions)
		{
			if (callback != null)
			{
				// Everything is already granted, so the callback runs at once with success and no
				// error, and the plugin is not contacted.
				callback(true, false, null);
			}
			return;
		}

		StartCoroutine(ReauthorizeWithPublishPermissionsCoroutine(permissions,
			defaultAudience, timeout, callback));
	}
	
	private IEnumerator ReauthorizeWithPublishPermissionsCoroutine(string[] permissions,
		FCFacebookDefaultAudience defaultAudience, float timeout, OnFacebookReauthorizationDelegate callback)
	{
		// Shares nothing with the login flag, so a reauthorization can run while a login is
		// pending.
		m_reauthorizing = true;
		m_reauthorizingCallback = callback;

		float endTime = Time.time + timeout;

		ReauthorizeWithPublishPermissions(permissions, defaultAudience);
		while (m_reauthorizing)
		{
			if (Time.time > endTime)
			{
				// Facebook did not respond within the allotted time
				m_reauthorizing = false;
				if (callback != null)
				{
					callback(false, true, null);
				}
				m_reauthorizingCallback = null;
				yield break;
			}

			yield return 0;
		}
	}

	public string[] GetSessionPermissions()
	{
		List<object> permissionsList = null;

		// The plugin returns untyped objects, and each one is cast to string, so an element that
		// is not a string throws InvalidCastException.
		permissionsList = FacebookAndroid.getSessionPermissions();
		if (permissionsList == null)
		{
			return null;
		}

		string[] permissions = new string[permissionsList.Count];
		for (int i = 0, iMax = permissionsList.Count; i < iMax; i++)
		{
			permissions[i] = (string)permissionsList[i];
		}

		return permissions;
	}

	public void Login()
	{
		FacebookAndroid.login();
	}

	private void LoginWithReadPermissions(string[] permissions)
	{
		FacebookAndroid.loginWithReadPermissions(permissions);

	}

	private void LoginWithReadPermissions(string[] permissions, string urlSchemeSuffix)
	{
		FacebookAndroid.loginWithReadPermissions(permissions);

	}

	private FacebookSessionDefaultAudience GetPlatformSpecificDefaultAudience(FCFacebookDefaultAudience audience)
	{
		if (audience == FCFacebookDefaultAudience.OnlyMe)
		{
			return FacebookSessionDefaultAudience.OnlyMe;
		}
		else if (audience == FCFacebookDefaultAudience.Friends)
		{
			return FacebookSessionDefaultAudience.Friends;
		}
		else if (audience == FCFacebookDefaultAudience.Everyone)
		{
			return FacebookSessionDefaultAudience.Everyone;
		}

		// Any other audience value maps to NONE.
		return FacebookSessionDefaultAudience.NONE;
	}

	public void ReauthorizeWithPublishPermissions(string[] permissions, FCFacebookDefaultAudience defaultAudience)
	{
		FacebookAndroid.reauthorizeWithPublishPermissions(permissions,
			GetPlatformSpecificDefaultAudience(defaultAudience));
	}

	public void Logout()
	{
		FacebookAndroid.logout();
	}

	public bool IsSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	public string GetAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}

	public void PostImage(byte[] pngBytes, string message, System.Action<string, object> callback)
	{
		Facebook.instance.postImage(pngBytes, message, callback);
	}

	public void GetFriends(bool installed, System.Action<string, object> callback)
	{
		// With installed, the query asks only for the name and installed fields of each friend.
		string friendsURL = "me/friends";
		if (installed)
		{
			friendsURL += "?fields=name,installed";
		}

		Facebook.instance.graphRequest(friendsURL, callback);
	}

	public void GetMe(System.Action<string, object> callback)
	{
		Facebook.instance.graphRequest("me", callback);
	}

	public void GetUser(string facebookId, System.Action<string, object> callback)
	{
		Facebook.instance.graphRequest(facebookId, callback);
	}

	public void GetNameAndPicture(string facebookId, bool largePicture, System.Action<string, object> callback)
	{
		// An empty id only logs a warning, and the request is still sent.
		if (string.IsNullOrEmpty(facebookId))
		{
			FCUtility.Log("Warning: GetNameAndPicture called on an empty facebookId");
		}

		// Example: id 123 with largePicture on a high-definition device gives
		// "123?fields=name,picture.width(96).height(96)".
		string graphURL = facebookId + "?fields=name,picture";

		// Facebook uses a generic silhouette image by default. We should request a
		// bigger image so zoomed in features don't pixelate.
		if (largePicture)
		{
			// Scale the requested picture size by the atlas quality of the device:
			// 48 by default, 96 for high definition, 192 for ultra high definition.
			int pictureSize = 48;
			ResolutionSetup.AtlasQuality quality = ResolutionSetup.GetAutomaticAtlasQuality();
			if (quality == ResolutionSetup.AtlasQuality.HighDefinition)
			{
				pictureSize *= 2;
			}
			else if (quality == ResolutionSetup.AtlasQuality.UltraHighDefinition)
			{
				pictureSize *= 4;
			}

			graphURL += ".width(" + pictureSize + ").height(" + pictureSize + ")";
		}
		
		Facebook.instance.graphRequest(graphURL, callback);
	}

	public virtual void OnSessionOpened()
	{
		if (m_loggingIn)
		{
			// An opened event with an invalid session is ignored, so the coroutine waits for
			// another event or times out.
			if (!IsSessionValid())
			{
				return;
			}

			// Cleared before the callback so that the waiting coroutine stops on its next frame
			// and a late event after this one is ignored.
			m_loggingIn = false;
			if (m_loggingInCallback != null)
			{
				m_loggingInCallback(true, false);
			}
			m_loggingInCallback = null;
		}
	}

	public virtual void OnLoginFailed(string error)
	{
		FCUtility.Log("Facebook login failed: " + error);

		if (m_loggingIn)
		{
			m_loggingIn = false;
			if (m_loggingInCallback != null)
			{
				m_loggingInCallback(false, false);
			}
			m_loggingInCallback = null;
		}
	}

	public virtual void OnReauthorizationSucceeded()
	{
		if (m_reauthorizing)
		{
			m_reauthorizing = false;

			if (m_reauthorizingCallback != null)
			{
				m_reauthorizingCallback(true, false, null);
			}
			m_reauthorizingCallback = null;
		}
	}

	public virtual void OnReauthorizationFailed(string error)
	{
		FCUtility.Log("Facebook reauthorization failed: " + error);
		
		if (m_reauthorizing)
		{
			m_reauthorizing = false;
			if (m_reauthorizingCallback != null)
			{
				m_reauthorizingCallback(false, false, error);
			}
			m_reauthorizingCallback = null;
		}
	}

	public FacebookCacheEntry GetCacheEntry(string facebookId)
	{
		// The first request for an id in this session forces a refresh even when it is cached, and
		// later requests refresh only when no entry exists.
		if (!m_forcedCacheUpdates.Contains(facebookId))
		{
			m_forcedCacheUpdates.Add (facebookId);
			return GetCacheEntry(facebookId, true);
		}
		
		return GetCacheEntry(facebookId, false);
	}

	private FacebookCacheEntry GetCacheEntry(string facebookId, bool forceUpdate)
	{
		if (m_facebookCache == null)
		{
			return null;
		}

		FacebookCacheEntry entry = m_facebookCache.GetEntry(facebookId);
		if ((entry == null) || forceUpdate)
		{
			UpdateCacheEntry(facebookId);
		}

		// Returns the entry as it is now, which may be null, and refreshed data arrives later
		// through the registered listeners.
		return entry;
	}

	public void SetCacheEntry(string facebookId, FacebookCacheEntry entry)
	{
		if (m_facebookCache == null)
		{
			return;
		}

		m_facebookCache.SetEntry(facebookId, entry);
	}

	private void UpdateCacheEntry(string facebookId)
	{
		if (string.IsNullOrEmpty(facebookId))
		{
			return;
		}

		StartCoroutine(UpdateCacheEntryCoroutine(facebookId));
	}

	private IEnumerator UpdateCacheEntryCoroutine(string facebookId)
	{
		// An id that is already queued or in flight is not queued twice.
		if (m_pendingCacheUpdates.Contains(facebookId))
		{
			yield break;
		}
		
		m_pendingCacheUpdates.Add(facebookId);

		// Waits frame by frame while another id is being fetched, so requests go out one at a
		// time.
		while (m_currentlyUpdatingId != null)
		{
			yield return null;
		}

		m_currentlyUpdatingId = facebookId;

		GetNameAndPicture(facebookId, true, OnUpdateCacheEntry);
	}

	private void UpdateEntryFinished()
	{
		m_pendingCacheUpdates.Remove(m_currentlyUpdatingId);

		if (m_pendingCacheUpdates.Count == 0)
		{
			// Last pending entry in the cache has been updated. Go ahead and save
			// cache data, if necessary
			m_facebookCache.PurgeStaleData();
			m_facebookCache.WriteSavedData();
		}

		// Cleared last, which lets the next waiting coroutine go ahead on its next frame.
		m_currentlyUpdatingId = null;
	}

	private void OnUpdateCacheEntry(string error, object result)
	{
		// Every early exit still calls UpdateEntryFinished, because otherwise
		// m_currentlyUpdatingId would stay set and every later refresh would wait forever.
		if ((error != null) || (result == null))
		{
			FCUtility.Log("OnUpdateCacheEntryNotFriends failed! Error: " + error);
			UpdateEntryFinished();
			return;
		}
		
		Hashtable resultTable = result as Hashtable;
		Hashtable pictureTable = resultTable["picture"] as Hashtable;
		if (pictureTable == null)
		{
			UpdateEntryFinished();
			return;
		}

		Hashtable dataTable = pictureTable["data"] as Hashtable;
		if (dataTable == null)
		{
			UpdateEntryFinished();
			return;
		}

		// The id comes from the response and not from m_currentlyUpdatingId.
		string facebookId = resultTable["id"] as string;
		if (facebookId == null)
		{
			UpdateEntryFinished();
			return;
		}

		// A new entry, a different name or a new picture URL that is not a silhouette sets
		// changed, which marks the cache dirty.
		bool changed = false;
		FacebookCacheEntry entry = m_facebookCache.GetEntry(facebookId);
		if (entry == null)
		{
			entry = new FacebookCacheEntry();
			changed = true;
		}

		if (resultTable["name"] != null)
		{
			string oldName = entry.m_displayName;
			entry.m_displayName = resultTable["name"] as string;
			if ((oldName == null) || (!entry.m_displayName.Equals(oldName)))
			{
				changed = true;
			}
		}

		bool requestTexture = false;
		if (dataTable["url"] != null)
		{
			string oldUrl = entry.m_profilePictureURL;
			entry.m_profilePictureURL = (string)dataTable["url"];
			if ((oldUrl == null) || (!entry.m_profilePictureURL.Equals(oldUrl)))
			{
				// A missing is_silhouette field counts as the default silhouette, so no texture is
				// fetched. The new URL is still stored, but it does not mark the cache dirty on
				// its own.
				bool isDefaultSilhouette = true;
				if (dataTable["is_silhouette"] != null)
				{
					isDefaultSilhouette = (bool)dataTable["is_silhouette"];
				}

				if (!isDefaultSilhouette)
				{
					changed = true;
					requestTexture = true;
					// The download coroutine first yields on its request, so SetEntry below stores
					// the entry before its texture arrives.
					UpdateCacheTexture(entry);
				}
			}
		}

		m_facebookCache.SetEntry(facebookId, entry);

		if (changed)
		{
			m_facebookCache.SetDirty(true);
		}

		if (m_cacheEntryUpdatedDelegate != null)
		{
			m_cacheEntryUpdatedDelegate(facebookId, entry);
		}

		// While a download runs, UpdateEntryFinished is left to the texture coroutine, so the lock
		// is held until the picture arrives.
		if (!requestTexture)
		{
			UpdateEntryFinished();
		}
	}

	private void UpdateCacheTexture(FacebookCacheEntry entry)
	{
		if (entry == null)
		{
			UpdateEntryFinished();
			return;
		}

		string url = entry.m_profilePictureURL;
		if (url == null)
		{
			UpdateEntryFinished();
			return;
		}

		StartCoroutine(UpdateCacheTextureCoroutine(entry, url));
	}

	private IEnumerator UpdateCacheTextureCoroutine(FacebookCacheEntry entry, string url)
	{
		WWW www = new WWW(url);
		// Yielding on a WWW resumes once the download finishes or fails.
		yield return www;
		
		// A failed download keeps the entry's texture and tells no listener.
		if (string.IsNullOrEmpty(www.error))
		{
			// The cache was already marked dirty when the new URL was seen, so the save that
			// follows once the queue empties includes this texture.
			entry.m_profilePictureTexture = www.texture;

			if (m_cacheEntryUpdatedDelegate != null)
			{
				m_cacheEntryUpdatedDelegate(m_currentlyUpdatingId, entry);
			}
		}
		else
		{
			// The address is forgotten too, so it is not saved with the old picture and the next
			// refresh downloads it again.
			entry.m_profilePictureURL = null;
		}
		www.Dispose();
		
		// Called after the listener call, so the next id starts only when this entry is complete.
		UpdateEntryFinished();
	}
}
