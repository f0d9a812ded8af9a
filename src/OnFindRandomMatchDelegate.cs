/// <summary>
/// Callback signature taking a SocialCoreStatus and a single GameUpdate for the match.
/// </summary>
public delegate void OnFindRandomMatchDelegate(SocialCoreStatus status, GameUpdate gameUpdate);
