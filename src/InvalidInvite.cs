/// <summary>
/// Invite type and display name for one entry in CreateGameResponse's invalidInvites list.
/// </summary>
public class InvalidInvite
{
	public GameInvitation.InviteType inviteType;
    public string displayName;
}
