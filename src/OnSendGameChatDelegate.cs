/// <summary>
/// Callback signature taking a SocialCoreStatus and a single GameUpdate for the game.
/// </summary>
public delegate void OnSendGameChatDelegate(SocialCoreStatus status, GameUpdate gameUpdate);
