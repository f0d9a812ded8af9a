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
        // For example, "g1|7|2|data|0". The game id may not contain a pipe; the action data may.
        return this.m_gameId + "|" + this.m_turnId + "|" + this.m_actionType + "|" + this.m_actionData + "|" + this.m_usedTokens;
    }

    public static WKPendingAction CreateFromString(string actionStr) {
        // The data runs from the third pipe to the last one, so a pipe inside the data (an answer
        // or a message) stays in it.
        string[] components = actionStr.Split(new char[] { '|' }, 4);
        int lastPipe = (components.Length != 4) ? -1 : components[3].LastIndexOf('|');
        if (lastPipe < 0) {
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
        if (!int.TryParse(components[3].Substring(lastPipe + 1), out usedTokens)) {
            return null;
        }
        return new WKPendingAction(components[0], turnId, actionType, components[3].Substring(0, lastPipe), usedTokens);
    }

}
