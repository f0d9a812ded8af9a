/// <summary>
/// Callback signature taking a SocialCoreStatus, an integer token count and a signature string.
/// </summary>
public delegate void OnAddPurchasedTokensDelegate(SocialCoreStatus status, int numTokens, string signature);
