/// <summary>
/// Player states numbered -1 to 10, with NoPlayerFound at -1 and WaitingToInvite at 0.
/// </summary>
public enum SocialCorePlayerStatus
{
    NoPlayerFound = -1,
    WaitingToInvite = 0,
    Invited = 1,
    DeclinedInvitation = 2,
    InvitationExpired = 3,
    Waiting = 4,
    TakingTurn = 5,
	Resigned = 6,
	Lost = 7,
	Tied = 8,
	Won = 9,
	TurnExpired = 10
}
