/// <summary>
/// Action payload for one player: three id strings, a display name and a SocialCorePlayerStatus
/// that may be null.
/// </summary>
public class PlayerStateAction
{
    public string playerId;
    public string userId;
    public string facebookId;
    public SocialCorePlayerStatus? playerStatus;
    public string displayName;
}
