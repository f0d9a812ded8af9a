/*
 * Turns JSON reply text into typed response objects and maps transport error messages to
 * SocialCoreStatus codes. Each Parse method passes the whole string to JsonFx's
 * JsonReader.Deserialize for one response class. Every response class below extends
 * SocialCoreResponse, so each one carries a status field beside its call-specific fields. JsonFx
 * fills public fields by matching member names, so renaming a field here changes which JSON member
 * it reads. ParseWWWErrorCode stands apart: it compares an error message against three fixed texts
 * and otherwise logs it and reports UnknownError.
 */
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds only static methods and no state. Each Parse method is a single Deserialize call with no
/// check of the result afterwards.
/// </summary>
public class SocialCoreResponses
{
    /// <summary>
    /// Any member absent from the JSON leaves its field at the C# default or at whatever the
    /// class's constructor set.
    /// </summary>
    public static CreateUserResponse ParseCreateUserResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<CreateUserResponse>(jsonResponse);
    }

    public static ChangeEmailResponse ParseChangeEmailResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<ChangeEmailResponse>(jsonResponse);
    }

    public static ChangeUsernameResponse ParseChangeUsernameResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<ChangeUsernameResponse>(jsonResponse);
    }

    public static ChangePasswordResponse ParseChangePasswordResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<ChangePasswordResponse>(jsonResponse);
    }

    public static RequestPasswordResetResponse ParseRequestPasswordResetResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<RequestPasswordResetResponse>(jsonResponse);
    }

    public static GetAuthTokenResponse ParseGetAuthTokenResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<GetAuthTokenResponse>(jsonResponse);
    }

    public static CreateGameResponse ParseCreateGameResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<CreateGameResponse>(jsonResponse);
    }

    public static FindRandomMatchResponse ParseFindRandomMatchResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<FindRandomMatchResponse>(jsonResponse);
    }

    public static TakeTurnResponse ParseTakeTurnResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<TakeTurnResponse>(jsonResponse);
    }

    public static SendGameChatResponse ParseSendGameChatResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<SendGameChatResponse>(jsonResponse);
    }

    public static GetGameUpdatesResponse ParseGetGameUpdatesResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<GetGameUpdatesResponse>(jsonResponse);
    }

    public static DeclineInvitationResponse ParseDeclineInvitationResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<DeclineInvitationResponse>(jsonResponse);
    }

    public static ResignResponse ParseResignResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<ResignResponse>(jsonResponse);
    }

    public static GetPurchasesResponse ParseGetPurchasesResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<GetPurchasesResponse>(jsonResponse);
    }

    public static PurchaseItemResponse ParsePurchaseItemResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<PurchaseItemResponse>(jsonResponse);
    }

    public static RegisterPushTokenResponse ParseRegisterPushTokenResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<RegisterPushTokenResponse>(jsonResponse);
    }

    public static UnregisterPushTokenResponse ParseUnregisterPushTokenResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<UnregisterPushTokenResponse>(jsonResponse);
    }

    public static SetBadgeCountResponse ParseSetBadgeCountResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<SetBadgeCountResponse>(jsonResponse);
    }

    public static SetFacebookLinkResponse ParseSetFacebookLinkResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<SetFacebookLinkResponse>(jsonResponse);
    }

    public static SetFacebookPostingResponse ParseSetFacebookPostingResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<SetFacebookPostingResponse>(jsonResponse);
    }

    public static SuggestCategoryResponse ParseSuggestCategoryResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<SuggestCategoryResponse>(jsonResponse);
    }

    public static AddPurchasedTokensResponse ParseAddPurchasedTokensResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<AddPurchasedTokensResponse>(jsonResponse);
    }

    public static RemoveAdsResponse ParseRemoveAdsResponse(string jsonResponse)
    {
        return JsonReader.Deserialize<RemoveAdsResponse>(jsonResponse);
    }

    /// <summary>
    /// Matching is exact and case-sensitive string equality, and a null message throws
    /// NullReferenceException at the first Equals call.
    /// </summary>
    public static SocialCoreStatus ParseWWWErrorCode(string errorMessage)
    {
        // All three texts map to UnableToConnect; any change in wording, letter case or trailing
        // punctuation falls through to UnknownError.
        if (errorMessage.Equals("couldn't connect to host")
            || errorMessage.Equals("The Internet connection appears to be offline.")
            || errorMessage.Equals("Could not connect to the server."))
        {
            return SocialCoreStatus.UnableToConnect;
        }

        // Only unmatched messages are logged; the three known texts return without logging.
        FCUtility.Log("errorMessage = " + errorMessage);
        return SocialCoreStatus.UnknownError;
    }
}

