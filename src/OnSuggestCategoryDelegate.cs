/// <summary>
/// Callback signature taking only a SocialCoreStatus result and returning nothing.
/// </summary>
public delegate void OnSuggestCategoryDelegate(SocialCoreStatus status);
