/*
 * Creates game data objects, either new with a game ID or by deserializing a JSON string with
 * JsonFx; subclasses can override both.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class SocialCoreGameDataFactory : MonoBehaviour
{
	public virtual SocialCoreGameData Create(string gameId)
	{
		return new SocialCoreGameData(gameId);
	}
	
	public virtual SocialCoreGameData CreateFromJson(string jsonString)
	{
		return JsonReader.Deserialize<SocialCoreGameData>(jsonString);
	}
}
