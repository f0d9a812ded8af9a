/// <summary>
/// Callback signature receiving a Facebook id string and its FacebookCacheEntry, returning nothing.
/// </summary>
public delegate void FacebookCacheEntryUpdatedDelegate(string facebookId, FacebookCacheEntry entry);
