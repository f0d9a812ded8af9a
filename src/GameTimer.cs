/*
 * Counts a time down while running and shows it as minutes and seconds, rewriting the label only
 * when a new whole second is reached. A boost pulse, a near-expiry warning and the normal state
 * each set their own label colour and pulsing. Callers set or add time, start the timer and
 * register callbacks, which fire once when the remaining time drops below zero.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour
{
    private float m_secondsRemaining;
    /// <summary>
    /// Whole seconds last shown; Update does nothing more until the remaining time falls below
    /// this.
    /// </summary>
    private int m_secondsDisplayed;
    
    private enum TimerState
    {
        Regular,
        TimeBoosted,
        AlmostExpired,
        Expired
    }
    private TimerState m_timerState;
    
    private bool m_running;
    
    public delegate void OnTimerFinishedDelegate();
    private OnTimerFinishedDelegate m_onTimerFinishedDelegate;
    
    public UILabel m_label;
    private float m_timeBoostStopTime;
    
    public Pulsator m_pulsator;
    
    public float m_almostExpiredThreshold = 15.0f;
    
    public Color m_regularColor = Color.white;
    public Color m_almostExpiredColor = Color.red;
    public Color m_timeBoostColor = Color.green;
    
    private void SetLabel(float secondsRemaining)
    {
        // For 75.4 seconds, minutes is 1 and seconds is 15, so the label reads "1:15" and
        // m_secondsDisplayed becomes 75.
        int minutes = (int)Mathf.Floor(secondsRemaining / 60);
        int seconds = (int)Mathf.Floor(secondsRemaining % 60);
        
        m_label.text = string.Format("{0:D1}:{1:D2}", minutes, seconds);
        
        // We only want to update the label at most once a second
        m_secondsDisplayed = (int)Mathf.Floor(secondsRemaining);
    }
    
    public void SetTime(float seconds)
    {
        m_secondsRemaining = seconds;
        SetLabel(m_secondsRemaining);
    }
    
    public void AddTime(float seconds)
    {
        m_secondsRemaining += seconds;
        SetLabel(m_secondsRemaining);
    }
    
    public float GetTime()
    {
        return m_secondsRemaining;
    }

    public void StartTimer()
    {
        m_running = true;
    }
    
    public void StopTimer()
    {
        m_running = false;
    }
    
    public void ResetTimer()
    {
        StopPulsating();
        m_timerState = TimerState.Regular;
        m_label.color = m_regularColor;
    }

    public void TimeBoostPulse()
    {
        m_timerState = TimerState.TimeBoosted;
        m_pulsator.Pulsate();
        m_label.color = m_timeBoostColor;
        // The boost colour lasts 1.5 seconds of countdown; a boost at 40.0 ends once 38.5 is
        // reached.
        m_timeBoostStopTime = m_secondsRemaining - 1.5f;
    }
    
    public void StopPulsating()
    {
        m_pulsator.StopPulsating();
    }
    
    public bool IsExpired()
    {
        return m_timerState == TimerState.Expired;
    }
    
    public void RegisterTimerFinishedCallback(OnTimerFinishedDelegate callback)
    {
        m_onTimerFinishedDelegate += callback;
    }
    
    public void UnregisterTimerFinishedCallback(OnTimerFinishedDelegate callback)
    {
        m_onTimerFinishedDelegate -= callback;
    }
    
    private void Update()
    {
        if(!m_running)
        {
            return;
        }
        
        m_secondsRemaining -= Time.deltaTime;
        // With 75 shown, 75.3 remaining returns here, and 74.98 falls through and relabels to
        // "1:14".
        if(m_secondsRemaining >= m_secondsDisplayed)
        {
            return;
        }
        
        // Going below zero finishes the timer instead of showing a negative time.
        if(m_secondsRemaining < 0)
        {
            TimerFinished();
            return;
        }
        
        SetLabel(m_secondsRemaining);
        // The near-expiry check comes before the boost check, so crossing the threshold during a
        // boost goes straight to AlmostExpired; only ResetTimer leaves that state.
        if(m_timerState == TimerState.Regular ||
           m_timerState == TimerState.TimeBoosted)
        {
            if(m_secondsRemaining <= m_almostExpiredThreshold)
            {
                m_timerState = TimerState.AlmostExpired;
                m_pulsator.Pulsate();
                m_label.color = m_almostExpiredColor;
                return;
            }
        }
        
        if(m_timerState == TimerState.TimeBoosted &&
           m_secondsRemaining <= m_timeBoostStopTime)
        {
            m_timerState = TimerState.Regular;
            StopPulsating();
            m_label.color = m_regularColor;
            return;
        }
    }
    
    private void TimerFinished()
    {
        // The timer stops first, so Update can't finish it twice, and the state is Expired before
        // callbacks run, so IsExpired is true inside them.
        StopTimer();
        SetLabel(0);
        m_timerState = TimerState.Expired;
        StopPulsating();
        if(null != m_onTimerFinishedDelegate)
        {
            m_onTimerFinishedDelegate();
        }
    }
}
