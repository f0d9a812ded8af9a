/*
 * Places this object's world x and y relative to the root panel, either at its origin or at a
 * screen edge or corner, and then adds an offset. Center sends the offset straight through
 * m_rootPanel. The other eight positions take x from FCGUI.ScreenLeft or ScreenRight and y from
 * ScreenTop or ScreenBottom, and leave any axis without an edge unchanged. Awake runs it once, and
 * UpdatePosition is public so it can be called again to place the object anew.
 */
using UnityEngine;

public class FCAnchor : MonoBehaviour
{
	public enum FCAnchorPosition
	{
		Center,
		Left,
		Right,
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	public FCAnchorPosition m_anchorPosition;

	public Transform m_rootPanel;

	public Vector2 m_offset;

	void Awake()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		// Only x and y are rewritten, so the z coordinate is always kept.
		Transform thisTransform = transform;
		Vector3 newPosition = thisTransform.position;

		if (m_anchorPosition == FCAnchorPosition.Center)
		{
			Vector3 outPosition = m_rootPanel.TransformPoint(new Vector3(m_offset.x, m_offset.y, 0.0f));
			newPosition.x = outPosition.x;
			newPosition.y = outPosition.y;
			thisTransform.position = newPosition;
			return;
		}

		// Each flag is true for one side and for both corners on that side, and at most one of top
		// or bottom and one of left or right can hold.
		bool shouldPositionTop = ((m_anchorPosition == FCAnchorPosition.Top) ||
									(m_anchorPosition == FCAnchorPosition.TopLeft) ||
									(FCAnchorPosition.TopRight == m_anchorPosition));

		bool shouldPositionBottom = ((m_anchorPosition == FCAnchorPosition.Bottom) ||
										(m_anchorPosition == FCAnchorPosition.BottomLeft) ||
										(FCAnchorPosition.BottomRight == m_anchorPosition));

		bool shouldPositionLeft = ((m_anchorPosition == FCAnchorPosition.Left) ||
									(m_anchorPosition == FCAnchorPosition.TopLeft) ||
									(FCAnchorPosition.BottomLeft == m_anchorPosition));

		bool shouldPositionRight = ((m_anchorPosition == FCAnchorPosition.Right) ||
									(m_anchorPosition == FCAnchorPosition.TopRight) ||
									(FCAnchorPosition.BottomRight == m_anchorPosition));

		Vector3 rootPosition = Vector3.zero;

		if (shouldPositionLeft)
		{
			rootPosition.x = FCGUI.ScreenLeft;
		}
		else if (shouldPositionRight)
		{
			rootPosition.x = FCGUI.ScreenRight;
		}

		if (shouldPositionTop)
		{
			rootPosition.y = FCGUI.ScreenTop;
		}
		else if (shouldPositionBottom)
		{
			rootPosition.y = FCGUI.ScreenBottom;
		}

		// The offset is in root-panel local units and is added before TransformPoint, so it scales
		// with the panel. Example: BottomRight with offset (-10, 10) targets a point ten units
		// left of the right edge and ten above the bottom.
		rootPosition.x += m_offset.x;
		rootPosition.y += m_offset.y;
		Vector3 newRootPosition = m_rootPanel.TransformPoint(rootPosition);

		// An axis with no edge keeps the object's current world value, so for Left the y part of
		// m_offset has no effect, and for Top the x part has none.
		if (shouldPositionLeft || shouldPositionRight)
		{
			newPosition.x = newRootPosition.x;
		}

		if (shouldPositionTop || shouldPositionBottom)
		{
			newPosition.y = newRootPosition.y;
		}

		thisTransform.position = newPosition;
	}
}
