/*
 * Invitation target built through four static factories, each pairing one InviteType with a key
 * string: a user id, username, email address or Facebook id. The constructor is protected, so
 * outside code goes through these factories. The key is stored as given, with no checks or
 * conversion.
 */
using UnityEngine;

public class GameInvitation
{
    public InviteType m_inviteType;
    public string m_inviteKey;

    protected GameInvitation(InviteType inviteType, string inviteKey)
    {
        m_inviteType = inviteType;
        m_inviteKey = inviteKey;
    }

    public static GameInvitation CreateByUserId(string userId)
    {
        return new GameInvitation(InviteType.UserId, userId);
    }

    public static GameInvitation CreateByUsername(string username)
    {
        return new GameInvitation(InviteType.Username, username);
    }

    public static GameInvitation CreateByEmailAddress(string emailAddress)
    {
        return new GameInvitation(InviteType.EmailAddress, emailAddress);
    }

    public static GameInvitation CreateByFacebookId(string facebookId)
    {
        return new GameInvitation(InviteType.FacebookId, facebookId);
    }

    public enum InviteType
    {
        UserId,
        Username,
        EmailAddress,
        FacebookId
    }
}
