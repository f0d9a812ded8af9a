using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// This class replicates module_game's SocialGameData class.
/// Note: Always deserialize as the derived type for a game (i.e. this type is intended for use in a factory)
/// </summary>
public class SocialCoreGameData
{
	/// <summary>
	/// This class is used to store the messages in a message chat.
	/// </summary>
	public class ChatMessage
	{
		public string m_playerId;
		public string m_message;
		public long m_time;
		
		public ChatMessage()
			: this(null, null, 0)
		{
		}
		
		public ChatMessage(string playerId, string message, long time)
		{
			m_playerId = playerId;
			m_message = message;
			m_time = time;
		}
		
		public string ToJsonString()
		{
			string str = "{\"m_playerId\":\"" + m_playerId + "\",";
			str += "\"m_message\":\"" + FCUtility.EscapeJson(m_message) + "\",";
			str += "\"m_time\":" + m_time + "}";
			return str;
		}
	}
	

	// Public Data
	public string m_gameId;							// The unique ID of this game
	public SocialCoreGameStatus m_gameStatus;			// The current state of the game
	public string m_playerId;						// The current player's ID
	public Dictionary<string, SocialCoreGamePlayer> m_players;	// A dictionary of the game's players
	public int m_turnId;							// The current turn ID
	public int m_actionId;							// The last processed action's ID
	public long m_lastActionTime;					// The timestamp of the last action that was executed (in seconds, from world clock)
	public MatchType m_matchType;					// Whether this match is a quick match or an invitation match
	public bool m_acceptedInvitation;				// If this was an invitation match, whether or not it has been accepted yet;
	public long m_recentlyFinishedPurgeTime;		// The timestamp that the client should stop treating this game as recently finished (in seconds, from world clock)
	public List<ChatMessage> m_messages;			// The chat messages associated with this game
	
	public SocialCoreGameData(string gameId)
	{
		m_gameId = gameId;
		m_gameStatus = SocialCoreGameStatus.Active;
		m_playerId = null;
		m_players = new Dictionary<string, SocialCoreGamePlayer>();
		
		m_turnId = 0;
		m_actionId = 0;
		
		m_matchType = MatchType.Invitation;
		m_acceptedInvitation = false;
		
		m_recentlyFinishedPurgeTime = 0;
		
		m_messages = new List<ChatMessage>();
	}
	
	/// <summary>
	/// Applies server actions in order. m_actionId is the last applied action, so an update must
	/// start at m_actionId + 1. Turn id and last action time are taken even when no actions are
	/// applied.
	/// </summary>
	public void ApplyGameUpdate(GameUpdate gameUpdate, bool isExistingGame, bool allowRecentlyFinished)
	{
		// Check if the game update has indicates any important information and that the first action in the update is the action we expect next
		m_turnId = gameUpdate.turnId;
		m_lastActionTime = gameUpdate.lastActionTime;
		
		int nextActionId = m_actionId + 1;
		if (gameUpdate.actionStartId != nextActionId)
		{
			// If the game update's start action is less than this one, it's okay to have received game actions that we've already executed - just ignore those callbacks
			if (gameUpdate.actionStartId < nextActionId)
			{
				// Get the difference between the last action Id executed and the next actionId that the game has to process
				int offset = nextActionId - gameUpdate.actionStartId;
				
				// Display some debug messages to alert developers
				FCUtility.Log("nextActionId = " + nextActionId + ", gameUpdate.actionStartId = " + gameUpdate.actionStartId);
				FCUtility.Log("offset = " + offset);
				
				// An update that ends before the next action holds nothing new and is ignored whole.
				if (gameUpdate.actionEndId >= nextActionId)
				{
					// This is set before the actions run, so the handlers already see the new end id.
					m_actionId = gameUpdate.actionEndId;
					
					// Get the range
					ApplyGameActions(gameUpdate.actionUpdates.GetRange(offset, gameUpdate.actionUpdates.Count - offset), isExistingGame, allowRecentlyFinished);
				}
			}
			else
			{
				// Otherwise we don't have enough information to satisfy this update (and the next ones after) so alert developers
				FCUtility.Log("Warning: gameUpdate is missing some actions (expected: " + nextActionId + ", received: " + gameUpdate.actionStartId + ")");
			}			
		}
		else
		{
			m_actionId = gameUpdate.actionEndId;
			ApplyGameActions(gameUpdate.actionUpdates, isExistingGame, allowRecentlyFinished);
		}
	}
	
	protected bool IsHostPlayer()
	{
		// The host is player "0". m_playerId must already be set, which happens when this user's
		// player arrives.
		return m_playerId.Equals("0");
	}
	
	/// **************************************
	/// Methods below should be overwritten in
	/// children classes to do game-specific actions
	/// **************************************
	
	public virtual bool IsGameActive()
	{
		return m_gameStatus == SocialCoreGameStatus.Active;
	}
	
	public virtual string ToJsonString()
	{
		string retVal = string.Empty;
		return retVal;
	}
	
	/// <summary>
	/// Apply game state changes from actions sent by the server in a post body from game_update.
	/// This is only to be used at login to sync a mobile app's internal state with the game's state.
	/// No effects are expected.
	/// </summary>
	public virtual void ApplyGameActions(List<GameAction> actions, bool isExistingGame, bool allowRecentlyFinished)
	{
		// Actions are applied in list order, and later ones may overwrite fields set by earlier
		// ones.
		for (int i = 0, count = actions.Count; i < count; ++i)
		{
			ApplyGameAction(actions[i], isExistingGame, allowRecentlyFinished);
		}
	}
	
