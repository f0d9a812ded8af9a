/*
 * Callback signature taking a SocialCoreStatus, a list of GameUpdate objects and a list of game id
 * strings.
 */
using System.Collections.Generic;

public delegate void OnGetGameUpdatesDelegate(SocialCoreStatus status, List<GameUpdate> gameUpdates, List<string> invalidGameIds);
