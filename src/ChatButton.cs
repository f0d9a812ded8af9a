/*
 * Stops the pulsator while the button is held and restarts it on release, but only if it was
 * pulsing when the press began.
 */
using UnityEngine;

public class ChatButton : MonoBehaviour
{
    public Pulsator m_pulsator;

    private bool m_isPulsating;

    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_isPulsating = m_pulsator.IsPulsating();
            if (m_isPulsating)
            {
                m_pulsator.StopPulsating();
            }
        }
        else
        {
            if (m_isPulsating)
            {
                m_pulsator.Pulsate();
            }
        }
    }
}
