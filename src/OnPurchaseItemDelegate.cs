/// <summary>
/// Callback signature taking a SocialCoreStatus, an integer item id and an integer token count.
/// </summary>
public delegate void OnPurchaseItemDelegate(SocialCoreStatus status, int itemId, int numTokens);
