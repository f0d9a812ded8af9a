/*
 * Fades a widget from the start color to the end color over m_durationSeconds, after
 * m_initialDelay. Tween applies the start color at once. Update interpolates each frame and, at
 * the end time, snaps to the end color and sends the optional message to the target.
 */
using UnityEngine;

public class ColorTween : MonoBehaviour
{
  bool m_isTweening;
  float m_startTime;
  float m_endTime;
  
  public UIWidget m_widget;
  public bool m_startAutomatically;
  public float m_initialDelay;
  public float m_durationSeconds = 2f;
  
  public Color m_startColor;
  public Color m_endColor;

  public GameObject m_notificationTarget;
  public string m_notificationMessage;

  void Awake()
  {
    if (m_startAutomatically)
    {
      Tween();
    }
  }

  public void Tween()
  {
    m_startTime = Time.time + m_initialDelay;
    m_endTime = m_startTime + m_durationSeconds;
    m_widget.color = m_startColor;

    m_isTweening = true;
  }

  public bool IsTweening()
  {
    return m_isTweening;
  }

  public void StopTweening()
  {
    m_isTweening = false;
    m_widget.color = m_endColor;
  }

  void Update()
  {
    if (!m_isTweening || m_widget == null)
    {
      return;
    }
    
    // The end check runs before the delay check, so a tween of zero duration finishes on its first
    // update once the end time has passed.
    if (Time.time >= m_endTime)
    {
      StopTweening();

      if (m_notificationTarget != null)
      {
        m_notificationTarget.SendMessage(m_notificationMessage);
      }

      return;
    }

    if (Time.time < m_startTime)
    {
      return;
    }

    // For example, with a start at 10 s and a duration of 2 s, a time of 11 s gives t = 0.5,
    // halfway between the two colors.
    m_widget.color = Color.Lerp(m_startColor, m_endColor, (Time.time - m_startTime) / m_durationSeconds);
  }
}
