/// <summary>
/// Answer payload: the submitted answer strings plus a time bonus added to the round score.
/// </summary>
public class WKAnswerAction {
    public string[] m_answers;
    public int m_timeBonus;
}
