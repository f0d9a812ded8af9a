/// <summary>
/// Callback signature taking status, user id, integer account type, email address and username.
/// </summary>
public delegate void OnCreateUserDelegate(SocialCoreStatus status, string userId, int accountType, string emailAddress, string username);
