using UnityEngine;

/// <summary>
/// Panel displayed when the user hits the locked time boost button to explain how the time boosts work.
/// </summary>
public class TimeBoostExplanationPanel : TransitionPanel
{
    public GameTimer m_gameTimer;
    public AnswerPanel m_answerPanel;
    
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(m_answerPanel.GetHeaderSize());
    }
    
    /// <summary>
    /// Starts the game timer so that the user will get the proper time bonus and returns to the 
    /// answer panel.
    /// </summary>
    public void OnOkayButtonClicked()
    {
        m_gameTimer.StartTimer();
        
        m_transitionManager.TransitionBackward(m_answerPanel);
    }
}
