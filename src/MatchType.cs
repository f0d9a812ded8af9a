/// <summary>
/// Two ways a match is made: Invitation (implicitly 0) or Random (implicitly 1).
/// </summary>
public enum MatchType
{
    Invitation,
    Random
}
