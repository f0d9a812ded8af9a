/*
 * Keeps one persistent manager for a signed-in account of an online turn-based game. It restores
 * the account from PlayerPrefs, holds every known game in a dictionary keyed by game id, and sends
 * form posts to a web backend. Each server method checks login where needed and captures the user
 * id, auth token, optional Facebook token and app id at call time. It then starts a coroutine that
 * builds a WWWForm, posts it with gzip headers, polls each frame until done or timed out, and
 * unzips and parses the reply through SocialCoreResponses. On the paths it handles, the coroutine
 * updates fields and PlayerPrefs, then the caller's callback. Game updates go through
 * ApplyGameUpdate into the dictionary and out to the saved-games file, which LoadSavedGameData
 * reads back after a login. Initialize must run before any other member, and it runs from Awake,
 * GetInstance or a resume.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// A MonoBehaviour singleton that survives scene loads. Calls that need an account return
/// UserNotLoggedIn through their callback at once, and no request is sent. Account fields and the
/// game dictionary are changed only on the main thread, from coroutines, so no locking is used.
/// </summary>
public class SocialCoreManager : MonoBehaviour
{
	public const bool USE_RECENTLY_FINISHED_LIST = false;
	
	/// <summary>
	/// Candidate server roots. Requests are built from m_serverRoot alone, which starts out as the
	/// web HTTPS root below and can be changed on the component.
	/// </summary>
	private const string PRODUCTION_SERVER_HTTP_ROOT = "http://game-backend.example/api/1/";
	private const string PRODUCTION_SERVER_HTTPS_ROOT = "https://game-backend.example/api/1/";
	private const string DEVELOPMENT_SERVER_HTTP_ROOT = "http://192.168.0.100:8888/api/1/";
	private const string DEVELOPMENT_SERVER_HTTPS_ROOT = "http://192.168.0.100:8888/api/1/";
	private const string WEB_SERVER_HTTP_ROOT = "http://game-backend.example/api/1/";
	private const string WEB_SERVER_HTTPS_ROOT = "https://game-backend.example/api/1/";
	
	// time limit for socialcore server requests
	private const float DEFAULT_REQUEST_TIMEOUT = 40f;

	// player prefs keys
	private const string PLAYER_PREFS_AUTH_TOKEN_KEY							= "SocialCore_authToken";
	private const string PLAYER_PREFS_LOGIN_TIME_KEY						= "SocialCore_loginTime";
	private const string PLAYER_PREFS_LOGGED_IN_USERID_KEY					= "SocialCore_loggedInUserId";
	private const string PLAYER_PREFS_LOGGED_IN_ACCOUNT_TYPE_KEY			= "SocialCore_loggedInAccountType";
	private const string PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY			= "SocialCore_loggedInEmailAddress";
	private const string PLAYER_PREFS_LOGGED_IN_USERNAME_KEY				= "SocialCore_loggedInUsername";
	/// <summary>
	/// Stores the purchases list as item ids joined by '|', written by SerializePurchases and read
	/// back by ParsePurchases.
	/// </summary>
	private const string PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY				= "SocialCore_loggedInPurchases";
	/// <summary>
	/// Written only after a successful game-updates request, and read back as a long in Initialize.
	/// </summary>
	private const string PLAYER_PREFS_TIME_OFFSET_KEY						= "SocialCore_timeOffset";
	/// <summary>
	/// The token count is kept as text and parsed with Int32.TryParse on load, so a missing or
	/// damaged value becomes 0.
	/// </summary>
	private const string PLAYER_PREFS_GAME_TOKENS_KEY						= "SocialCore_gameTokens";
	/// <summary>
	/// Unlike the other string fields, the link id is not turned from empty into null on load.
	/// GetFacebookLinkEnabled treats both the same.
	/// </summary>
	private const string PLAYER_PREFS_FACEBOOK_LINK_ID_KEY					= "SocialCore_facebookLinkId";
	private const string PLAYER_PREFS_FACEBOOK_POSTING_KEY					= "SocialCore_facebookPosting";

	// serializing and deserializing of saved data
	private const string SAVED_GAME_DATA_FILE_NAME = "SocialCore_savedGameData.fcx";

	// instance state
	private bool m_updatingGameData;
	/// <summary>
	/// Null when logged out, or when nothing or an empty string was stored. It is sent as the
	/// authToken field on most calls.
	/// </summary>
	private string m_authToken;
	/// <summary>
	/// IsLoggedIn depends only on this being non-null. LoadSavedGameData also uses it to check that
	/// the saved-games file belongs to the current user.
	/// </summary>
	private string m_loggedInUserId;
	/// <summary>
	/// Compared against AccountType constants. It falls back to AccountType.Unknown when the stored
	/// text is missing or not a number.
	/// </summary>
	private int m_loggedInAccountType;
	private string m_loggedInEmailAddress;
	private string m_loggedInUsername;
	/// <summary>
	/// Null when the user has no stored purchases. PurchaseItemCoroutine creates the list on the
	/// first successful purchase.
	/// </summary>
	private List<int> m_loggedInPurchases;
	/// <summary>
	/// Milliseconds from FCUtility.CurrentUnixTimeMillis, taken at the last successful login or
	/// account creation. It falls back to the time this object loaded.
	/// </summary>
	private long m_loginTime;
	/// <summary>
	/// Taken from the server's game-updates reply and kept across sessions in PlayerPrefs. It
	/// starts at 0 when nothing was stored.
	/// </summary>
	private long m_timeOffset;
	private int m_gameTokens;
	private string m_facebookLinkId;
	private bool m_facebookPostingEnabled;
	/// <summary>
	/// Set true on load and on each successful login. Set false by Logout or by any reply with
	/// status InvalidAuthToken. Nothing in this class logs the user out when it turns false;
	/// callers read it through IsAuthTokenValid.
	/// </summary>
	private bool m_authTokenValid;
	/// <summary>
	/// Game id to game data. Filled from the saved-games file and from server updates, emptied by
	/// Logout. GetGameData hands out this same instance.
	/// </summary>
	private Dictionary<string, SocialCoreGameData> m_gameDataDict;
	/// <summary>
	/// Creates the game data object for a game id seen for the first time. It lives on a child
	/// object made in Initialize.
	/// </summary>
	private SocialCoreGameDataFactory m_gameDataFactory;
	/// <summary>
	/// Stays null until LoadSavedMessageCounts runs. The get and set helpers below quietly return 0
	/// or do nothing until then.
	/// </summary>
	private PersistentData.MessageCounts m_messageCounts;
	/// <summary>
	/// Multicast delegates, invoked only when non-null. The Register and Unregister methods add and
	/// remove handlers.
	/// </summary>
	private GameDataUpdateStartedDelegate m_gameDataUpdateStartedDelegate;
	private GameDataUpdateFinishedDelegate m_gameDataUpdateFinishedDelegate;
	private GameTokensUpdatedDelegate m_gameTokensUpdatedDelegate;
	/// <summary>
	/// Shared by the register and unregister push-token coroutines. While an asynchronous call is
	/// in flight this is true, and a later synchronous call waits on it before sending.
	/// </summary>
	private bool m_asyncPushTokenMethodInProgress;
	/// <summary>
	/// The timeout of the last asynchronous push-token call. A synchronous call waits at most this
	/// plus 2 seconds.
	/// </summary>
	private float m_asyncPushTokenMethodTimeout;

	/// <summary>
	/// Sent as the appId field on most requests and left out when empty.
	/// </summary>
	public string m_appId;
	/// <summary>
	/// The trimmed text of this asset and of m_prefabAsset become the value and the name of the
	/// first field added to every request form.
	/// </summary>
	public TextAsset m_textureMap;
	public TextAsset m_prefabAsset;
	/// <summary>
	/// Filled in Initialize from m_textureMap. It is the value of the first form field, whose name
	/// is m_prefabStr.
	/// </summary>
	private string m_textureMapId;
	private string m_prefabStr;
	/// <summary>
	/// Instantiated once in Initialize and parented under this object. Its
	/// SocialCoreGameDataFactory component becomes m_gameDataFactory.
	/// </summary>
	public Transform m_gameDataFactoryPrefab;
	/// <summary>
	/// Public so it can be set on the component. GetSecureWebAddress prepends it to every request
	/// path.
	/// </summary>
	public string m_serverRoot = WEB_SERVER_HTTPS_ROOT;

	// server calls
	private static SocialCoreManager s_singletonInstance;
	/// <summary>
	/// Returns the cached singleton if one is set. Otherwise it looks for the object tagged
	/// SocialCoreManager, runs Initialize on its component and returns it. Initialize stores the
	/// instance, so later calls take the fast path. It returns null when no tagged object exists.
	/// It expects the tagged object to carry this component.
	/// </summary>
	public static SocialCoreManager GetInstance()
	{
		if (null != s_singletonInstance)
			return s_singletonInstance;

		GameObject manager = GameObject.FindWithTag("SocialCoreManager");
		if (null != manager)
		{
			SocialCoreManager scm = manager.GetComponent<SocialCoreManager>();
			// This lets callers reach the manager before its own Awake has run. The m_initialized
			// guard makes the later Awake call do nothing.
			scm.Initialize();
			return scm;
		}

		return null;
	}

	/// <summary>
	/// When a second copy loads, for example from a scene that also contains the manager, the copy
	/// removes itself and the first instance stays the only one.
	/// </summary>
	private void Awake()
	{
		// avoid any accidental double loading
		if (null != s_singletonInstance && this != s_singletonInstance)
		{
			// Destroy takes effect only later in the frame, so the duplicate is deactivated right
			// away and stops running in the meantime.
			gameObject.active = false;
			Destroy(gameObject);
			return;
		}

		Initialize();
	}

	private bool m_initialized = false;
	/// <summary>
	/// Idempotent through m_initialized, so GetInstance, Awake and OnApplicationPause can all call
	/// it in any order. It registers the singleton and marks it DontDestroyOnLoad, then restores
	/// account state from PlayerPrefs. It then reads the two text assets, makes the game data
	/// factory and creates an empty game dictionary. Saved games are not loaded here. That happens
	/// after a login.
	/// </summary>
	private void Initialize()
	{
		if (m_initialized)
			return;
		m_initialized = true;

		s_singletonInstance = this;
		// Keeps the manager and its child factory alive across scene changes, so account state and
		// running request coroutines carry on.
		DontDestroyOnLoad(this);
		
		m_asyncPushTokenMethodInProgress = false;

		// instance fields
		m_authToken = PlayerPrefs.GetString(PLAYER_PREFS_AUTH_TOKEN_KEY, null);
		m_loggedInUserId = PlayerPrefs.GetString(PLAYER_PREFS_LOGGED_IN_USERID_KEY, null);
		m_loggedInEmailAddress = PlayerPrefs.GetString(PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY, null);
		m_loggedInUsername = PlayerPrefs.GetString(PLAYER_PREFS_LOGGED_IN_USERNAME_KEY, null);
		m_facebookLinkId = PlayerPrefs.GetString(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY, null);
		// Purchases are stored as "3|7|12". An absent key gives null rather than an empty list.
		m_loggedInPurchases = ParsePurchases(PlayerPrefs.GetString(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY, null));
		// The restored token is assumed good until a server reply says InvalidAuthToken.
		m_authTokenValid = true;
		
		// A missing key passes null to TryParse, which fails, so the fallback applies. The same
		// happens with text that is not a number.
		if (Int32.TryParse(PlayerPrefs.GetString(PLAYER_PREFS_LOGGED_IN_ACCOUNT_TYPE_KEY, null), out m_loggedInAccountType) == false)
			m_loggedInAccountType = AccountType.Unknown;

		if (Int64.TryParse(PlayerPrefs.GetString(PLAYER_PREFS_TIME_OFFSET_KEY, null), out m_timeOffset) == false)
			m_timeOffset = 0;
		
		if (Int32.TryParse(PlayerPrefs.GetString(PLAYER_PREFS_GAME_TOKENS_KEY, null), out m_gameTokens) == false)
			m_gameTokens = 0;

		if (Boolean.TryParse(PlayerPrefs.GetString(PLAYER_PREFS_FACEBOOK_POSTING_KEY, null), out m_facebookPostingEnabled) == false)
			m_facebookPostingEnabled = false;

		// grab the login time, if it's not available then use the game's loaded time
		if (Int64.TryParse(PlayerPrefs.GetString(PLAYER_PREFS_LOGIN_TIME_KEY, null), out m_loginTime) == false)
			m_loginTime = FCUtility.CurrentUnixTimeMillis();

		// Logout deletes these keys and the stored values can be empty strings. Empty is turned
		// into null so that IsLoggedIn and the form builders treat an empty stored id as logged
		// out.
		if (m_authToken.Equals(string.Empty))
			m_authToken = null;
		if (m_loggedInUserId.Equals(string.Empty))
			m_loggedInUserId = null;
		if (m_loggedInEmailAddress.Equals(string.Empty))
			m_loggedInEmailAddress = null;
		if (m_loggedInUsername.Equals(string.Empty))
			m_loggedInUsername = null;

		// Both text assets must be assigned in the inspector. The trimmed text becomes the name
		// and value of the first field on every form.
		m_textureMapId = m_textureMap.text.Trim();
		m_prefabStr = m_prefabAsset.text.Trim();
		
		// The factory object is created once per manager and parented here, so DontDestroyOnLoad
		// carries it along too.
		Transform gameDataFactoryObj = Instantiate(m_gameDataFactoryPrefab, Vector3.zero, Quaternion.identity) as Transform;
		gameDataFactoryObj.parent = transform;
		m_gameDataFactory = gameDataFactoryObj.GetComponent<SocialCoreGameDataFactory>();
		
		// Starts empty. LoadSavedGameData fills it only after a login or account creation for the
		// user stored in the file.
		m_gameDataDict = new Dictionary<string, SocialCoreGameData>();
	}

	/// <summary>
	/// On resume it asks for fresh game data, but only once SceneController is initialized. On
	/// pause it calls UpdateBadgeCount(false).
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused == false)
		{
			// Initialize runs before UpdateGameData because that method returns early when
			// m_initialized is false.
			if (SceneController.IsInitialized())
			{
				Initialize();

				// client loading and resuming: update the game data
				UpdateGameData();
			}
		}
		else
		{
			// client going into background: update badge count to sync with server
			UpdateBadgeCount(false);
		}
	}

	// loading saved game data
	public void LoadSavedGameData()
	{
		// The file is a string array. Element 0 is the owning user id and each later element is
		// one game as JSON. An array with fewer than 2 entries means there are no games to
		// restore.
		string[] savedGamesData = PersistentData.ReadSavedGames();
		if (savedGamesData == null || savedGamesData.Length < 2)
			return;

		// make sure the save game data belongs to the logged in user
		string userId = savedGamesData[0];
		// The file is ignored when nobody is logged in or it was written for another user. This
		// stops one account's games from showing for another.
		if (m_loggedInUserId == null || userId.Equals(m_loggedInUserId) == false)
			return;

		// Example: the file holds "u1", JSON for game A and JSON for game B, and the dictionary
		// already has A. Only B is added, so data already held in memory wins over the file.
		for (int i = 1, limit = savedGamesData.Length; i < limit; ++i)
		{
			var gameData = JsonReader.Deserialize<WKGameData>(savedGamesData[i]);
			// Each record is read as WKGameData and stored through a cast to SocialCoreGameData.
			if (m_gameDataDict.ContainsKey(gameData.m_gameId) == false)
				m_gameDataDict[gameData.m_gameId] = (SocialCoreGameData)gameData;
		}
	}

	public void WriteSavedGameData()
	{
		// Nothing is written while logged out. With no games held only the user id is written, so a
		// removed last game does not come back from the file.
		if (m_loggedInUserId == null)
			return;

		// The whole file is rewritten from the dictionary each time, so its order follows
		// dictionary enumeration. With three games the array holds four strings.
		string[] savedGamesData = new string[m_gameDataDict.Count + 1];
		savedGamesData[0] = m_loggedInUserId;
		int index = 1;
		
		foreach (KeyValuePair<string, SocialCoreGameData> kvPair in m_gameDataDict)
		{
			SocialCoreGameData gameData = kvPair.Value;
			savedGamesData[index++] = gameData.ToJsonString();
		}

		PersistentData.WriteSavedGames(savedGamesData);
	}

	// message counts
	public void LoadSavedMessageCounts()
	{
		// Must run after the dictionary is filled, because the counts are built from the user id
		// and the current games. CreateUser and Login call it right after LoadSavedGameData.
		m_messageCounts = PersistentData.GetMessageCounts(m_loggedInUserId, m_gameDataDict);
	}

	public void WriteSavedMessageCounts()
	{
		// Requires LoadSavedMessageCounts to have run first, since m_messageCounts is null until
		// then.
		m_messageCounts.Write();
	}
	
	/// <summary>
	/// Counts the messages after the last-seen index that were written by someone other than the
	/// game's own player. An unknown game, or a last-seen count at or past the end, gives 0.
	/// </summary>
	public int GetUnreadMessageCount(string gameId)
	{
		if (m_gameDataDict.ContainsKey(gameId) == false)
			return 0;

		SocialCoreGameData gameData = m_gameDataDict[gameId];
		int numMessages = gameData.m_messages.Count;
		int numLastSeenMessages = GetLastSeenMessageCount(gameId);
		// Example: 10 messages and a last-seen count of 7. Only indexes 7, 8 and 9 are checked. If
		// one of them is the player's own, the result is 2.
		if (numLastSeenMessages >= numMessages)
			return 0;

		// The game record's m_playerId is used as "me", not the account user id.
		string loggedInPlayerId = gameData.m_playerId;
		int numUnreadMessages = 0;
		for (int i = numLastSeenMessages; i < numMessages; ++i)
		{
			SocialCoreGameData.ChatMessage m = gameData.m_messages[i];
			if (m.m_playerId.Equals(loggedInPlayerId) == false)
				++numUnreadMessages;
		}

		return numUnreadMessages;
	}

	public int GetLastSeenMessageCount(string gameId)
	{
		if (m_messageCounts == null)
			return 0;
		// Returns whatever the message-count store holds for the game. That value is also the
		// start index in GetUnreadMessageCount.
		return m_messageCounts.GetMessageCount(gameId);
	}

	public void SetLastSeenMessageCount(string gameId, int count)
	{
		// Writes made before LoadSavedMessageCounts has run are dropped.
		if (m_messageCounts == null)
			return;
		m_messageCounts.SetMessageCount(gameId, count);
	}
	
	// serializing and unserializing game data
	private List<int> ParsePurchases(string purchasesStr)
	{
		// Null or empty input gives null, matching how an empty purchases key is treated. Example:
		// "3|7|x|12" gives [3, 7, 12], because parts that are not numbers are skipped.
		if (string.IsNullOrEmpty(purchasesStr))
			return null;

		string[] purchasesArray = purchasesStr.Split('|');
		if (purchasesArray == null || purchasesArray.Length == 0)
			return null;

		int limit = purchasesArray.Length;
		List<int> parsedPurchases = new List<int>();
		int p = 0;
		for (int i = 0; i < limit; ++i)
		{
			if (Int32.TryParse(purchasesArray[i], out p))
			{
				parsedPurchases.Add(p);
			}
		}
		
		return parsedPurchases;
	}

	/// <summary>
	/// Joins item ids with '|', so [3, 7, 12] gives "3|7|12". Null or empty gives string.Empty,
	/// which ParsePurchases later turns back into null.
	/// </summary>
	private string SerializePurchases(List<int> purchases)
	{
		if (purchases == null || purchases.Count == 0)
			return string.Empty;

		int numPurchases = purchases.Count;
		string purchasesStr = string.Empty;
		for (int i = 0, limit = numPurchases - 1; i < limit; ++i)
		{
			purchasesStr += purchases[i] + "|";
		}
		// The last id is added without a trailing separator. The loop stops one short of the end
		// for this reason.
		purchasesStr += purchases[numPurchases - 1];
		
		return purchasesStr;
	}

	/// <summary>
	/// Same joining as SerializePurchases, so [1, 4, 9] gives "1|4|9". An empty array gives null
	/// here instead of an empty string.
	/// </summary>
	private string SerializeCategoryPackIds(int[] ids)
	{
		if (ids == null || ids.Length == 0)
			return null;

		int numIds = ids.Length;
		string idsStr = string.Empty;
		for (int i = 0, limit = numIds - 1; i < limit; ++i)
		{
			idsStr += ids[i] + "|";
		}
		idsStr += ids[numIds - 1];

		return idsStr;
	}

	public void UpdateBadgeCount(bool allowDecrease)
	{
	}

	// server calls
	private string GetWebAddress(string path)
	{
		return m_serverRoot + path;
	}

	/// <summary>
	/// All requests are built with this address, so they all go to the server root setting.
	/// </summary>
	private string GetSecureWebAddress(string path)
	{
		// The path is appended as is. Roots end with a slash and paths such as "games/taketurn"
		// start without one.
		return m_serverRoot + path;
	}

	/// <summary>
	/// Posts the form's encoded data with the form's own headers, plus a fixed User-Agent, an
	/// Accept-Encoding of gzip and a urlencoded UTF-8 content type. The reply may be compressed,
	/// and UnzipWWWResponse handles that.
	/// </summary>
	private WWW CreateGzipWWW(string url, WWWForm form)
	{
		Hashtable headers = form.headers;
		headers["User-Agent"] = "Categorical (gzip)";
		headers["Accept-Encoding"] = "gzip";
		headers["Content-Type"] = "application/x-www-form-urlencoded; charset=utf-8";
		return new WWW(url, form.data, headers);
	}

	private string UnzipWWWResponse(WWW www)
	{
		// check for gzip compression
		Dictionary<string, string> responseHeaders = www.responseHeaders;
		bool gzipCompressed = false;
		// The header dictionary is checked under three spellings: all caps, capitalised and lower
		// case. A gzip marker under any other casing is not detected.
		if (responseHeaders.ContainsKey("CONTENT-ENCODING") == true && responseHeaders["CONTENT-ENCODING"].Contains("gzip") == true)
			gzipCompressed = true;
		else if (responseHeaders.ContainsKey("Content-Encoding") == true && responseHeaders["Content-Encoding"].Contains("gzip") == true)
			gzipCompressed = true;
		else if (responseHeaders.ContainsKey("content-encoding") == true && responseHeaders["content-encoding"].Contains("gzip") == true)
			gzipCompressed = true;

		if (gzipCompressed == false)
			return www.text;
		
		// Ionic.Zlib decompresses the raw bytes in one call, and the result is decoded as UTF-8.
		byte[] unzippedBytes = GZipStream.UncompressBuffer(www.bytes);
		return Encoding.UTF8.GetString(unzippedBytes);
	}

	// data access methods
	public Dictionary<string, SocialCoreGameData> GetGameData()
	{
		// Returns the live dictionary, so any change a caller makes also changes the manager's
		// state and the next saved-games write.
		return m_gameDataDict;
	}
    
	// call backs
	public void RegisterGameDataUpdateStartedCallback(GameDataUpdateStartedDelegate callback)
	{
		// Adding the same handler twice makes it run twice. Removing one that was never added does
		// nothing, by normal delegate rules. The same holds for the other five methods here.
		m_gameDataUpdateStartedDelegate += callback;
	}
	
	public void UnregisterGameDataUpdateStartedCallback(GameDataUpdateStartedDelegate callback)
	{
		m_gameDataUpdateStartedDelegate -= callback;
	}
	
	public void RegisterGameDataUpdateFinishedCallback(GameDataUpdateFinishedDelegate callback)
	{
		m_gameDataUpdateFinishedDelegate += callback;
	}
	
	public void UnregisterGameDataUpdateFinishedCallback(GameDataUpdateFinishedDelegate callback)
	{
		m_gameDataUpdateFinishedDelegate -= callback;
	}

	public void RegisterGameTokensUpdatedCallback(GameTokensUpdatedDelegate callback)
	{
		m_gameTokensUpdatedDelegate += callback;
	}

	public void UnregisterGameTokensUpdatedCallback(GameTokensUpdatedDelegate callback)
	{
		m_gameTokensUpdatedDelegate -= callback;
	}

	// create user: user can be created via email address, username, or with a facebook token
	public void CreateUser(string emailAddress, string username, string facebookToken, bool registerForPushNotifications, OnCreateUserDelegate callback)
	{
		// cache the push token so that it does not change between any async calls
		string pushToken, pushService, platform, pushVariant;
		// Push details are sent only when registration is asked for and PushManager has a token.
		// Otherwise all four values stay null and the coroutine leaves those fields off the form.
		if (registerForPushNotifications)
		{
			pushToken = PushManager.Token;
			if (pushToken != null)
			{
				// Concatenating with "" turns the PushManager values into strings for the form
				// fields.
				pushService = "" + PushManager.Service;
				platform = "" + PushManager.Platform;
				pushVariant = "" + PushManager.Variant;
			}
			else
			{
				pushService = null;
				platform = null;
				pushVariant = null;
			}
		}
		else
		{
			pushToken = null;
			pushService = null;
			platform = null;
			pushVariant = null;
		}

		// Every request in this class uses the 40-second DEFAULT_REQUEST_TIMEOUT and the
		// component's m_appId.
		StartCoroutine(CreateUserCoroutine(emailAddress, username, facebookToken, m_appId, pushToken, pushService, platform, pushVariant, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// The same shape as every request coroutine here. Optional fields are added only when
	/// non-empty, and the post is polled once per frame. A timeout or transport error reports a
	/// status with null or default values and leaves all state unchanged. Otherwise the reply is
	/// parsed, state is stored, and the callback runs last.
	/// </summary>
	private IEnumerator CreateUserCoroutine(string emailAddress, string username, string facebookToken, string appId, string pushToken, string pushService, string platform, string pushVariant, float timeout, OnCreateUserDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		// The first field of every form in this class: its name is m_prefabStr and its value
		// m_textureMapId, both read from the text assets.
		form.AddField(m_prefabStr, m_textureMapId);
		// string.IsNullOrEmpty means a field that is null or empty is left off, not sent blank.
		if (string.IsNullOrEmpty(emailAddress) == false)
			form.AddField("email", emailAddress);
		if (string.IsNullOrEmpty(username) == false)
			form.AddField("username", username);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		if (string.IsNullOrEmpty(pushToken) == false)
			form.AddField("pushToken", pushToken);
		if (string.IsNullOrEmpty(pushService) == false)
			form.AddField("pushService", pushService);
		if (string.IsNullOrEmpty(platform) == false)
			form.AddField("platform", platform);
		if (string.IsNullOrEmpty(pushVariant) == false)
			form.AddField("pushVariant", pushVariant);

		// Creating the WWW starts the request. The loop below only waits for it.
		WWW www = CreateGzipWWW(GetSecureWebAddress("users/createuser"), form);
		// The deadline uses Time.time, so it follows game time. Example: a start at 12.5 s with
		// the 40 s timeout gives up on the first frame after 52.5 s.
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			// The timed-out request is not waited on any further, and its reply, if it ever
			// arrives, is never read.
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null, AccountType.Unknown, null, null);
				}
				
				yield break;
			}
			
			// Yielding 0 resumes the coroutine on the next frame.
			yield return 0;
		}
		
		// Transport failures are turned into a SocialCoreStatus by ParseWWWErrorCode, and no
		// account state changes.
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null, AccountType.Unknown, null, null);
			
			yield break;
		}

		// The body is unzipped before parsing, because CreateGzipWWW asked the server for gzip.
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received CreateUser response");
		CreateUserResponse response = SocialCoreResponses.ParseCreateUserResponse(responseText);

		// State is stored when any auth token came back. It is also stored for a Facebook sign-up
		// that returns a Facebook account with status Success or AccountAlreadyExists, even with
		// no token, in which case m_authToken is set to whatever token came back.
		if (string.IsNullOrEmpty(response.authToken) == false ||
			(facebookToken != null && response.accountType == AccountType.Facebook &&
			(response.status == SocialCoreStatus.AccountAlreadyExists || response.status == SocialCoreStatus.Success)))
		{
			// Check for errors before storing stuff away in player prefs
			m_authToken = response.authToken;
			m_loggedInUserId = response.userId;
			m_loggedInAccountType = response.accountType;
			m_loggedInEmailAddress = response.emailAddress;
			m_loggedInUsername = response.username;
			m_loggedInPurchases = response.ownedItems;
			m_gameTokens = response.numTokens;
			m_facebookLinkId = response.facebookLinkId;
			m_facebookPostingEnabled = response.facebookPosting;
			// The login time is now the local clock in milliseconds, not a server value.
			m_loginTime = FCUtility.CurrentUnixTimeMillis();
			m_authTokenValid = true;

			// parse the login response and save it for future sessions
			PlayerPrefs.SetString(PLAYER_PREFS_AUTH_TOKEN_KEY, m_authToken);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_USERID_KEY, m_loggedInUserId);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_ACCOUNT_TYPE_KEY, "" + m_loggedInAccountType);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY, m_loggedInEmailAddress);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_USERNAME_KEY, m_loggedInUsername);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY, SerializePurchases(m_loggedInPurchases));
			PlayerPrefs.SetString(PLAYER_PREFS_GAME_TOKENS_KEY, "" + m_gameTokens);
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY, m_facebookLinkId);
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_POSTING_KEY, "" + m_facebookPostingEnabled);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGIN_TIME_KEY, "" + m_loginTime);
			// PlayerPrefs.Save flushes all the keys above in one go, so a later crash does not
			// lose the login.
			PlayerPrefs.Save();

			// perform callbacks afterwards since they can perform actions that rely on the changes above
			if (m_gameTokensUpdatedDelegate != null)
				m_gameTokensUpdatedDelegate(m_gameTokens);

			// load saved data for the user being logged in
			LoadSavedGameData();
			// Runs after LoadSavedGameData because the message counts are built from the game
			// dictionary it fills.
			LoadSavedMessageCounts();
		}
		
		// Runs on both branches, so a caller also sees failed statuses such as
		// AccountAlreadyExists along with the parsed fields.
		if (callback != null)
			callback(response.status, response.userId, response.accountType, response.emailAddress, response.username);
	}

	// login
	public void Login(string userId, string password, bool registerForPushNotifications, OnLoginDelegate callback)
	{
		// cache the push token so that it does not change between any async calls
		string pushToken, pushService, platform, pushVariant;
		// Push details are captured the same way as in CreateUser, so the token sent is the one
		// present when Login was called.
		if (registerForPushNotifications)
		{
			pushToken = PushManager.Token;
			if (pushToken != null)
			{
				pushService = "" + PushManager.Service;
				platform = "" + PushManager.Platform;
				pushVariant = "" + PushManager.Variant;
			}
			else
			{
				pushService = null;
				platform = null;
				pushVariant = null;
			}
		}
		else
		{
			pushToken = null;
			pushService = null;
			platform = null;
			pushVariant = null;
		}

		// Starts the login coroutine with the credentials as given. No local login check applies,
		// because this call creates the session.
		StartCoroutine(LoginCoroutine(userId, password, m_appId, pushToken, pushService, platform, pushVariant, DEFAULT_REQUEST_TIMEOUT, callback));
	}

	/// <summary>
	/// Posts the user id and password to users/getauthtoken. Unlike CreateUserCoroutine, account
	/// state is stored only when the status is Success.
	/// </summary>
	private IEnumerator LoginCoroutine(string userId, string password, string appId, string pushToken, string pushService, string platform, string pushVariant, float timeout, OnLoginDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(password) == false)
			form.AddField("password", password);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		if (string.IsNullOrEmpty(pushToken) == false)
			form.AddField("pushToken", pushToken);
		if (string.IsNullOrEmpty(pushService) == false)
			form.AddField("pushService", pushService);
		if (string.IsNullOrEmpty(platform) == false)
			form.AddField("platform", platform);
		if (string.IsNullOrEmpty(pushVariant) == false)
			form.AddField("pushVariant", pushVariant);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/getauthtoken"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
					callback(SocialCoreStatus.RequestTimedOut);
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received GetAuthToken response");
        GetAuthTokenResponse response = SocialCoreResponses.ParseGetAuthTokenResponse(responseText);
		
		// On any other status the previous login, if any, is left as it was.
		if (response.status == SocialCoreStatus.Success)
		{
			// Check for errors before storing stuff away in player prefs
			m_authToken = response.authToken;
			m_loggedInUserId = response.userId;
			m_loggedInAccountType = response.accountType;
			m_loggedInEmailAddress = response.emailAddress;
			m_loggedInUsername = response.username;
			m_loggedInPurchases = response.ownedItems;
			m_gameTokens = response.numTokens;
            m_facebookLinkId = response.facebookLinkId;
			m_facebookPostingEnabled = response.facebookPosting;
			m_loginTime = FCUtility.CurrentUnixTimeMillis();
			m_authTokenValid = true;
		
			// parse the login response and save it for future sessions
			PlayerPrefs.SetString(PLAYER_PREFS_AUTH_TOKEN_KEY, m_authToken);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_USERID_KEY, m_loggedInUserId);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_ACCOUNT_TYPE_KEY, "" + m_loggedInAccountType);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY, m_loggedInEmailAddress);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_USERNAME_KEY, m_loggedInUsername);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY, SerializePurchases(m_loggedInPurchases));
			PlayerPrefs.SetString(PLAYER_PREFS_GAME_TOKENS_KEY, "" + m_gameTokens);
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY, m_facebookLinkId);
            PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_POSTING_KEY, "" + m_facebookPostingEnabled);
			PlayerPrefs.SetString(PLAYER_PREFS_LOGIN_TIME_KEY, "" + m_loginTime);
			PlayerPrefs.Save();

			// perform callbacks afterwards since they can perform actions that rely on the changes above
			if (m_gameTokensUpdatedDelegate != null)
				m_gameTokensUpdatedDelegate(m_gameTokens);

			// load saved data for the user being logged in
			LoadSavedGameData();
			LoadSavedMessageCounts();
		}
		
		// The callback gets only the status. The new account details are read back through the
		// getters.
		if (callback != null)
			callback(response.status);
	}

	public bool IsLoggedIn()
	{
		// Only the user id is checked. A logged-in user may still hold an auth token that the
		// server has rejected, as shown by IsAuthTokenValid.
		return (m_loggedInUserId != null);
	}

	public string GetAuthToken()
	{
		return m_authToken;
	}
	
	public string GetLoggedInUserId()
	{
		return m_loggedInUserId;
	}
	
	public List<int> GetLoggedInPurchases()
	{
		return m_loggedInPurchases;
	}

	public int GetLoggedInAccountType()
	{
		return m_loggedInAccountType;
	}

	public string GetLoggedInEmailAddress()
	{
		return m_loggedInEmailAddress;
	}
	
	public string GetLoggedInUsername()
	{
		return m_loggedInUsername;
	}
	
	public int GetGameTokens()
	{
		return m_gameTokens;
	}

	public string GetFacebookLinkId()
	{
		return m_facebookLinkId;
	}

	public bool GetFacebookLinkEnabled()
	{
		// Empty and null both count as unlinked, because the link id is not normalised to null on
		// load.
		return m_facebookLinkId != null && m_facebookLinkId.Equals(string.Empty) == false;
	}
	
	public bool GetFacebookPostingEnabled()
	{
		return m_facebookPostingEnabled;
	}
	
	public long GetLoginTime()
	{
		return m_loginTime;
	}

	public long GetTimeOffset()
	{
		return m_timeOffset;
	}

	public bool IsAuthTokenValid()
	{
		// False after Logout or after any reply with status InvalidAuthToken. True again only
		// after a successful Login or CreateUser.
		return m_authTokenValid;
	}

	public bool IsUpdatingGameData()
	{
		return m_updatingGameData;
	}
	
	// true is actively using facebook for logging in, false if using email address, username, or none at all
	public bool IsUsingFacebook()
	{
		if (IsLoggedIn() == false)
			return false;

		// Counts as using Facebook if the account itself is a Facebook account, or if an email or
		// username account has a Facebook link.
		return m_loggedInAccountType == AccountType.Facebook || GetFacebookLinkEnabled();
	}

	private string GetFacebookToken(bool skipUsingCheck)
	{
		// Passing true skips the using-Facebook test. SetFacebookLink does this so that a link can
		// be created before one exists.
		if (skipUsingCheck == false && IsUsingFacebook() == false)
			return null;

		FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
		// Returns null when the Facebook session is not valid, so requests then go out without a
		// facebookToken field.
		if (facebookManager.IsSessionValid() == false)
			return null;

		return facebookManager.GetAccessToken();
	}

	public void Logout()
	{
		// The Facebook session is ended before the fields are cleared, because IsUsingFacebook
		// reads the login fields that the next lines reset.
		if (IsUsingFacebook())
			FCFacebookManager.GetInstance().Logout();

		// m_loginTime and m_timeOffset keep their in-memory values. Below, the login-time key is
		// deleted but the time-offset key is not.
		m_authToken = null;
		m_loggedInUserId = null;
		m_loggedInAccountType = AccountType.Unknown;
		m_loggedInEmailAddress = null;
		m_loggedInUsername = null;
		m_loggedInPurchases = null;
		m_gameTokens = 0;
        m_facebookLinkId = null;
		m_facebookPostingEnabled = false;
		
		// Marks the token invalid along with clearing it, so IsAuthTokenValid reads false until
		// the next login.
		m_authTokenValid = false;

		// Each key is deleted only if present. The Save below then writes the removals in one
		// flush.
		if (PlayerPrefs.HasKey(PLAYER_PREFS_AUTH_TOKEN_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_AUTH_TOKEN_KEY);

		if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGGED_IN_USERID_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGGED_IN_USERID_KEY);

		if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGGED_IN_ACCOUNT_TYPE_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGGED_IN_ACCOUNT_TYPE_KEY);
		
		if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY);
		
		if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGGED_IN_USERNAME_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGGED_IN_USERNAME_KEY);

		if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY);

		if (PlayerPrefs.HasKey(PLAYER_PREFS_GAME_TOKENS_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_GAME_TOKENS_KEY);

		if (PlayerPrefs.HasKey(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY);

		if (PlayerPrefs.HasKey(PLAYER_PREFS_FACEBOOK_POSTING_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_FACEBOOK_POSTING_KEY);
		
		if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGIN_TIME_KEY))
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGIN_TIME_KEY);

		// Listeners hear about the token count, now 0, before the game dictionary is cleared.
		if (m_gameTokensUpdatedDelegate != null)
			m_gameTokensUpdatedDelegate(m_gameTokens);
		PlayerPrefs.Save();

		// Only the in-memory games are dropped. The saved-games file stays on disk, and the next
		// login by the same user restores it through LoadSavedGameData.
		m_gameDataDict.Clear();
	}

	public void ChangeEmail(string newEmailAddress, OnChangeEmailDelegate callback)
	{
		// Without a logged-in user the callback runs synchronously, before this method returns,
		// and no coroutine starts.
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null);
			return;
		}

		// Credentials are captured now. A logout or token change while the request runs does not
		// alter what this request sends.
		StartCoroutine(ChangeEmailCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, newEmailAddress, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts the new address to users/changeemail. It stores the address the server returns, not
	/// the one asked for.
	/// </summary>
	private IEnumerator ChangeEmailCoroutine(string userId, string authToken, string facebookToken, string appId, string newEmailAddress, float timeout, OnChangeEmailDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		if (string.IsNullOrEmpty(newEmailAddress) == false)
			form.AddField("email", newEmailAddress);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/changeemail"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received ChangeEmail response: " + responseText);
        ChangeEmailResponse response = SocialCoreResponses.ParseChangeEmailResponse(responseText);
		// Only a Success reply changes the stored email. Other statuses leave the old address in
		// place.
		if (response.status == SocialCoreStatus.Success)
		{
			m_loggedInEmailAddress = response.newEmailAddress;
			
			// parse the login response and save it for future sessions
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_EMAIL_ADDRESS_KEY, m_loggedInEmailAddress);
			PlayerPrefs.Save();
		}
		
		// A rejected token only sets the validity flag. The user stays logged in, and the caller
		// decides what to do.
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		// The callback gets the server's new address, which is null or default on failure.
		if (callback != null)
			callback(response.status, response.newEmailAddress);
	}

	public void ChangeUsername(string newUsername, OnChangeUsernameDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null);
			return;
		}
		
		// Same capture and login check as ChangeEmail, with the new username as the only added
		// field.
		StartCoroutine(ChangeUsernameCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, newUsername, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to users/changeusername. On Success it stores and persists the username the server
	/// returns.
	/// </summary>
	private IEnumerator ChangeUsernameCoroutine(string userId, string authToken, string facebookToken, string appId, string newUsername, float timeout, OnChangeUsernameDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		if (string.IsNullOrEmpty(newUsername) == false)
			form.AddField("username", newUsername);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/changeusername"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received ChangeUsername response: " + responseText);
        ChangeUsernameResponse response = SocialCoreResponses.ParseChangeUsernameResponse(responseText);
		
		if (response.status == SocialCoreStatus.Success)
		{
			m_loggedInUsername = response.newUsername;
			
			// parse the login response and save it for future sessions
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_USERNAME_KEY, m_loggedInUsername);
			PlayerPrefs.Save();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status, response.newUsername);
	}

	public void ChangePassword(string oldPassword, string newPassword, OnChangePasswordDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		// Neither a Facebook token nor the app id is sent with a password change. Only the user
		// id, the auth token and the two passwords go out.
		StartCoroutine(ChangePasswordCoroutine(GetLoggedInUserId(), GetAuthToken(), oldPassword, newPassword, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts the old and new passwords to users/changepassword. A successful change returns a new
	/// auth token that replaces the current one.
	/// </summary>
	private IEnumerator ChangePasswordCoroutine(string userId, string authToken, string oldPassword, string newPassword, float timeout, OnChangePasswordDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(oldPassword) == false)
			form.AddField("oldPassword", oldPassword);
		if (string.IsNullOrEmpty(newPassword) == false)
			form.AddField("newPassword", newPassword);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/changepassword"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received ChangePassword response");
        ChangePasswordResponse response = SocialCoreResponses.ParseChangePasswordResponse(responseText);
		
		if (response.status == SocialCoreStatus.Success)
		{
			// The server issues a new token with the password change, and it is saved at once so
			// later requests use it.
			m_authToken = response.newAuthToken;
			PlayerPrefs.SetString(PLAYER_PREFS_AUTH_TOKEN_KEY, m_authToken);
			PlayerPrefs.Save();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status);
	}

	public void RequestPasswordReset(string userId, OnRequestPasswordResetDelegate callback)
	{
		// Needs no login, since the user id is passed in. It changes no local state and only
		// reports the status.
		StartCoroutine(RequestPasswordResetCoroutine(userId, m_appId, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Sends only the user id and app id to users/requestpasswordreset.
	/// </summary>
	private IEnumerator RequestPasswordResetCoroutine(string userId, string appId, float timeout, OnRequestPasswordResetDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/requestpasswordreset"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received RequestPasswordReset response: " + responseText);
        RequestPasswordResetResponse response = SocialCoreResponses.ParseRequestPasswordResetResponse(responseText);
		
		if (callback != null)
			callback(response.status);
	}

	// recordsets
	public void CreateGame(List<GameInvitation> invites, int[] categoryPackIds, OnCreateGameDelegate callback)
	{
		// The game is created on the server. On Success its first update goes into the dictionary
		// and onto disk before the callback runs.
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null, null);
			return;
		}
		
		// invites must not be null, since the coroutine reads its Count. categoryPackIds may be
		// null, and then no categories field is sent.
		StartCoroutine(CreateGameCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, invites, categoryPackIds, DEFAULT_REQUEST_TIMEOUT, callback));
	}

	/// <summary>
	/// Builds one numbered field per invitee by invite type. The creator's own id goes in the plain
	/// userId field, kept apart from the numbered invitee fields.
	/// </summary>
	private IEnumerator CreateGameCoroutine(string userId, string authToken, string facebookToken, string appId, List<GameInvitation> invites, int[] categoryPackIds, float timeout, OnCreateGameDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
        form.AddField(m_prefabStr, m_textureMapId);
        if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        // Category pack ids go as one field joined by '|', for example "1|4|9".
        if (categoryPackIds != null)
			form.AddField("categories", SerializeCategoryPackIds(categoryPackIds));

		// adding the invites
		int userIdIndex = 1, usernameIndex = 1, emailIndex = 1, facebookIdIndex = 1;
		int i = 0;
		int limit = invites.Count;
		while (i < limit)
		{
			GameInvitation invite = invites[i];
			if (invite.m_inviteType == GameInvitation.InviteType.UserId)
				form.AddField("userId" + (userIdIndex++), invite.m_inviteKey);
			else if (invite.m_inviteType == GameInvitation.InviteType.Username)
				form.AddField("username" + (usernameIndex++), invite.m_inviteKey);
			else if (invite.m_inviteType == GameInvitation.InviteType.EmailAddress)
				form.AddField("email" + (emailIndex++), invite.m_inviteKey);
			else if (invite.m_inviteType == GameInvitation.InviteType.FacebookId)
				form.AddField("facebookId" + (facebookIdIndex++), invite.m_inviteKey);
			++i;
		}

		WWW www = CreateGzipWWW(GetSecureWebAddress("games/creategame"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null, null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received CreateGame response: " + responseText);
        CreateGameResponse response = SocialCoreResponses.ParseCreateGameResponse(responseText);
		
		// A new game is added to the dictionary through ApplyGameUpdate, and the saved-games file
		// is rewritten right away.
		if (response.status == SocialCoreStatus.Success)
		{
			// Passing false for allowRecentlyFinished is the rule for every single-game reply in
			// this class. Only the batch refresh passes true.
			ApplyGameUpdate(response.gameUpdate, false);
			WriteSavedGameData();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		// invalidInvites lists the invitees the server could not match. The game can still have
		// been created.
		if (callback != null)
			callback(response.status, response.gameUpdate, response.invalidInvites);
	}

	public void FindRandomMatch(OnFindRandomMatchDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null);
			return;
		}
		
		// Needs only the account fields, because the server picks the opponent.
		StartCoroutine(FindRandomMatchCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to games/findrandommatch. On Success the matched game's update goes into the
	/// dictionary and the file.
	/// </summary>
	private IEnumerator FindRandomMatchCoroutine(string userId, string authToken, string facebookToken, string appId, float timeout, OnFindRandomMatchDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);

		WWW www = CreateGzipWWW(GetSecureWebAddress("games/findrandommatch"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received FindRandomMatch response: " + responseText);
        FindRandomMatchResponse response = SocialCoreResponses.ParseFindRandomMatchResponse(responseText);
		
		if (response.status == SocialCoreStatus.Success)
		{
			ApplyGameUpdate(response.gameUpdate, false);
			WriteSavedGameData();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status, response.gameUpdate);
	}

	public void TakeTurn(string gameId, int turnId, int turnType, string turnData, int usedTokens, OnTakeTurnDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null);
			return;
		}
		
		// The game's current action id is read from the dictionary. A game not held locally sends
		// 0.
		int actionId = 0;
		if (m_gameDataDict.ContainsKey(gameId))
			actionId = m_gameDataDict[gameId].m_actionId;

		StartCoroutine(TakeTurnCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, gameId, turnId, turnType, turnData, actionId, usedTokens, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts a turn to games/taketurn. Game data and the token count are updated for three
	/// statuses, so a rejected turn still refreshes the local game.
	/// </summary>
	private IEnumerator TakeTurnCoroutine(string userId, string authToken, string facebookToken, string appId, string gameId, int turnId, int turnType, string turnData, int actionId, int usedTokens, float timeout, OnTakeTurnDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        if (string.IsNullOrEmpty(gameId) == false)
			form.AddField("gameId", gameId);
        if (string.IsNullOrEmpty(turnData) == false)
			form.AddField("turnData", turnData);
        // turnType, turnId and actionId are always sent, even when 0. usedTokens is sent only when
        // it is not 0.
        form.AddField("turnType", "" + turnType);
        form.AddField("turnId", "" + turnId);
		form.AddField("actionId", "" + actionId);
        if (usedTokens != 0)
			form.AddField("usedTokens", "" + usedTokens);
		
		WWW www = CreateGzipWWW(GetSecureWebAddress("games/taketurn"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received TakeTurn response: " + responseText);
        TakeTurnResponse response = SocialCoreResponses.ParseTakeTurnResponse(responseText);
		
		// When turn fails because it's not the users turn we still want to know what the status for such a turn was (the refresh turn being visible)
		if (response.status == SocialCoreStatus.Success || response.status == SocialCoreStatus.NotUsersTurn || response.status == SocialCoreStatus.InvalidTurnId)
		{
			ApplyGameUpdate(response.gameUpdate, false);
			WriteSavedGameData();

			// The token count is taken from the reply on all three handled statuses and pushed to
			// the token listeners.
			m_gameTokens = response.numTokens;
			PlayerPrefs.SetString(PLAYER_PREFS_GAME_TOKENS_KEY, "" + m_gameTokens);
			PlayerPrefs.Save();
			if (m_gameTokensUpdatedDelegate != null)
				m_gameTokensUpdatedDelegate(m_gameTokens);
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status, response.gameUpdate);
	}

	public void SendGameChat(string gameId, string message, OnSendGameChatDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null);
			return;
		}
		
		// As in TakeTurn, the action id comes from the local game, or 0 when the game is unknown.
		int actionId = 0;
		if (m_gameDataDict.ContainsKey(gameId))
			actionId = m_gameDataDict[gameId].m_actionId;

		StartCoroutine(SendGameChatCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, gameId, message, actionId, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts a chat message to games/sendgamechat. On Success the returned game update, with the
	/// new message, is applied and saved.
	/// </summary>
	private IEnumerator SendGameChatCoroutine(string userId, string authToken, string facebookToken, string appId, string gameId, string message, int actionId, float timeout, OnSendGameChatDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		// The blank line below does not end the if. It still decides whether appId is added.
		if (string.IsNullOrEmpty(appId) == false)

			form.AddField("appId", appId);
        if (string.IsNullOrEmpty(gameId) == false)
			form.AddField("gameId", gameId);
        if (string.IsNullOrEmpty(message) == false)
			form.AddField("message", message);
		// actionId is always sent, while an empty message is left off the form.
		form.AddField("actionId", "" + actionId);

		WWW www = CreateGzipWWW(GetSecureWebAddress("games/sendgamechat"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received SendGameChat response: " + responseText);
        SendGameChatResponse response = SocialCoreResponses.ParseSendGameChatResponse(responseText);
		
		if (response.status == SocialCoreStatus.Success)
		{
			ApplyGameUpdate(response.gameUpdate, false);
			WriteSavedGameData();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status, response.gameUpdate);
	}


	public void UpdateGameData()
	{
		// Before Initialize has run, the game dictionary and form settings do not exist yet, so
		// nothing is sent.
		if (m_initialized == false)
			return;

		// Only one refresh runs at a time. The flag is cleared on each exit of GetGameUpdates and
		// its coroutine, after the response handler has run. A refresh asked for from inside the
		// finished callback is therefore skipped.
		if (m_updatingGameData)
			return;

		if (m_gameDataDict == null)
			return;

		// Set before building the request, so a second call in the same frame returns at the check
		// above.
		m_updatingGameData = true;
		var updateRequests = new List<GameUpdateRequest>();
		foreach (KeyValuePair<string, SocialCoreGameData> kvPair in m_gameDataDict)
		{
			SocialCoreGameData gameData = kvPair.Value;
			// Each held game is reported with its current action id. Example: games A at action 5
			// and B at action 2 give two requests.
			GameUpdateRequest updateRequest = new GameUpdateRequest(gameData.m_gameId, gameData.m_actionId);
			updateRequests.Add(updateRequest);
		}

		// The started listeners run before the request goes out, including when GetGameUpdates
		// fails at once because nobody is logged in.
		if (m_gameDataUpdateStartedDelegate != null)
			m_gameDataUpdateStartedDelegate();

		// An empty dictionary still sends a request, which carries only account fields.
		GetGameUpdates(m_appId, updateRequests, OnGetGameUpdatesResponse);
	}

	/// <summary>
	/// Merges a batch refresh into local state. Updates are applied, games the server reports as
	/// invalid are dropped along with their pending actions, and the file is rewritten.
	/// </summary>
	private void OnGetGameUpdatesResponse(SocialCoreStatus status, List<GameUpdate> gameUpdates, List<string> invalidGameIds)
	{
		// A failure, or a success with nothing in either list, skips all local changes and reports
		// dataChanged false.
		if (status != SocialCoreStatus.Success || ((gameUpdates == null || gameUpdates.Count == 0) && (invalidGameIds == null || invalidGameIds.Count == 0)))
		{
			if (m_gameDataUpdateFinishedDelegate != null)
				m_gameDataUpdateFinishedDelegate(status, false);
			return;
		}

		if (gameUpdates != null)
		{
			for (int i = 0, limit = gameUpdates.Count; i < limit; ++i)
			{
				// Only here is allowRecentlyFinished true, so the game data can treat games that
				// ended since the last refresh differently.
				ApplyGameUpdate(gameUpdates[i], true);
			}
		}
		
		if (invalidGameIds != null)
		{
			for (int i = 0, limit = invalidGameIds.Count; i < limit; ++i)
			{
				// Removing an id that is not in the dictionary is skipped, but its pending action
				// is still deleted.
				string gameId = invalidGameIds[i];
				if (m_gameDataDict.ContainsKey(gameId))
					m_gameDataDict.Remove(gameId);
				// Runs for every invalid id, so stored actions for removed games do not linger.
				PersistentData.DeletePendingAction(gameId);
			}
		}
		
		// Written once after all changes, not once per game.
		WriteSavedGameData();
		
		// After the early return, at least one list is non-empty, so on this path this is always
		// true. Example: 2 updates and 0 invalid ids give true.
		bool dataChanged = (gameUpdates != null && gameUpdates.Count > 0) || (invalidGameIds != null && invalidGameIds.Count > 0);
		if (m_gameDataUpdateFinishedDelegate != null)
			m_gameDataUpdateFinishedDelegate(status, dataChanged);
	}
	
	/// <summary>
	/// Finds or creates the local record for the update's game id and lets the record apply the
	/// update itself. Records are never removed here.
	/// </summary>
	private void ApplyGameUpdate(GameUpdate gameUpdate, bool allowRecentlyFinished)
	{
		SocialCoreGameData gameData;
		string gameId = gameUpdate.gameId;
		bool isUpdate = false;

		if (m_gameDataDict.ContainsKey(gameId))
		{
			gameData = m_gameDataDict[gameId];
			isUpdate = true;
		}
		else
		{
			// A first sighting makes a new record through the factory and stores it before the
			// update is applied. The record then applies it with isUpdate false.
			gameData = m_gameDataFactory.Create(gameId);
			m_gameDataDict[gameId] = gameData;
		}
		
		// isUpdate tells the record whether it already held data or was just created.
		gameData.ApplyGameUpdate(gameUpdate, isUpdate, allowRecentlyFinished);
	}
	
	private void GetGameUpdates(string appId, List<GameUpdateRequest> updateRequests, OnGetGameUpdatesDelegate callback)
	{
		// Without a login the callback runs synchronously while m_updatingGameData is still true.
		// The flag is cleared only after it returns.
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null, null);
			m_updatingGameData = false;
			return;
		}
		
		// The coroutine clears m_updatingGameData on every one of its exit paths.
		StartCoroutine(GetGameUpdatesCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), appId, updateRequests, DEFAULT_REQUEST_TIMEOUT, callback));
	}

	/// <summary>
	/// Posts all known games' ids and action ids to games/getgameupdates. On Success it refreshes
	/// tokens, the time offset and Facebook settings before passing the lists on.
	/// </summary>
	private IEnumerator GetGameUpdatesCoroutine(string userId, string authToken, string facebookToken, string appId, List<GameUpdateRequest> updateRequests, float timeout, OnGetGameUpdatesDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
        form.AddField(m_prefabStr, m_textureMapId);
        if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);

		// The local clock in milliseconds goes out as clientTime. The timeOffset the server
		// returns is stored as is.
		string clientTime = "" + FCUtility.CurrentUnixTimeMillis();
        form.AddField("clientTime", clientTime);
		// includeInactive is always "true", so the server is asked to include inactive games in
		// the reply.
		form.AddField("includeInactive", "true");
		
		if (updateRequests != null)
		{
			// Pairs are numbered from 1 while the list is read from 0. Games A at 5 and B at 2
			// give gameId1=A, actionId1=5, gameId2=B, actionId2=2.
			int i = 1;
			int limit = updateRequests.Count + 1;
			while (i < limit)
			{
				GameUpdateRequest updateRequest = updateRequests[i - 1];
				form.AddField("gameId" + i, updateRequest.m_gameId);
					// This uses the int overload of AddField, so the action id is sent as its
					// decimal text.
					form.AddField("actionId" + i, updateRequest.m_actionId);
				++i;
			}
		}

		WWW www = CreateGzipWWW(GetSecureWebAddress("games/getgameupdates"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, null, null);
				}

				// Clearing the flag here lets the next UpdateGameData go ahead after a timeout.
				m_updatingGameData = false;
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), null, null);

			m_updatingGameData = false;
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received GetGameUpdates response: " + responseText);
		
        FCUtility.Log("Parsing GetGameUpdatesResponse...");
        GetGameUpdatesResponse response = SocialCoreResponses.ParseGetGameUpdatesResponse(responseText);
        FCUtility.Log("Finished parsing GetGameUpdatesResponse");
		
		// Account-wide values are stored before the per-game lists reach the callback, so the
		// finished listeners see the new token count.
		if (response.status == SocialCoreStatus.Success)
		{
			m_gameTokens = response.numTokens;
			// Stored as the server sent it. GetTimeOffset returns it to callers.
			m_timeOffset = response.timeOffset;
            m_facebookLinkId = response.facebookLinkId;
			m_facebookPostingEnabled = response.facebookPosting;
			PlayerPrefs.SetString(PLAYER_PREFS_GAME_TOKENS_KEY, "" + m_gameTokens);
			PlayerPrefs.SetString(PLAYER_PREFS_TIME_OFFSET_KEY, "" + m_timeOffset);
            PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY, m_facebookLinkId);
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_POSTING_KEY, "" + m_facebookPostingEnabled);
			PlayerPrefs.Save();
			if (m_gameTokensUpdatedDelegate != null)
				m_gameTokensUpdatedDelegate(m_gameTokens);
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;
		
		// The game lists go to OnGetGameUpdatesResponse when the call came from UpdateGameData.
		if (callback != null)
			callback(response.status, response.gameUpdates, response.invalidGameIds);

		// Cleared only after the callback, so IsUpdatingGameData still reads true while the
		// updates are applied.
		m_updatingGameData = false;
    }
	
	public void DeclineInvitation(string gameId, OnDeclineInvitationDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		// The action id of the invitation's game, or 0 if that game is not held locally.
		int actionId = 0;
		if (m_gameDataDict.ContainsKey(gameId))
			actionId = m_gameDataDict[gameId].m_actionId;

		StartCoroutine(DeclineInvitationCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, gameId, actionId, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to games/declineinvitation. On Success the game update from the server is applied and
	/// saved, so the game stays in the dictionary with its new state.
	/// </summary>
	private IEnumerator DeclineInvitationCoroutine(string userId, string authToken, string facebookToken, string appId, string gameId, int actionId, float timeout, OnDeclineInvitationDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        if (string.IsNullOrEmpty(gameId) == false)
			form.AddField("gameId", gameId);
        form.AddField("actionId", "" + actionId);

        WWW www = CreateGzipWWW(GetSecureWebAddress("games/declineinvitation"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received DeclineInvitation response: " + responseText);
		DeclineInvitationResponse response = SocialCoreResponses.ParseDeclineInvitationResponse(responseText);
		
		if (response.status == SocialCoreStatus.Success)
		{
			ApplyGameUpdate(response.gameUpdate, false);
			WriteSavedGameData();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status);
	}

	public void Resign(string gameId, OnResignDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		// The local action id is sent as in the other game actions.
		int actionId = 0;
		if (m_gameDataDict.ContainsKey(gameId))
			actionId = m_gameDataDict[gameId].m_actionId;

		StartCoroutine(ResignCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, gameId, actionId, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to games/resign. On Success the resulting game state is applied and saved, and only
	/// the status reaches the callback.
	/// </summary>
	private IEnumerator ResignCoroutine(string userId, string authToken, string facebookToken, string appId, string gameId, int actionId, float timeout, OnResignDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        if (string.IsNullOrEmpty(gameId) == false)
			form.AddField("gameId", gameId);
        form.AddField("actionId", "" + actionId);

		WWW www = CreateGzipWWW(GetSecureWebAddress("games/resign"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received Resign response: " + responseText);
		ResignResponse response = SocialCoreResponses.ParseResignResponse(responseText);
		
		if (response.status == SocialCoreStatus.Success)
		{
			ApplyGameUpdate(response.gameUpdate, false);
			WriteSavedGameData();
		}
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status);
	}

	// items
	public void GetPurchases(OnGetPurchasesDelegate callback)
	{
		// On failure the callback gets the status, then null for the user id and null for the item
		// list.
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, null, null);
			return;
		}
		
		StartCoroutine(GetPurchasesCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, DEFAULT_REQUEST_TIMEOUT, callback));
	}

	/// <summary>
	/// Fetches the item ids owned by userId from users/getpurchases. The callback gets that user id
	/// on every path.
	/// </summary>
	private IEnumerator GetPurchasesCoroutine(string userId, string authToken, string facebookToken, string appId, float timeout, OnGetPurchasesDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/getpurchases"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					// Timeouts and transport errors still return the user id that was asked about,
					// so the caller can match the reply.
					callback(SocialCoreStatus.RequestTimedOut, userId, null);
				}

				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), userId, null);

			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received GetPurchases response: " + responseText);
        GetPurchasesResponse response = SocialCoreResponses.ParseGetPurchasesResponse(responseText);

		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		// store the results if applicable to the logged in user too (in other words the user being polled isn't logged in)
		if (response.status == SocialCoreStatus.Success && m_loggedInUserId != null && m_loggedInUserId.Equals(userId))
		{
			// Stored only if the same user is still logged in when the reply arrives, so a logout
			// or account switch during the request does not overwrite another account's list.
			m_loggedInPurchases = response.itemIds;
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY, SerializePurchases(m_loggedInPurchases));
			PlayerPrefs.Save();
		}
		
		if (callback != null)
			callback(response.status, userId, response.itemIds);
	}

	public void PurchaseItem(int itemId, OnPurchaseItemDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn, 0, 0);
			return;
		}
		
		// The item id is sent as a number. The server's reply decides the new token balance.
		StartCoroutine(PurchaseItemCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, itemId, DEFAULT_REQUEST_TIMEOUT, callback));
	}

	/// <summary>
	/// Posts a purchase to users/purchaseitem. On Success the item joins the owned list once and
	/// the token balance is replaced by the server's figure.
	/// </summary>
	private IEnumerator PurchaseItemCoroutine(string userId, string authToken, string facebookToken, string appId, int itemId, float timeout, OnPurchaseItemDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        form.AddField("itemId", "" + itemId);

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/purchaseitem"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut, 0, 0);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), 0, 0);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received PurchaseItem response: " + responseText);
        PurchaseItemResponse response = SocialCoreResponses.ParsePurchaseItemResponse(responseText);

		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;
		
		if (response.status == SocialCoreStatus.Success)
		{
			// A null list means no stored purchases, so a fresh list holding only this item is
			// created.
			if (m_loggedInPurchases == null)
			{
				m_loggedInPurchases = new List<int>();
				m_loggedInPurchases.Add(response.itemId);
			}
			else
			{
				// Already-owned ids are not added again, so buying item 7 twice leaves one 7 in
				// the list.
				if (m_loggedInPurchases.Contains(response.itemId) == false)
					m_loggedInPurchases.Add(response.itemId);
			}
			
			// The server's token count replaces the local one, and then the listeners are told.
			m_gameTokens = response.numTokens;
			PlayerPrefs.SetString(PLAYER_PREFS_LOGGED_IN_PURCHASES_KEY, SerializePurchases(m_loggedInPurchases));
			PlayerPrefs.SetString(PLAYER_PREFS_GAME_TOKENS_KEY, "" + m_gameTokens);
			PlayerPrefs.Save();
			if (m_gameTokensUpdatedDelegate != null)
				m_gameTokensUpdatedDelegate(m_gameTokens);
		}
		
		if (callback != null)
			callback(response.status, response.itemId, response.numTokens);
	}

	// push tokens
	public void RegisterPushToken(bool asynchronous, OnRegisterPushTokenDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}

		// A null token means the device has no push token, so nothing is sent and the status is
		// PushNotSupported.
		string pushToken = PushManager.Token;
		if (pushToken == null)
		{
			if (callback != null)
				callback(SocialCoreStatus.PushNotSupported);
			return;
		}
		
		// Service, platform and variant are read now and passed as ints, so they match the token
		// captured above.
		StartCoroutine(RegisterPushTokenCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, pushToken, asynchronous,
			PushManager.Service,
			PushManager.Platform,
			PushManager.Variant,
			DEFAULT_REQUEST_TIMEOUT, 
			callback));
	}
	
	/// <summary>
	/// Registers the device token at users/registerpushtoken. An asynchronous call marks itself in
	/// progress. A synchronous call first waits for that call to finish or for its timeout plus 2
	/// seconds to pass.
	/// </summary>
	private IEnumerator RegisterPushTokenCoroutine(string userId, string authToken, string facebookToken, string appId, string pushToken, bool asynchronous, int pushService, int platform, int pushVariant, float timeout, OnRegisterPushTokenDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        if (string.IsNullOrEmpty(pushToken) == false)
			form.AddField("pushToken", pushToken);
		form.AddField("pushService", "" + pushService);
		form.AddField("platform", "" + platform);
		form.AddField("pushVariant", "" + pushVariant);

		// The wait comes after the form is built and before the request is created.
		if (asynchronous)
		{
			m_asyncPushTokenMethodInProgress = true;
			m_asyncPushTokenMethodTimeout = timeout;
		}
		else
		{
			// Example: an asynchronous call started with the 40 s timeout makes a later
			// synchronous call wait at most 42 s. If no asynchronous call is running, the loop
			// ends at once.
			float asyncEndTime = Time.time + m_asyncPushTokenMethodTimeout + 2f;
			while (m_asyncPushTokenMethodInProgress && Time.time < asyncEndTime)
			{
				yield return 0;
			}

			// The synchronous call clears the flag itself, so one that outlived the wait cannot
			// block later calls.
			m_asyncPushTokenMethodInProgress = false;
		}

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/registerpushtoken"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}

				// An asynchronous call clears the flag on each of its exit paths, so a waiting
				// synchronous call can go ahead.
				if (asynchronous)
					m_asyncPushTokenMethodInProgress = false;
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			if (asynchronous)
				m_asyncPushTokenMethodInProgress = false;
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received RegisterPushToken response: " + responseText);
        RegisterPushTokenResponse response = SocialCoreResponses.ParseRegisterPushTokenResponse(responseText);

		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;
		
		if (callback != null)
			callback(response.status);

		// Cleared after the callback, so a synchronous call started from inside the callback still
		// waits for this one.
		if (asynchronous)
			m_asyncPushTokenMethodInProgress = false;
	}

	public void UnregisterPushToken(bool asynchronous, OnUnregisterPushTokenDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		string pushToken = PushManager.Token;
		if (pushToken == null)
		{
			if (callback != null)
				callback(SocialCoreStatus.PushNotSupported);
			return;
		}

		// No auth token, Facebook token or push service is passed, so unregistering depends only
		// on the user id, app id and device token.
		StartCoroutine(UnregisterPushTokenCoroutine(GetLoggedInUserId(), m_appId, pushToken, asynchronous,
			PushManager.Platform,
			PushManager.Variant,
			DEFAULT_REQUEST_TIMEOUT, 
			callback));
	}
	
	/// <summary>
	/// Removes the token at users/unregisterpushtoken. It shares the asynchronous-wait flag with
	/// RegisterPushTokenCoroutine, so a synchronous unregister waits for a pending asynchronous
	/// register and the reverse. It does not check for InvalidAuthToken.
	/// </summary>
	private IEnumerator UnregisterPushTokenCoroutine(string userId, string appId, string pushToken, bool asynchronous, int platform, int pushVariant, float timeout, OnUnregisterPushTokenDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		if (string.IsNullOrEmpty(pushToken) == false)
			form.AddField("pushToken", pushToken);
		form.AddField("platform", "" + platform);
		form.AddField("pushVariant", "" + pushVariant);

		if (asynchronous)
		{
			m_asyncPushTokenMethodInProgress = true;
			m_asyncPushTokenMethodTimeout = timeout;
		}
		else
		{
			float asyncEndTime = Time.time + m_asyncPushTokenMethodTimeout + 2f;
			while (m_asyncPushTokenMethodInProgress && Time.time < asyncEndTime)
			{
				yield return 0;
			}
			
			m_asyncPushTokenMethodInProgress = false;
		}

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/unregisterpushtoken"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}

				if (asynchronous)
					m_asyncPushTokenMethodInProgress = false;
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			if (asynchronous)
				m_asyncPushTokenMethodInProgress = false;
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received UnregisterPushToken response: " + responseText);
		UnregisterPushTokenResponse response = SocialCoreResponses.ParseUnregisterPushTokenResponse(responseText);
		
		if (callback != null)
			callback(response.status);

		if (asynchronous)
			m_asyncPushTokenMethodInProgress = false;
	}

	public void SetBadgeCount(int numBadges, OnSetBadgeCountDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		// The badge number is passed as given. GetLocalBadgeCount is one local way to work it out.
		StartCoroutine(SetBadgeCountCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, numBadges, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts the count to users/setbadgecount. Only an InvalidAuthToken status changes local state.
	/// </summary>
	private IEnumerator SetBadgeCountCoroutine(string userId, string authToken, string facebookToken, string appId, int numBadges, float timeout, OnSetBadgeCountDelegate callback)
	{
        // request form
        WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
        form.AddField("numBadges", "" + numBadges);
		
		WWW www = CreateGzipWWW(GetSecureWebAddress("users/setbadgecount"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received SetBadgeCount response: " + responseText);
        SetBadgeCountResponse response = SocialCoreResponses.ParseSetBadgeCountResponse(responseText);

		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;

		if (callback != null)
			callback(response.status);
	}
	
	public int GetLocalBadgeCount()
	{
		// Counts only games whose data reports itself active, without looking at unread messages.
		// Example: four games, two active, give 2. With no dictionary yet the count is 0.
		int badgeCount = 0;
		
		if (m_gameDataDict == null)
		{
			return badgeCount;
		}

		foreach (KeyValuePair<string, SocialCoreGameData> gameDataItem in m_gameDataDict)
		{
			SocialCoreGameData curGameData = gameDataItem.Value;
			if (curGameData.IsGameActive() == true)
			{
				badgeCount++;
			}
		}

		return badgeCount;
	}
	
	public void SetFacebookLink(bool linkEnabled, bool? postingEnabled, OnSetFacebookLinkDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		// Passing true to GetFacebookToken sends the current Facebook session token even when the
		// account is not linked yet, which creating a link needs.
		StartCoroutine(SetFacebookLinkCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(true), m_appId, linkEnabled, postingEnabled, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to users/setfacebooklink. On Success the link id and posting setting come from the
	/// reply and are persisted.
	/// </summary>
	private IEnumerator SetFacebookLinkCoroutine(string userId, string authToken, string facebookToken, string appId, bool linkEnabled, bool? postingEnabled, float timeout, OnSetFacebookLinkDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		// Booleans go out as "1" or "0".
		form.AddField("linkEnabled", "" + (linkEnabled ? 1 : 0));
		// A null postingEnabled leaves the field off, so only the link state is asked to change.
		if (postingEnabled != null)
			form.AddField("postingEnabled", "" + (postingEnabled.Value ? 1 : 0));

		WWW www = CreateGzipWWW(GetSecureWebAddress("users/setfacebooklink"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received SetFacebookLink response: " + responseText);
		SetFacebookLinkResponse response = SocialCoreResponses.ParseSetFacebookLinkResponse(responseText);
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;
		
		// The server's values are stored rather than the ones requested.
		if (response.status == SocialCoreStatus.Success)
		{
			m_facebookLinkId = response.facebookLinkId;
			m_facebookPostingEnabled = response.facebookPosting;
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY, m_facebookLinkId);
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_POSTING_KEY, "" + m_facebookPostingEnabled);
			PlayerPrefs.Save();
		}
		
		if (callback != null)
			callback(response.status);
	}
	
	public void SetFacebookPosting(bool postingEnabled, OnSetFacebookPostingDelegate callback)
	{
		if (IsLoggedIn() == false)
		{
			if (callback != null)
				callback(SocialCoreStatus.UserNotLoggedIn);
			return;
		}
		
		// Unlike SetFacebookLink, the Facebook token is sent only if the account already uses
		// Facebook.
		StartCoroutine(SetFacebookPostingCoroutine(GetLoggedInUserId(), GetAuthToken(), GetFacebookToken(false), m_appId, postingEnabled, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to users/setfacebookposting. On Success it replaces both the link id and the posting
	/// flag with the server's values.
	/// </summary>
	private IEnumerator SetFacebookPostingCoroutine(string userId, string authToken, string facebookToken, string appId, bool postingEnabled, float timeout, OnSetFacebookPostingDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(authToken) == false)
			form.AddField("authToken", authToken);
		if (string.IsNullOrEmpty(facebookToken) == false)
			form.AddField("facebookToken", facebookToken);
		if (string.IsNullOrEmpty(appId) == false)
			form.AddField("appId", appId);
		form.AddField("postingEnabled", "" + (postingEnabled ? 1 : 0));
		
		WWW www = CreateGzipWWW(GetSecureWebAddress("users/setfacebookposting"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received SetFacebookPosting response: " + responseText);
		SetFacebookPostingResponse response = SocialCoreResponses.ParseSetFacebookPostingResponse(responseText);
		
		if (response.status == SocialCoreStatus.InvalidAuthToken)
			m_authTokenValid = false;
		
		if (response.status == SocialCoreStatus.Success)
		{
			m_facebookLinkId = response.facebookLinkId;
			m_facebookPostingEnabled = response.facebookPosting;
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_LINK_ID_KEY, m_facebookLinkId);
			PlayerPrefs.SetString(PLAYER_PREFS_FACEBOOK_POSTING_KEY, "" + m_facebookPostingEnabled);
			PlayerPrefs.Save();
		}
		
		if (callback != null)
			callback(response.status);
	}


	// methods that don't require login
	public void SuggestCategory(string category, OnSuggestCategoryDelegate callback)
	{
		// Needs no login and sends no account fields.
		StartCoroutine(SuggestCategoryCoroutine(category, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts only the suggested category to categorical/suggestcategory and reports the parsed
	/// status.
	/// </summary>
	private IEnumerator SuggestCategoryCoroutine(string category, float timeout, OnSuggestCategoryDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(category) == false)
			form.AddField("category", category);

		WWW www = CreateGzipWWW(GetSecureWebAddress("categorical/suggestcategory"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received SuggestCategory response: " + responseText);
        SuggestCategoryResponse response = SocialCoreResponses.ParseSuggestCategoryResponse(responseText);
		
		if (callback != null)
			callback(response.status);
	}


	// methods to sync billing with the server
	public void AddPurchasedTokens(string userId, string data, string signature, OnAddPurchasedTokensDelegate callback)
	{
		int platform = -1;
		
		platform = 1;

		// Uses the userId passed in rather than the logged-in one, and no auth token is sent. The
		// purchase data and signature go to the server as they were given.
		StartCoroutine(AddPurchasedTokensCoroutine(userId, platform, data, signature, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Reports a store purchase to categorical/addpurchasedtokens. On Success the local token count
	/// becomes the server's figure and listeners are told.
	/// </summary>
	private IEnumerator AddPurchasedTokensCoroutine(string userId, int platform, string data, string signature, float timeout, OnAddPurchasedTokensDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(userId) == false)
			form.AddField("userId", userId);
		if (string.IsNullOrEmpty(data) == false)
			form.AddField("data", data);
		if (string.IsNullOrEmpty(signature) == false)
			form.AddField("signature", signature);
		form.AddField("platform", "" + platform);

		WWW www = CreateGzipWWW(GetSecureWebAddress("categorical/addpurchasedtokens"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					// On failure the callback gets -1 as the token count and a null signature.
					callback(SocialCoreStatus.RequestTimedOut, -1, null);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error), -1, null);
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received AddPurchasedTokens response: " + responseText);
        AddPurchasedTokensResponse response = SocialCoreResponses.ParseAddPurchasedTokensResponse(responseText);

		// The local balance is replaced on Success whether or not userId matches the logged-in
		// user.
		if (response.status == SocialCoreStatus.Success)
		{
			m_gameTokens = response.numTokens;
			PlayerPrefs.SetString(PLAYER_PREFS_GAME_TOKENS_KEY, "" + m_gameTokens);
			PlayerPrefs.Save();
			if (m_gameTokensUpdatedDelegate != null)
				m_gameTokensUpdatedDelegate(m_gameTokens);
		}
		
		if (callback != null)
			callback(response.status, response.numTokens, response.signature);
	}

	public void RemoveAds(string data, string signature, OnRemoveAdsDelegate callback)
	{
		int platform = -1;
		
		platform = 1;
		
		// Sends only the store data, signature and platform, with no user id or login check.
		StartCoroutine(RemoveAdsCoroutine(platform, data, signature, DEFAULT_REQUEST_TIMEOUT, callback));
	}
	
	/// <summary>
	/// Posts to categorical/removeads and only reports the status. No local field changes here.
	/// </summary>
	private IEnumerator RemoveAdsCoroutine(int platform, string data, string signature, float timeout, OnRemoveAdsDelegate callback)
	{
		// request form
		WWWForm form = new WWWForm();
		form.AddField(m_prefabStr, m_textureMapId);
		if (string.IsNullOrEmpty(data) == false)
			form.AddField("data", data);
		if (string.IsNullOrEmpty(signature) == false)
			form.AddField("signature", signature);
		form.AddField("platform", "" + platform);

		WWW www = CreateGzipWWW(GetSecureWebAddress("categorical/removeads"), form);
		float endTime = Time.time + timeout;
		while (www.isDone == false)
		{
			if (Time.time > endTime)
			{
				if (callback != null)
				{
					callback(SocialCoreStatus.RequestTimedOut);
				}
				
				yield break;
			}
			
			yield return 0;
		}
		
		if (www.error != null)
		{
			if (callback != null)
				callback(SocialCoreResponses.ParseWWWErrorCode(www.error));
			
			yield break;
		}
		
		string responseText = UnzipWWWResponse(www);
		FCUtility.Log("Received RemoveAds response: " + responseText);
        RemoveAdsResponse response = SocialCoreResponses.ParseRemoveAdsResponse(responseText);
		
		// The callback is the only result, and the caller acts on the status.
		if (callback != null)
			callback(response.status);
	}
}
