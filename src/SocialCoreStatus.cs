/// <summary>
/// These are the numeric codes exchanged with the server, so existing numbers must stay fixed.
/// Ranges group them: 1-11 common, 101-110 account, 201-210 game.
/// </summary>
public enum SocialCoreStatus
{
    // Common status codes
    Success = 0,
    InvalidRequest = 1,
    InvalidApiKey = 2,
    InvalidAppId = 3,
    InvalidPassword = 4,

    InvalidAuthToken = 5,
    UnknownServerError = 6,
    AppHandlerNotFound = 7,
    NotEnoughTokens = 8,
    IsFacebookAccount = 9,
    ItemAlreadyOwned = 10,
    ItemNotFound = 11,

    // Login, user and account error codes
    AccountAlreadyExists = 101,
    UserNotFound = 102,
    EmailAddressUnavailable = 103,
    InvalidEmailFormat = 104,
    UsernameUnavailable = 105,
    InvalidUsernameFormat = 106,
    InvalidPasswordFormat = 107,
    InvalidPushTokenFormat = 108,
    InvalidFacebookAccessToken = 109,
    LinkedToDifferentAccount = 110,

    // Game error codes
    InvalidInvite = 201,
    GameNotFound = 202,
    GameIsInactive = 203,
    UserNotInGame = 204,
    UserNotInvited = 205,
    UserNotPlaying = 206,
    NotUsersTurn = 207,
    InvalidTurnId = 208,
    InvalidTurnData = 209,
    MaxActiveGamesReached = 210,

    // Non-protocol error codes (these aren't sent by the server, but can be returned by SocialCore anyway)
    UnknownError = 1001,
    RequestTimedOut = 1002,
    /// <summary>
    /// Returned by ParseWWWErrorCode for its three recognised connection messages.
    /// </summary>
    UnableToConnect = 1003,
    UserNotLoggedIn = 1004,
    PushNotSupported = 1005
}
