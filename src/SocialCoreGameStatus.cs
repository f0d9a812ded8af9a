/// <summary>
/// Game states; Finished and AbortedByTimeout take the implicit values 2 and 3.
/// </summary>
public enum SocialCoreGameStatus
{
	Inactive = 0,
	Active = 1,
	Finished,
	AbortedByTimeout
}
