/*
 * Batch of GameAction records for one game id, with turn id, action id range and last action time.
 */
using System.Collections.Generic;

public class GameUpdate
{
    public string gameId;
	public int turnId;
    public int actionStartId;
    public int actionEndId;
    public List<GameAction> actionUpdates;
    public long lastActionTime;
}
