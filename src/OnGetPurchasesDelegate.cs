/*
 * Callback signature taking a SocialCoreStatus, a user id string and a list of integer item ids.
 */
using System.Collections.Generic;

public delegate void OnGetPurchasesDelegate(SocialCoreStatus status, string userId, List<int> itemIds);
