/*
 * Keeps the player's local state between sessions. Saved games, recently-finished flags and
 * message counts live in EasySave files, while pending actions and the push, ads, welcome-popup
 * and sound flags live in PlayerPrefs under string keys. Pending-action and push keys include a
 * user id, so each account reads its own values. Each boolean flag stores only its non-default
 * value and deletes the key when set back, so a missing key means the default. The two nested
 * classes load a file once, edit it in memory, mark themselves dirty, and save only through Write.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class PersistentData : MonoBehaviour
{
	/// <summary>
	/// AddGame adds this to the current time to stamp each entry's expiry, and the loader drops
	/// entries whose stamp has passed.
	/// </summary>
	private const long TIME_UNTIL_PURGE = 172800000; // 2 days in milliseconds
	private static string SAVED_GAMES_FILE_NAME = "savedGames.fcx";
	private static string RECENTLY_FINISHED_SEEN_GAMES_FILE_NAME = "recentlyFinished.fcx";
	private static string MESSAGE_COUNTS_FILE_NAME = "messageCounts.fcx";

	public static bool FileExists(string fileName)
	{
		return EasySave.fileExists( fileName );
	}

	/// <summary>
	/// Probes storage in three steps: clear any leftover check file, write a short string, then
	/// confirm the file appears. The check file is deleted again on success. Returns false if a
	/// leftover file cannot be removed or the write leaves no file. OnPurchasingSupported uses this
	/// result to choose UnableToSave.
	/// </summary>
	public static bool CanWriteFiles()
	{
		string fileName = "writeCheck.txt";
		if (EasySave.fileExists(fileName))
		{
			EasySave.deleteFile(fileName);
			if (EasySave.fileExists(fileName))
				return false;
		}
		EasySave.saveString("abcdef", fileName);
		if (EasySave.fileExists(fileName))
		{
			EasySave.deleteFile(fileName);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false without touching storage when the file is absent. A true result means
	/// deleteFile was called, not that the removal was confirmed.
	/// </summary>
	public static bool DeleteFile( string fileName )
	{
		if (!EasySave.fileExists(fileName))
			return false;
		
		EasySave.deleteFile( fileName );
		
		
		return true;
	}
	
	/// <summary>
	/// Returns null, not an empty array, when no saved-games file exists, so callers must
	/// null-check.
	/// </summary>
	public static string[] ReadSavedGames()
	{
		if (!EasySave.fileExists(SAVED_GAMES_FILE_NAME))
			return null;
		return EasySave.loadStringArray(SAVED_GAMES_FILE_NAME);
	}
	
	/// <summary>
	/// Replaces the whole file with the given array.
	/// </summary>
	public static void WriteSavedGames(string[] gameData)
	{
		EasySave.save(gameData, SAVED_GAMES_FILE_NAME);
	}

#region PendingActions
	// there should only be one pending action per game per player
	private static string GetPendingActionKey(string userId, string gameId) 
	{
		// User 42 and game abc give pending|42|abc, so a later write for the same pair replaces
		// the stored action.
		return "pending|" + userId + "|" + gameId;
	}

	/// <summary>
	/// Returns null when no user is logged in or nothing is stored for this game. Otherwise returns
	/// whatever CreateFromString builds from the stored text.
	/// </summary>
	public static WKPendingAction GetPendingAction(string gameId) 
	{
		SocialCoreManager scm = SocialCoreManager.GetInstance();
		string userId = scm.GetLoggedInUserId();
		if (string.IsNullOrEmpty(userId)) 
		{
			return null;
		}
		string key = GetPendingActionKey(userId, gameId);
		// A missing key yields the null default, so missing and empty values both take the null
		// branch.
		string allPendingActionStrings = PlayerPrefs.GetString(key, null);
		if (string.IsNullOrEmpty(allPendingActionStrings)) 
		{ 
			return null;
		} 
		else 
		{
			WKPendingAction pendingAction = WKPendingAction.CreateFromString(allPendingActionStrings);
			return pendingAction;
		}
	}
	
	/// <summary>
	/// Silently does nothing when no user is logged in, the action serializes to null, or it has no
	/// game id. The key uses the action's own m_gameId, so reads and deletes must pass that same
	/// id.
	/// </summary>
	public static void WritePendingAction(WKPendingAction pendingAction) 
	{
		SocialCoreManager scm = SocialCoreManager.GetInstance();
		string userId = scm.GetLoggedInUserId();
		if (string.IsNullOrEmpty(userId)) {
			return;
		}
		
		// serialize the pending action to a string
		string serializedString = pendingAction.ToSerializedString();
		if (serializedString == null) {
			return; 
		}
		string gameId = pendingAction.m_gameId;
		if (string.IsNullOrEmpty(gameId)) {
			return;
		}
		string key = GetPendingActionKey(userId, gameId);
		
		// save it out!
		PlayerPrefs.SetString(key, serializedString);
		// Writes the preferences to disk now instead of leaving them in memory.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Affects only the logged-in user's entry, and does nothing when no user is logged in.
	/// </summary>
	public static void DeletePendingAction(string gameId) 
	{
		SocialCoreManager scm = SocialCoreManager.GetInstance();
		string userId = scm.GetLoggedInUserId();
		if (string.IsNullOrEmpty(userId)) {
			return;
		}
		
		string key = GetPendingActionKey(userId, gameId);
		
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.DeleteKey(key);	
		}
	}

#endregion

#region Push Notifications
	// pushEnabled is stored localized for the user ID, defaults to on
	private static string GetPushEnabledKey(string userId) {
		return "push|" + userId;
	}

	public static bool IsPushEnabled(string userId) {
		string key = GetPushEnabledKey(userId);
		// A missing key reads as 1, so only an explicitly stored other value, which SetPushEnabled
		// writes as 0, turns push off.
		int pushStatus = PlayerPrefs.GetInt(key, 1);
		return (pushStatus == 1);
	}
	
	/// <summary>
	/// Enabling deletes the key instead of storing 1, because absence already reads as enabled.
	/// Disabling writes 0 and saves.
	/// </summary>
	public static void SetPushEnabled(string userId, bool isEnabled) {
		string key = GetPushEnabledKey(userId);
		bool keyExists = PlayerPrefs.HasKey(key);
		
		if (isEnabled) {
			if (keyExists) {
				PlayerPrefs.DeleteKey(key);
			}
		} else {
			PlayerPrefs.SetInt(key, 0);
			PlayerPrefs.Save();
		}
	}
#endregion

#region Ads 
	// adsRemoved defaults to off ironically
	private static string ADS_REMOVED_KEY = "AdsRemoved";
	public static bool AreAdsRemoved() 
	{
		// A missing key reads as 0, so ads count as shown until SetAdsRemoved(true) stores 1.
		int adsRemoved = PlayerPrefs.GetInt(ADS_REMOVED_KEY, 0);
		return (adsRemoved == 1);
	}

	/// <summary>
	/// False deletes the key rather than storing 0. Only true writes and saves.
	/// </summary>
	public static void SetAdsRemoved(bool removed) 
	{
		bool exists = PlayerPrefs.HasKey(ADS_REMOVED_KEY);
		if (!removed) 
		{
			if (exists) 
			{
				PlayerPrefs.DeleteKey(ADS_REMOVED_KEY);
			}
		}
		else 
		{
			PlayerPrefs.SetInt(ADS_REMOVED_KEY, 1);
			PlayerPrefs.Save();
		}
	}
	
#endregion

#region WelcomePopUp 
	// Show or not the popup when a player open a game for the first time
	private static string WELCOME_POP_UP_KEY = "WelcomePopUpShown";
    
	public static bool WelcomePopUpShown() 
	{
		int wasShown = PlayerPrefs.GetInt(WELCOME_POP_UP_KEY, 0);
		return (wasShown == 1);
	}
    
	/// <summary>
	/// Same scheme as the ads flag: true stores 1 and saves, false removes the key.
	/// </summary>
	public static void SetWelcomePopUpShown(bool wasShown) 
	{
		bool exists = PlayerPrefs.HasKey(WELCOME_POP_UP_KEY);
		if (!wasShown) 
		{
			if (exists) 
			{
				PlayerPrefs.DeleteKey(WELCOME_POP_UP_KEY);
			}
		}
		else 
		{
			PlayerPrefs.SetInt(WELCOME_POP_UP_KEY, 1);
			PlayerPrefs.Save();
		}
	}
	
#endregion

#region Sound
	/// <summary>
	/// Cache for the SoundEnabled pref. The first IsSoundEnabled call reads PlayerPrefs once, and
	/// later reads use these static fields.
	/// </summary>
	private static bool s_soundInitialized = false;
	private static bool s_soundEnabled;

	public static bool IsSoundEnabled() 
	{
		if (s_soundInitialized)
		{
			return s_soundEnabled;
		}
		
		// load from saved data if it's not in memory
		int soundStatus = PlayerPrefs.GetInt("SoundEnabled", 1);
		s_soundEnabled = (soundStatus == 1);
		s_soundInitialized = true;
		return s_soundEnabled;
	}
	
	/// <summary>
	/// Updates the cache first, so IsSoundEnabled reflects the change without reading PlayerPrefs.
	/// Enabling removes the key because absence reads as enabled.
	/// </summary>
	public static void SetSoundEnabled(bool isEnabled) 
	{
		s_soundEnabled = isEnabled;
		s_soundInitialized = true;
		bool keyExists = PlayerPrefs.HasKey("SoundEnabled");
		
		if (isEnabled) {
			if (keyExists) {
				PlayerPrefs.DeleteKey("SoundEnabled");
			}
		} else {
			PlayerPrefs.SetInt("SoundEnabled", 0);
			PlayerPrefs.Save();
		}
	}
#endregion

	/// <summary>
	/// Each call builds a fresh instance that rereads the file. Changes persist only if the caller
	/// later calls Write.
	/// </summary>
	public static RecentlyFinishedSeenFlags GetRecentlyFinishedSeenFlags()
	{
		return new RecentlyFinishedSeenFlags(RECENTLY_FINISHED_SEEN_GAMES_FILE_NAME);
	}
    
	/// <summary>
	/// The user id and game dictionary let the loader discard another user's file and games no
	/// longer listed.
	/// </summary>
	public static MessageCounts GetMessageCounts(string userId, Dictionary<string, SocialCoreGameData> gameDataDict)
	{
		return new MessageCounts(MESSAGE_COUNTS_FILE_NAME, userId, gameDataDict);
	}

#region RecentlyFinishedSeenFlags Class
	// stores the games we have seen in the Recently Finished dialog
	public class RecentlyFinishedSeenFlags
	{
		/// <summary>
		/// m_keys holds userId:gameId keys for quick lookups, and m_entries holds the matching
		/// key|expiry lines in file order. Both grow together.
		/// </summary>
		private HashSet<string> m_keys;
		private List<string> m_entries;
		private bool m_isDirty;
		private string m_filename;

		/// <summary>
		/// Loads lines of the form userId:gameId|expiryMillis. Lines with a bad format, a
		/// non-numeric time, or an expiry already past are skipped. For example, if now is 5000, a
		/// line u1:g7|4000 is dropped and u1:g7|6000 is kept.
		/// </summary>
		public RecentlyFinishedSeenFlags(string filename)
		{
			m_keys = new HashSet<string>();
			m_entries = new List<string>();
			m_isDirty = false;
			m_filename = filename;

			if (!PersistentData.FileExists(filename))
				return;

			string[] rawData = EasySave.loadStringArray(filename);
			if (rawData == null)
				return;

			long currentTime = FCUtility.CurrentUnixTimeMillis();
			char[] splitChars = { '|' };
			for (int i = 0, count = rawData.Length; i < count; ++i)
			{
				string entry = rawData[i];
				string[] splitEntry = entry.Split(splitChars);
				// An id containing '|' splits into more than two parts, so that line is dropped.
				if (splitEntry.Length != 2)
					continue;

				// if the game is too old don't bother adding it
				long time = 0;
				if (!Int64.TryParse(splitEntry[1], out time))
					continue;
				// An expiry equal to the current time is still kept.
				if (time < currentTime)
					continue;

				m_keys.Add(splitEntry[0]);
				m_entries.Add(entry);
			}

			// if we are missing a key that means we have cleared out a game that we saw.  make sure we update this file
			if (rawData.Length != m_entries.Count)
			{
				m_isDirty = true;
				Write();
			}
		}

		private static string GetKey(string userId, string gameId)
		{
			// User u1 and game g7 give u1:g7.
			return userId + ":" + gameId;
		}

		public bool IsDirty
		{
			get { return m_isDirty; }
		}

		/// <summary>
		/// Clears the dirty flag first, then deletes the file when no entries remain instead of
		/// saving an empty array.
		/// </summary>
		public void Write()
		{
			if (!m_isDirty)
				return;
			m_isDirty = false;

			if (m_entries.Count == 0)
			{
				PersistentData.DeleteFile(m_filename);
				return;
			}

			string[] rawData = m_entries.ToArray();
			EasySave.save(rawData, m_filename);
		}

		public bool HasGameBeenSeen(string userId, string gameId)
		{
			return m_keys.Contains(GetKey(userId, gameId));
		}

		/// <summary>
		/// Repeat adds are ignored. A new entry expires at now plus TIME_UNTIL_PURGE, so now 1000
		/// gives 172801000. The entry is marked dirty but not saved until Write.
		/// </summary>
		public void AddGame(string userId, string gameId)
		{
			string key = GetKey(userId, gameId);
			if (m_keys.Contains(key))
				return;

			long currentTime = FCUtility.CurrentUnixTimeMillis();
			long purgeTime = currentTime + TIME_UNTIL_PURGE;

			m_keys.Add(key);
			m_entries.Add(key + "|" + purgeTime);
			m_isDirty = true;
		}
	}
#endregion

#region MessageCounts Class
	// save off the message counts so that we know when a new message has arrived
	public class MessageCounts
	{
		/// <summary>
		/// Maps game id to its last saved count. m_keys keeps first-insertion order for Write, and
		/// m_entries is only a buffer that Write rebuilds.
		/// </summary>
		private Dictionary<string, int> m_messageCounts;
		private List<string> m_keys;
		private List<string> m_entries;
		private string m_userId;
		private bool m_isDirty;
		private string m_filename;

		/// <summary>
		/// The file's first line is the user id, followed by gameId|count lines. If the stored user
		/// differs, the file is deleted and the instance starts empty. Lines for unknown games,
		/// with a bad format, or with a non-integer count are dropped.
		/// </summary>
		public MessageCounts(string filename, string userId, Dictionary<string, SocialCoreGameData> gameDataDict)
		{
			m_messageCounts = new Dictionary<string, int>();
			m_keys = new List<string>();
			m_entries = new List<string>();
			m_userId = userId;
			m_isDirty = false;
			m_filename = filename;

			if (!PersistentData.FileExists(filename))
				return;

			string[] rawData = EasySave.loadStringArray(filename);
			if (rawData == null || rawData.Length == 0)
				return;
			if (!rawData[0].Equals(userId))
			{
				PersistentData.DeleteFile(filename);
				return;
			}

			char[] splitChars = { '|' };
			for (int i = 1, count = rawData.Length; i < count; ++i)
			{
				string entry = rawData[i];
				string[] splitEntry = entry.Split(splitChars);
				if (splitEntry.Length != 2)
					continue;

				// Only games still present in gameDataDict are kept, which prunes games that are
				// no longer listed.
				if (!gameDataDict.ContainsKey(splitEntry[0]))
					continue;

				int messageCount = 0;
				if (!int.TryParse(splitEntry[1], out messageCount))
					continue;
				m_messageCounts[splitEntry[0]] = messageCount;
				m_keys.Add(splitEntry[0]);
			}

			// if we are missing a key that means we have cleared out a game that we saw.  make sure we update this file
			if ((rawData.Length - 1) != m_messageCounts.Count)
			{
				m_isDirty = true;
				Write();
			}
		}

		public bool IsDirty
		{
			get { return m_isDirty; }
		}

		/// <summary>
		/// Rebuilds the whole file each time: the user id first, then one gameId|count line per id
		/// in m_keys order. An empty dictionary deletes the file instead.
		/// </summary>
		public void Write()
		{
			if (!m_isDirty)
				return;
			m_isDirty = false;

			if (m_messageCounts.Count == 0)
			{
				PersistentData.DeleteFile(m_filename);
				return;
			}

			m_entries.Clear();

			// we pad the first entry with the userId to remove if the userId doesn't match
			m_entries.Add(m_userId);
			for (int i = 0, count = m_keys.Count; i < count; ++i)
			{
				string key = m_keys[i];
				m_entries.Add(key + "|" + m_messageCounts[key]);
			}

			string[] rawData = m_entries.ToArray();
			EasySave.save(rawData, m_filename);
		}

		/// <summary>
		/// A game with no recorded count reads as 0.
		/// </summary>
		public int GetMessageCount(string gameId)
		{
			if (m_messageCounts.ContainsKey(gameId))
				return m_messageCounts[gameId];
			return 0;
		}

		/// <summary>
		/// The id joins m_keys only on its first set, so Write emits one line per game. The
		/// instance is marked dirty even when the count is unchanged, and nothing is saved until
		/// Write.
		/// </summary>
		public void SetMessageCount(string gameId, int count)
		{
			bool wasSet = m_messageCounts.ContainsKey(gameId);
			if (!wasSet)
				m_keys.Add(gameId);

			m_messageCounts[gameId] = count;
			m_isDirty = true;
		}
	}
#endregion
}
