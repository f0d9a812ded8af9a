using System;

/// <summary>
/// A queued action stored as one pipe-joined line.
/// </summary>
public class WKPendingAction {

    public string m_gameId;
    public int m_turnId;
    public int m_actionType;
    public string m_actionData;
    public int m_usedTokens;

    public WKPendingAction(string gameId, int turnId, int actionType, string actionData, int usedTokens) {
        this.m_gameId = gameId;
        this.m_turnId = turnId;
        this.m_actionType = actionType;
        this.m_actionData = actionData;
        this.m_usedTokens = usedTokens;
    }

    public string ToSerializedString() {
        // For example, "g1|7|2|data|0". Neither the game id nor the action data may contain a
        // pipe.
        return this.m_gameId + "|" + this.m_turnId + "|" + this.m_actionType + "|" + this.m_actionData + "|" + this.m_usedTokens;
    }

    public static WKPendingAction CreateFromString(string actionStr) {
        // The limit of 5 puts everything after the fourth pipe into the last part. A pipe inside
        // the data shifts the token count into a non-number and returns null.
        string[] components = actionStr.Split(new char[] { '|' }, 5);
        if (components.Length != 5) {
            return null;
        }
        int turnId;
        if (!int.TryParse(components[1], out turnId)) {
            return null;
        }
        int actionType;
        if (!int.TryParse(components[2], out actionType)) {
            return null;
        }
        int usedTokens;
        if (!int.TryParse(components[4], out usedTokens)) {
            return null;
        }
        return new WKPendingAction(components[0], turnId, actionType, components[3], usedTokens);
    }

}
