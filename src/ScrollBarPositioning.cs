using UnityEngine;

/// <summary>
/// Fits a vertical scroll bar to the screen's right edge, between the header and the bottom of the
/// screen, with the same offsets and paddings as ClipPositioning gives the scrolled panel's clip
/// region. Sits on the UIScrollBar's object.
/// </summary>
public class ScrollBarPositioning : MonoBehaviour
{
	public float m_topPadding = 10f;
	public float m_bottomPadding = 10f;
	/// <summary>
	/// Distance from the screen's right edge to the bar's centre line.
	/// </summary>
	public float m_rightPadding = 4f;

	/// <summary>
	/// Example: top 240, bottom -240, right 160, topOffset 68, bottomOffset 0, paddings 10 and 4.
	/// The bar is centred at (156, -34) and its track is 392 units tall.
	/// </summary>
	public void UpdatePosition(float topOffset, float bottomOffset)
	{
		float topEdge = FCGUI.ScreenTop - topOffset - m_topPadding;
		float bottomEdge = FCGUI.ScreenBottom + bottomOffset + m_bottomPadding;
		float barHeight = Mathf.Max(0f, topEdge - bottomEdge);

		Vector3 position = transform.localPosition;
		position.x = Mathf.Round(FCGUI.ScreenRight - m_rightPadding);
		position.y = Mathf.Round(topEdge - barHeight / 2f);
		transform.localPosition = position;

		// The track is the bar's background widget, sized by its scale as NGUI 2.x sprites are; the
		// scroll bar sizes its thumb from the track.
		UIScrollBar scrollBar = GetComponent<UIScrollBar>();
		if (null != scrollBar && null != scrollBar.background)
		{
			Transform trackTransform = scrollBar.background.transform;
			Vector3 trackScale = trackTransform.localScale;
			trackScale.y = Mathf.Round(barHeight);
			trackTransform.localScale = trackScale;
			scrollBar.ForceUpdate();
		}
	}
}
