/// <summary>
/// Callback signature taking a SocialCoreStatus and the new email address string.
/// </summary>
public delegate void OnChangeEmailDelegate(SocialCoreStatus status, string newEmailAddress);
