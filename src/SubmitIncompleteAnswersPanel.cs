using UnityEngine;

/// <summary>
/// Panel shown when the user has answered some of the game's categories and selects
/// the "submit" button. Shows a message saying that they only answered some categories and
/// asks if they want to submit the answers now or keep working on the rest.
/// </summary>
public class SubmitIncompleteAnswersPanel : TransitionPanel
{
    private WKPendingAction m_pendingAction;
    private int m_numCategoriesAnswered;
    private int m_numCategories;
    
    public UILabel m_label;
    public GameTimer m_gameTimer;
    public AnswerPanel m_answerPanel;
    public UILabel m_timeBonusLabel;
    public Pulsator m_pulsator;
    public Transform m_headerLineLeft;
    public Transform m_headerLineRight;
        
    /// <summary>
    /// Gets or sets the number of categories answered for this round.
    /// Set this property immediately prior to transitioning forward.
    /// </summary>
    /// <value>Number of categories answered for this round.</value>
    public int NumCategoriesAnswered
    {
        get 
        {
            return m_numCategoriesAnswered;
        }
        
        set
        {
            m_numCategoriesAnswered = value;
        }
    }
    
    /// <summary>
    /// Gets or sets the number of categories required to complete a round.
    /// Set this property immediately prior to transitioning forward
    /// </summary>
    /// <value>Number of categories.</value>
    public int NumCategories
    {
        get
        {
            return m_numCategories;
        }
        
        set
        {
            m_numCategories = value;
        }
    }
        
    protected override void OnPanelActivated()
    {
        // The bracketed hex is an NGUI color tag that colors the count line.
        m_label.text = "Are you ready to submit your answers?\n\n" +
                       "[D93030]You've answered " +
                       m_numCategoriesAnswered + " of " + m_numCategories + " categories.";
        // The action and bonus are fixed when the panel opens, not when submit is pressed.
        m_pendingAction = m_answerPanel.CreatePendingAction();
        int timeBonus = FCUtility.CalculateTimeBonus(m_gameTimer.GetTime());
        SetTimeBonus(timeBonus);
        SetHeaderLineSize(m_answerPanel.GetHeaderLineSize());
    }
    
    protected override void OnPanelDeactivated()
    {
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
    /// <param name="timeBonus">The amount to set the time label to.</param>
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
    /// <param name="height">The height of the header (used to find the desired width).</param>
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
