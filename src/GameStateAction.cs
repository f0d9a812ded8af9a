/// <summary>
/// Action payload holding a single SocialCoreGameStatus value for a game.
/// </summary>
public class GameStateAction
{
    public SocialCoreGameStatus gameStatus;
}
