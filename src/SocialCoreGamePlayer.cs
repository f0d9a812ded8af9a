using System.Collections.Generic;

/// <summary>
/// This class replicates module_game's SocialGamePlayer class.
/// Note: Always deserialize as the derived type for a game (i.e. this type is intended for use in a factory)
/// </summary>
public class SocialCoreGamePlayer
{
	// Public Data
	public string m_playerId;						// The unique ID for the player
	public string m_userId;							// The user ID for the player
	public string m_facebookId;						// The Facebook ID for the player
	public string m_displayName;					// The display name for the player
	public SocialCorePlayerStatus m_playerStatus;	// The status of the player
	
	public SocialCoreGamePlayer()
		: this(null)
	{
	}
	
	public SocialCoreGamePlayer(string playerId)
	{
		m_playerId = playerId;
	}

	/// <summary>
	/// Every value is written escaped in quotes, a null field becomes an empty string, and the status is
	/// written as the enum's name.
	/// </summary>
	public string ToJsonString()
	{
		string str = "{\"m_playerId\":\"" + FCUtility.EscapeJson(m_playerId) + "\",";
		str += "\"m_userId\":\"" + FCUtility.EscapeJson(m_userId) + "\",";
		str += "\"m_facebookId\":\"" + FCUtility.EscapeJson(m_facebookId) + "\",";
		str += "\"m_displayName\":\"" + FCUtility.EscapeJson(m_displayName) + "\",";
		str += "\"m_playerStatus\":\"" + m_playerStatus + "\"}";
		return str;
	}
	
	/// <summary>
	/// Unlike ToJsonString, null fields stay null and the status stays an enum value, leaving
	/// conversion to the JSON writer.
	/// </summary>
	public Dictionary<string, object> ToJsonDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["m_playerId"] = m_playerId;
		dict["m_userId"] = m_userId;
		dict["m_facebookId"] = m_facebookId;
		dict["m_displayName"] = m_displayName;
		dict["m_playerStatus"] = m_playerStatus;
		return dict;
	}
}
