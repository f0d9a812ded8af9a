/*
 * Drives a spinning sprite. FixedUpdate turns it by a fixed step each tick interval, and
 * SetEnabled either shows it unrotated, hides it at once, or starts a timed fade that hides it
 * when the time runs out. When alpha changes are allowed, showing restores m_startColor and fading
 * lowers the alpha.
 */
using UnityEngine;

public class ProgressSpinner : MonoBehaviour
{
	private const float FADE_DURATION = 0.7f;
	private float m_tickTimer = 0.0f;
	private bool m_fading = false;
	private bool m_canAdjustAlpha = false;
	private float m_fadeStartTime = 0.0f;
	private float m_fadeEndTime = 0.0f;
	
	public UISprite m_sprite;
	public Transform m_spriteTransform;
	public float m_tickInterval;
	public float m_rotationDegreesPerTick;
	public Color m_startColor;

	public void SetEnabled(bool enabled)
	{
		SetEnabled(enabled, false);
	}
	
	public void SetEnabled(bool enabled, bool fade)
	{
		if (enabled)
		{
			m_fading = false;
			
			if (m_canAdjustAlpha)
			{
				m_sprite.color = m_startColor;
			}
			
			m_tickTimer = 0.0f;
			m_spriteTransform.rotation = Quaternion.identity;
			
			gameObject.SetActiveRecursively(true);
			m_sprite.enabled = true;
		}
		else
		{
			if (!fade)
			{
				m_fading = false;
				
				if (null != m_spriteTransform)
				{
					m_spriteTransform.rotation = Quaternion.identity;
				}
				
				if (null != this && null != gameObject)
				{
					gameObject.SetActiveRecursively(false);
				}
				
				if (null != m_sprite)
				{				
					m_sprite.enabled = false;
				}
			}
			else
			{
				// A fade already in progress keeps its original end time.
				if (m_fading)
				{
					return;
				}
				
				m_fading = true;
				m_fadeStartTime = Time.fixedTime;
				m_fadeEndTime = m_fadeStartTime + FADE_DURATION;
			}
		}
	}
	
	public void SetCanAdjustAlpha(bool canAdjust)
	{
		m_canAdjustAlpha = canAdjust;
	}
	
	public void ResetRotation()
	{
		m_spriteTransform.rotation = Quaternion.identity;	
	}
	
	void FixedUpdate()
	{
		m_tickTimer += Time.fixedDeltaTime;
		
		if (m_tickTimer >= m_tickInterval)
		{
			// Subtracting keeps the leftover time: with an interval of 0.1, a timer at 0.13 keeps
			// 0.03 toward the next tick. At most one step happens per call.
			m_tickTimer -= m_tickInterval;
	
			m_spriteTransform.Rotate(0.0f, 0.0f, m_rotationDegreesPerTick);
		}
		
		if (m_fading)
		{
			if (Time.fixedTime >= m_fadeEndTime)
			{
				SetEnabled(false, false);
			}
			else if (m_canAdjustAlpha)
			{
				float percentTimeElapsed = (Time.fixedTime - m_fadeStartTime) / FADE_DURATION;
				// The linear target is 1 at the start and 0 at the end, for example 0.5 at
				// mid-fade. Mathf.Min stops the alpha from rising if it was already lower.
				m_sprite.alpha = Mathf.Min(m_sprite.alpha, Mathf.Lerp(1.0f, 0.0f, percentTimeElapsed));
			}
		}
	}
}
