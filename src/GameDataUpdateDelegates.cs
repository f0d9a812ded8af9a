/// <summary>
/// Callback pair: one takes a SocialCoreStatus and a foundUpdates flag, the other takes no
/// arguments.
/// </summary>
public delegate void GameDataUpdateFinishedDelegate(SocialCoreStatus status, bool foundUpdates);
public delegate void GameDataUpdateStartedDelegate();
