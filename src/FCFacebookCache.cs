/*
 * Keeps display names, picture URLs and picture textures for each social-network id in memory, and
 * persists them as four parallel EasySave arrays in which index i of every file describes the same
 * id. m_cachedData holds the entries, and m_facebookIds keeps the insertion order that
 * WriteSavedData follows. LoadSavedData reads the files only when all four exist. PurgeStaleData
 * drops ids no longer seen among players in the logged-in user's game data, and WriteSavedData
 * writes only after SetDirty(true). m_activeIds and m_expiredIds are scratch lists that each purge
 * refills.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class FCFacebookCache
{
	private const string FACEBOOK_IDS_FILE = "fbcache-ids.fcx";
	private const string DISPLAY_NAMES_FILE = "fbcache-names.fcx";
	private const string PROFILE_URLS_FILE = "fbcache-urls.fcx";
	private const string PROFILE_TEXTURES_FILE = "fbcache-textures.fcx";

	/// <summary>
	/// Changed only by SetDirty and by WriteSavedData clearing it, so SetEntry, DeleteEntry and a
	/// purge leave it as it was.
	/// </summary>
	private bool m_isDirty;

	public List<string> m_facebookIds;

	public List<string> m_activeIds;

	public List<string> m_expiredIds;

	public Dictionary<string, FacebookCacheEntry> m_cachedData;

	public FCFacebookCache()
	{
		m_isDirty = false;
		
		m_facebookIds = new List<string>();
		
		m_activeIds = new List<string>();
		m_expiredIds = new List<string>();
		
		m_cachedData = new Dictionary<string, FacebookCacheEntry>();
	}

	public FacebookCacheEntry GetEntry(string facebookId)
	{
		if (!m_cachedData.ContainsKey(facebookId))
		{
			return null;
		}

		return m_cachedData[facebookId];
	}

	public void SetEntry(string facebookId, FacebookCacheEntry entry)
	{
		// Overwrites any existing entry, and the id joins the order list only once, so a repeated
		// set keeps the id's first position.
		m_cachedData[facebookId] = entry;

		if (!m_facebookIds.Contains(facebookId))
		{
			m_facebookIds.Add(facebookId);
		}
	}

	public void DeleteEntry(string facebookId)
	{
		// Destroy Textures to ensure we arent leaking memory
		if (m_cachedData.ContainsKey(facebookId))
		{
			FacebookCacheEntry entry = m_cachedData[facebookId];
			if (entry.m_profilePictureTexture != null)
			{
				UnityEngine.Object.Destroy(entry.m_profilePictureTexture);
			}

			m_cachedData.Remove(facebookId);
		}

		if (m_facebookIds.Contains(facebookId))
		{
			m_facebookIds.Remove(facebookId);
		}
	}
	
	public void SetDirty(bool isDirty)
	{
		m_isDirty = isDirty;
	}

	public void LoadSavedData()
	{
		// All four files are required, and if any one is missing nothing is loaded and the cache
		// stays as it was.
		if (!EasySave.fileExists(FACEBOOK_IDS_FILE))
		{
			return;
		}
		if (!EasySave.fileExists(DISPLAY_NAMES_FILE))
		{
			return;
		}
		if (!EasySave.fileExists(PROFILE_URLS_FILE))
		{
			return;
		}
		if (!EasySave.fileExists(PROFILE_TEXTURES_FILE))
		{
			return;
		}

		string[] facebookIds = EasySave.loadStringArray(FACEBOOK_IDS_FILE);
		string[] displayNames = EasySave.loadStringArray(DISPLAY_NAMES_FILE);
		string[] profileUrls = EasySave.loadStringArray(PROFILE_URLS_FILE);
		Texture2D[] profileTextures = EasySave.loadTexture2DArray(PROFILE_TEXTURES_FILE);
		
		for (int i = 0, iMax = facebookIds.Length; i < iMax; i++)
		{
			string id = facebookIds[i];
			
			// An entry already in memory is reused, and the saved values overwrite its fields.
			FacebookCacheEntry entry = m_cachedData.ContainsKey(id) ? m_cachedData[id] : new FacebookCacheEntry();
			entry.m_displayName = displayNames[i];
			entry.m_profilePictureURL = profileUrls[i];
			entry.m_profilePictureTexture = profileTextures[i];
			
			SetEntry(id, entry);
		}
	}

	public void PurgeStaleData()
	{
		SocialCoreManager socMan = SocialCoreManager.GetInstance();
		if (!socMan.IsLoggedIn())
		{
			return;
		}

		// Nothing is purged while logged out or without game data, so the cache is kept until it
		// can be checked.
		Dictionary<string, SocialCoreGameData> gameData = socMan.GetGameData();
		if (gameData == null)
		{
			return;
		}

		// Build a list of all active IDs
		m_activeIds.Clear();
		m_expiredIds.Clear();
		foreach(KeyValuePair<string, SocialCoreGameData> pair in gameData)
		{
			Dictionary<string, SocialCoreGamePlayer> players = pair.Value.m_players;
			foreach(KeyValuePair<string, SocialCoreGamePlayer> playerIdPair in players)
			{
				string facebookId = playerIdPair.Value.m_facebookId;
				// Players without an id are skipped, and the Contains check keeps each id once
				// even when it appears in several games.
				if (facebookId == null)
				{
					continue;
				}

				if (m_activeIds.Contains(facebookId))
				{
					continue;
				}
				
				m_activeIds.Add(facebookId);
			}
		}

		// Compare active IDs with cache contents and clean out the stale cache
		//  1) Find all expired ids
		foreach(KeyValuePair<string, FacebookCacheEntry> pair in m_cachedData)
		{
			if (!m_activeIds.Contains(pair.Key))
			{
				// Expired ids are gathered first because DeleteEntry removes from m_cachedData,
				// which cannot change while it is being enumerated. Example: if the cache holds A,
				// B and C and the games mention only A and C, then B is deleted and its texture
				// destroyed.
				m_expiredIds.Add(pair.Key);
			}
		}

		//  2) Delete all expired ids
		for(int i = 0, iMax = m_expiredIds.Count; i < iMax; i++)
		{
			DeleteEntry(m_expiredIds[i]);
		}
	}

	public void WriteSavedData()
	{
		if (!m_isDirty)
		{
			return;
		}
		// Cleared before writing, so another write needs another SetDirty(true).
		m_isDirty = false;
		
		int cacheSize = m_facebookIds.Count;
		// An empty order list deletes all four files instead of writing empty arrays.
		if (cacheSize == 0)
		{
			PersistentData.DeleteFile(FACEBOOK_IDS_FILE);
			PersistentData.DeleteFile(DISPLAY_NAMES_FILE);
			PersistentData.DeleteFile(PROFILE_URLS_FILE);
			PersistentData.DeleteFile(PROFILE_TEXTURES_FILE);
			return;
		}
		
		List<string> facebookIds = new List<string>();
		List<string> displayNames = new List<string>();
		List<string> profileUrls = new List<string>();
		List<Texture2D> profileTextures = new List<Texture2D>();
		
		Dictionary<string, FacebookCacheEntry> cachedData = m_cachedData;

		for (int i = 0; i < cacheSize; i++)
		{
			string facebookId = m_facebookIds[i];
			if (!cachedData.ContainsKey(facebookId))
			{
				continue;
			}
			
			FacebookCacheEntry entry = cachedData[facebookId];
			// Only entries with an id, a name, a URL and a texture are written, so every entry
			// loaded later has all four fields.
			if (string.IsNullOrEmpty(facebookId))
			{
				continue;
			}
			if (string.IsNullOrEmpty(entry.m_displayName))
			{
				continue;
			}
			if (string.IsNullOrEmpty(entry.m_profilePictureURL))
			{
				continue;
			}
			if (null == entry.m_profilePictureTexture)
			{
				continue;
			}
			
			facebookIds.Add(facebookId);
			displayNames.Add(entry.m_displayName);
			profileUrls.Add(entry.m_profilePictureURL);
			profileTextures.Add(entry.m_profilePictureTexture);
		}

		// When no entry was complete, the old files are left untouched, even though the dirty flag
		// is already cleared.
		if (facebookIds.Count == 0)
		{
			return;
		}

		// Save these files
		EasySave.save(facebookIds.ToArray(), FACEBOOK_IDS_FILE);
		EasySave.save(displayNames.ToArray(), DISPLAY_NAMES_FILE);
		EasySave.save(profileUrls.ToArray(), PROFILE_URLS_FILE);
		EasySave.save(profileTextures.ToArray(), PROFILE_TEXTURES_FILE);
	}
}
