/// <summary>
/// Callback signature taking a SocialCoreStatus and the new username string.
/// </summary>
public delegate void OnChangeUsernameDelegate(SocialCoreStatus status, string newUsername);
