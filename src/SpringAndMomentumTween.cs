/*
 * Runs TweenPosition once, m_delayTime seconds after the component is enabled; disabling it
 * cancels a pending run, and enabling it again restarts the delay.
 */
using UnityEngine;

public class SpringAndMomentumTween : MonoBehaviour
{
    public float m_delayTime = 3;
    public float m_firstTweenStrength;
    public float m_secondTweenStrength;
    public Vector3 m_startingPosition;
    public Vector3 m_firstTweenPosition;
    public Vector3 m_secondTweenPosition;

    private float m_startTime;
    private bool m_isWaiting;

    void OnEnable()
    {
        this.m_isWaiting = true;
        this.m_startTime = Time.time + this.m_delayTime;
    }

    void OnDisable()
    {
        this.m_isWaiting = false;
    }

    void Update()
    {
        // m_isWaiting is cleared before the call, so TweenPosition runs once per enable. With the
        // default delay of 3 and an enable at time 10, it runs on the first frame after 13.
        if (this.m_isWaiting && Time.time > this.m_startTime)
        {
            this.m_isWaiting = false;
            this.TweenPosition();
        }
    }

    private void TweenPosition()
    {
    }
}
