/*
 * Callback signature taking a SocialCoreStatus, one GameUpdate and a list of InvalidInvite
 * entries.
 */
using System.Collections.Generic;

public delegate void OnCreateGameDelegate(SocialCoreStatus status, GameUpdate gameUpdate, List<InvalidInvite> invalidInvites);
