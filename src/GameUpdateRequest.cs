/*
 * Value-type pair of a game id and an action id; a default instance holds null and 0.
 */
using UnityEngine;

public struct GameUpdateRequest
{
    public string m_gameId;
    public int m_actionId;

    public GameUpdateRequest(string gameId, int actionId)
    {
        m_gameId = gameId;
        m_actionId = actionId;
    }
}
