/// <summary>
/// Integer subtypes of game actions. WKGameData dispatches each action's payload by these values.
/// </summary>
public class WKActionType {
    public const int None               = 0;
    public const int RoundStart         = 1;
    public const int Answer             = 2;
    public const int Review             = 3;
    public const int ReviewWithChallenges = 4;
    public const int ChallengeResponse  = 5;
    public const int CategoryIds        = 6;
}
