/*
 * Creates the game data object for the SocialCore layer: Create starts an empty game with the
 * given id, and CreateFromJson rebuilds one by JsonFx deserialization.
 */
using UnityEngine;

public class WKGameDataFactory : SocialCoreGameDataFactory
{
    public WKGameDataFactory() : base()
    {
    }

    public override SocialCoreGameData Create(string gameId) {
        return new WKGameData(gameId);
    }

    public override SocialCoreGameData CreateFromJson(string jsonString) {
        WKGameData gameData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKGameData>(jsonString);
        return gameData;
    }

}
