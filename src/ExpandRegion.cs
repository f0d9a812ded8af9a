using UnityEngine;

public class ExpandRegion : MonoBehaviour
{
	public ResolutionSetup m_resolutionSetup;

	public bool m_expandHorizontally = true;

	public bool m_expandVertically = true;

	public bool m_expandClippingRegion;

	public UIPanel m_clippingRegionPanel;

	public bool m_expandBoxCollider;

	public BoxCollider m_boxCollider;

	// Use this for initialization
	void Start()
	{
		// The NGUI "UIStretch" component uses Screen.width and Screen.height to determine
		// how much to expand or contract a given rectangle. We want this component to do the
		// opposite for internal controls. The problem with the UIStretch wide stretch mode
		// is that it expects rectangles to either span the full height of the screen or the
		// full width of the screen. It doesn't handle stretching rectangles wide if they are
		// sized somewhere in between. Since we would like the rectangle to stretch beyond
		// its current width or height without actually taking up the full width or height of the
		// screen, we've written this component instead to use the difference between Screen.width
		// and the scaled rectangle size (scaled by ResolutionSetup.GetScaleFactor())
		// to determine how much to expand our rectangle rather than just using the straight up
		// values of Screen.width and Screen.height.

		if (m_expandClippingRegion)
		{
			Vector4 clipRange = m_clippingRegionPanel.clipRange;
			// The scale factor must be nonzero; it converts local units to screen pixels.
			float scaleFactor = m_resolutionSetup.GetScaleFactor();

			if (m_expandHorizontally)
			{
				// The gap is measured in pixels and converted back to local units. The new width
				// works out to round(Screen.width / scale). Example: screen 1136, width 480, scale
				// 2: gap 1136 - 960 = 176, new width 480 + 88 = 568. A region already wider than
				// the screen gets a negative gap and shrinks.
				float horizontalDifference = Screen.width - (clipRange.z * scaleFactor);
				clipRange.z += Mathf.Round(horizontalDifference / scaleFactor);
			}

			if (m_expandVertically)
			{
				float verticalDifference = Screen.height - (clipRange.w * scaleFactor);
				clipRange.w += Mathf.Round(verticalDifference / scaleFactor);
			}

			m_clippingRegionPanel.clipRange = clipRange;
		}

		if (m_expandBoxCollider)
		{
			// The box collider's x and y sizes follow the same rule as the clip range.
			Vector3 boxColliderSize = m_boxCollider.size;
			float scaleFactor = m_resolutionSetup.GetScaleFactor();

			if (m_expandHorizontally)
			{
				float horizontalDifference = Screen.width - (boxColliderSize.x * scaleFactor);
				boxColliderSize.x += Mathf.Round(horizontalDifference / scaleFactor);
			}

			if (m_expandVertically)
			{
				float verticalDifference = Screen.height - (boxColliderSize.y * scaleFactor);
				boxColliderSize.y += Mathf.Round(verticalDifference / scaleFactor);
			}

			m_boxCollider.size = boxColliderSize;
		}
	}
}
