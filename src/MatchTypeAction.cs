/// <summary>
/// Action payload holding a single MatchType value for a game.
/// </summary>
public class MatchTypeAction
{
    public MatchType matchType;
}
