/// <summary>
/// One game action: the acting player's id, integer type and subtype codes, a long timestamp and a
/// string payload. The nested ActionType constants 0 to 6 are the type codes.
/// </summary>
public class GameAction
{
    public int playerId;
    public int actionType;
    public int actionSubtype;
    public long timeStamp;
    public string actionData;

    public class ActionType
    {
		public const int GameState = 0;
		public const int PlayerState = 1;
		public const int PlayerStateList = 2;
		public const int Turn = 3;
		public const int NonTurnState = 4;
		public const int Message = 5;
        public const int MatchType = 6;
    }
}
