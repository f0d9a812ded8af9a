/*
 * Stretches the object across the full screen width, from the screen bottom up to topOffset below
 * the screen top. Each size is divided by the parent's scale so it fills the screen in parent
 * space.
 */
using UnityEngine;

public class BackgroundPositioning : MonoBehaviour
{
	public float m_topOffset = 10.0f;
	public float m_parentScaleX = 2.0f;
	public float m_parentScaleY = 2.0f;

	public bool m_positionOnAwake = true;

	void Awake()
	{
		if (m_positionOnAwake)
		{
			UpdatePosition(m_topOffset);
		}
	}

	public void UpdatePosition(float topOffset)
	{
		float left = 0.0f;
		float right = FCGUI.ScreenWidth / m_parentScaleX;
		float bottom = FCGUI.ScreenBottom / m_parentScaleY;
		// For example, a screen top of 240, a bottom of -240, an offset of 10 and a scale of 2
		// give a height of (240 - 10 + 240) / 2 = 235, placed at y = -120.
		float top = (FCGUI.ScreenTop - topOffset - FCGUI.ScreenBottom) / m_parentScaleY;

		Vector3 localPosition = transform.localPosition;
		localPosition.y = bottom;
		transform.localPosition = localPosition;

		Vector3 localScale = transform.localScale;
		localScale.x = right;
		localScale.y = top;
		transform.localScale = localScale;
	}
}
