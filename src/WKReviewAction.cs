/// <summary>
/// Review payload: challenged answer indices as strings, where null means no challenge, plus their
/// messages.
/// </summary>
public class WKReviewAction {
    public string[] m_challengeIndices;
    public string[] m_challengeMessages;
}