/// <summary>
/// Base for every reply type; status is the one field that all replies share.
/// </summary>
public class SocialCoreResponse
{
    /// <summary>
    /// A reply with no status member reads as Success, because Success is the enum's zero value.
    /// </summary>
    public SocialCoreStatus status;
}

/// <summary>
/// Has the same nine fields, with the same names and types, as GetAuthTokenResponse, but the two
/// classes are unrelated types and can't be passed for each other.
/// </summary>
public class CreateUserResponse : SocialCoreResponse
{
    public string userId;
    public int accountType;
    public string emailAddress;
    public string username;
    public string authToken;
    public int numTokens;
    public List<int> ownedItems;
    public string facebookLinkId;
    public bool facebookPosting;
}

public class GetAuthTokenResponse : SocialCoreResponse
{
    public string userId;
    public int accountType;
    public string emailAddress;
    public string username;
    public string authToken;
    public int numTokens;
    public List<int> ownedItems;
    public string facebookLinkId;
    public bool facebookPosting;
}

public class ChangeEmailResponse : SocialCoreResponse
{
    public string newEmailAddress;
}

public class ChangeUsernameResponse : SocialCoreResponse
{
    public string newUsername;
}

/// <summary>
/// Its token field is named newAuthToken, not authToken, so it reads a different JSON member from
/// the account replies.
/// </summary>
public class ChangePasswordResponse : SocialCoreResponse
{
    public string newAuthToken;
}

/// <summary>
/// Adds no fields, so the outcome rests on the inherited status alone; the same holds for the other
/// empty reply classes.
/// </summary>
public class RequestPasswordResetResponse : SocialCoreResponse
{
}

/// <summary>
/// Its two fields match the last two arguments of OnCreateGameDelegate, which come after the
/// status.
/// </summary>
public class CreateGameResponse : SocialCoreResponse
{
    public GameUpdate gameUpdate;
    public List<InvalidInvite> invalidInvites;
}

public class FindRandomMatchResponse : SocialCoreResponse
{
    public GameUpdate gameUpdate;
}

/// <summary>
/// Also carries a token count, unlike FindRandomMatchResponse and SendGameChatResponse, which hold
/// only a GameUpdate.
/// </summary>
public class TakeTurnResponse : SocialCoreResponse
{
    public GameUpdate gameUpdate;
    public int numTokens;
}

public class SendGameChatResponse : SocialCoreResponse
{
    public GameUpdate gameUpdate;
}

public class GetGameUpdatesResponse : SocialCoreResponse
{
    public long timeOffset;
    public List<GameUpdate> gameUpdates;
    public List<string> invalidGameIds;
    public int numBadges;
    /// <summary>
    /// Has no marker value, so a missing numTokens and a real count of 0 both read as 0.
    /// </summary>
    public int numTokens;
    public string facebookLinkId;
    public bool facebookPosting;

    public GetGameUpdatesResponse()
    {
        // JsonFx builds the object through this parameterless constructor before filling fields.
        // So -1 after parsing means the reply had no numBadges member, while 0 is a real count.
        numBadges = -1;
    }
}

public class DeclineInvitationResponse : SocialCoreResponse
{
    public GameUpdate gameUpdate;
}

public class ResignResponse : SocialCoreResponse
{
    public GameUpdate gameUpdate;
}

/// <summary>
/// Holds item ids only; unlike OnGetPurchasesDelegate, this reply has no user id field.
/// </summary>
public class GetPurchasesResponse : SocialCoreResponse
{
    public List<int> itemIds;
}

public class PurchaseItemResponse : SocialCoreResponse
{
    public int itemId;
    public int numTokens;
}

public class RegisterPushTokenResponse : SocialCoreResponse
{
}

public class UnregisterPushTokenResponse : SocialCoreResponse
{
}

public class SetBadgeCountResponse : SocialCoreResponse
{
}

/// <summary>
/// Declares the same two fields as SetFacebookPostingResponse, so either reply returns both the
/// link id and the posting flag.
/// </summary>
public class SetFacebookLinkResponse : SocialCoreResponse
{
    public string facebookLinkId;
    public bool facebookPosting;
}

public class SetFacebookPostingResponse : SocialCoreResponse
{
    public string facebookLinkId;
    /// <summary>
    /// A missing facebookPosting member reads as false, the bool default.
    /// </summary>
    public bool facebookPosting;
}

public class SuggestCategoryResponse : SocialCoreResponse
{
}

/// <summary>
/// Its two fields match the token count and signature that OnAddPurchasedTokensDelegate takes after
/// the status.
/// </summary>
public class AddPurchasedTokensResponse : SocialCoreResponse
{
    public int numTokens;
    public string signature;
}

public class RemoveAdsResponse : SocialCoreResponse
{
}