	/// <summary>
	/// Dispatches the game action to the handler for its action type.
	/// Unknown action types are ignored.
	/// </summary>
	public virtual void ApplyGameAction(GameAction action, bool isExistingGame, bool allowRecentlyFinished)
	{
		int actionType = action.actionType;
		if (actionType == GameAction.ActionType.GameState)
		{
			ApplyGameStateAction(action, isExistingGame, allowRecentlyFinished);
		}
		else if (actionType == GameAction.ActionType.PlayerState)
		{
			ApplyPlayerStateAction(action);
		}
		else if (actionType == GameAction.ActionType.PlayerStateList)
		{
			ApplyPlayerStateListAction(action);
		}
		else if (actionType == GameAction.ActionType.Turn)
		{
			ApplyTurnAction(action);
		}
		else if (actionType == GameAction.ActionType.NonTurnState)
		{
			ApplyNonTurnStateAction(action);
		}
		else if (actionType == GameAction.ActionType.Message)
		{
			ApplyMessageAction(action, isExistingGame);
		}
		else if (actionType == GameAction.ActionType.MatchType)
		{
			ApplyMatchTypeAction(action);
		}
	}
	
	public virtual void ApplyGameStateAction(GameAction action, bool isExistingGame, bool allowRecentlyFinished)
	{
		// Deserialize the new game state
		GameStateAction stateAction = JsonReader.Deserialize<GameStateAction>(action.actionData);

		m_gameStatus = stateAction.gameStatus;
		bool gameEndedRecently = (m_gameStatus == SocialCoreGameStatus.Finished) ? allowRecentlyFinished : false;
	}
	
	public virtual void ApplyPlayerStateAction(GameAction action)
	{
		// Deserialize the player into a game player state object
		PlayerStateAction playerUpdate = JsonReader.Deserialize<PlayerStateAction>(action.actionData);
		ApplyDeserializedPlayerStateAction(playerUpdate);
	}
	
	public virtual void ApplyPlayerStateListAction(GameAction action)
	{
		// Deserialize the list of players into an array of game player states
		PlayerStateAction[] playerUpdates = JsonReader.Deserialize<PlayerStateAction[]>(action.actionData);
		for (int i = 0, count = playerUpdates.Length; i < count; ++i)
		{
			ApplyDeserializedPlayerStateAction(playerUpdates[i]);
		}
	}
	
	public virtual void ApplyDeserializedPlayerStateAction(PlayerStateAction action)
	{
		// Check if player does not exist locally (or maybe we're back into our game and we got a callback saying another player was added)
		string playerId = action.playerId;
		SocialCoreGamePlayer player;
		// A player is created the first time it is seen, and OnGamePlayerAdded fires only then.
		if (m_players.ContainsKey(playerId))
		{
			player = m_players[playerId];
		}
		else
		{
			player = new SocialCoreGamePlayer(playerId);
			m_players[playerId] = player;
			OnGamePlayerAdded(playerId);
		}
		
		// Update each part of the changed data
		if (action.userId != null)
		{
			player.m_userId = action.userId;
			
			// Check if this is the user's player
			if (m_playerId == null && action.userId.Equals(SocialCoreManager.GetInstance().GetLoggedInUserId()))
			{
				m_playerId = playerId;
			}
		}
		
		if (action.facebookId != null)
		{
			player.m_facebookId = action.facebookId;
		}
		
		if (action.playerStatus != null)
		{
			// The status is nullable, so an absent status is distinct from the enum's zero value.
			player.m_playerStatus = action.playerStatus.Value;
		}
		
		if (action.displayName != null)
		{
			player.m_displayName = action.displayName;
		}
	}
	
	public virtual void ApplyMessageAction(GameAction action, bool isExistingGame)
	{
		FCUtility.Log("Applying Message action: " + action);
		
		// Concatenating with an empty string turns the player id into a string.
		m_messages.Add(new ChatMessage("" + action.playerId, action.actionData, action.timeStamp));

		if (!isExistingGame)
		{
			SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
			
			// Check if game was recently updated
			if (action.timeStamp + socialCoreManager.GetTimeOffset() < socialCoreManager.GetLoginTime())
			{
				socialCoreManager.SetLastSeenMessageCount(m_gameId, m_messages.Count);
			}
		}
	}
	
	public virtual void ApplyMatchTypeAction(GameAction action)
	{
		MatchTypeAction matchAction = JsonReader.Deserialize<MatchTypeAction>(action.actionData);
		m_matchType = matchAction.matchType;
	}
	
	public virtual void ApplyTurnAction(GameAction action)
	{
		FCUtility.Log("Applying Turn action: " + action);
		FCUtility.Log("Action subtype: " + action.actionSubtype);
	}
	
	public virtual void ApplyNonTurnStateAction(GameAction action)
	{
		FCUtility.Log("Applying NonTurnState action: " + action);
		FCUtility.Log("Action subtype: " + action.actionSubtype);
	}
	
	/// <summary>
	/// This is alerts the game that familiar players may want to see a different name for that player based on Facebook friends they have or usernames they have added.
	/// This will be called the first time a player is added.  This may not be called after, so developers should be careful and only use it for the initial run for the game
	/// (ex. to setup enemy players).
	/// </summary>
	/// <param name="playerId"></param>
	public virtual void OnGamePlayerAdded(string playerId)
	{
	}
	
	// Utility Data
	public enum RecentlyEnded
	{
		Never,
		Currently,
		Already
	}
}
