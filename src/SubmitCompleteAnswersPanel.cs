using UnityEngine;

/// <summary>
/// Panel shown when the user has answered all of the game's categories and is choosing
/// whether to submit the answers or modify them.
/// </summary>
public class SubmitCompleteAnswersPanel : TransitionPanel
{
    private WKPendingAction m_pendingAction;
    
    public UILabel m_timeBonusLabel;
    public Pulsator m_pulsator;
    public GameTimer m_gameTimer;
    public AnswerPanel m_answerPanel;
    public Transform m_headerLineLeft;
    public Transform m_headerLineRight;
    
    protected override void OnPanelActivated()
    {
        // The action and bonus are taken when the panel opens, not at submit. Changes or time
        // passing while it is shown are not reflected.
        m_pendingAction = m_answerPanel.CreatePendingAction();
        int timeBonus = FCUtility.CalculateTimeBonus(m_gameTimer.GetTime());
        SetTimeBonus(timeBonus);
        SetHeaderLineSize(m_answerPanel.GetHeaderLineSize());
    }
    
    protected override void OnPanelDeactivated()
    {
        // Stops only a pulse that SetTimeBonus started.
        if(m_pulsator.IsPulsating())
        {
            m_pulsator.StopPulsating();
        }
    }
    
    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(m_answerPanel.GetHeaderSize());
    }
    
    /// <summary>
    /// Sets the time bonus label to the given amount.
    /// </summary>
    /// <param name='timeBonus'>The amount to set the time label to.</param>
    private void SetTimeBonus(int timeBonus)
    {
        if(timeBonus == 0)
        {
            m_timeBonusLabel.text = "0";
            return;
        }
        
        m_timeBonusLabel.text = "+" + timeBonus;
        m_pulsator.Pulsate();
    }
    
    /// <summary>
    /// Sets the width of the header lines on either side of the time bonus label
    /// to be the given height.
    /// </summary>
    /// <param name='height'>The height of the header (used to find the desired width).</param>
    private void SetHeaderLineSize(float height)
    {
		Vector3 scale = m_headerLineLeft.localScale;

		scale.x = height;
		
		m_headerLineLeft.localScale = scale;
		m_headerLineRight.localScale = scale;
    }
    
    /// <summary>
    /// Sends a WKPendingAction to the answer panel to be responsible for it, stops the game timer
    /// without applying the time bonus, freezes the widgets in the answer panel to prevent the
    /// user from being able to modify the answers, and transitions back to the answer panel.
    /// </summary>
    public void OnSubmitButtonClicked()
    {
        m_gameTimer.StopTimer();
        
        PersistentData.WritePendingAction(m_pendingAction);
        
        m_answerPanel.FreezeWidgets();
        
        m_transitionManager.TransitionBackward(m_answerPanel);
    }
}
