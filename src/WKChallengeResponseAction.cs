/// <summary>
/// Challenge response payload: rejected challenge indices as strings, which are parsed to ints,
/// plus messages.
/// </summary>
public class WKChallengeResponseAction {
    public string[] m_rejectedIndices;
    public string[] m_messages;
}
