// Stand-in for the game's modified NGUI 2.x UIDraggablePanel (NGUI is not here): a scrollable panel, on
// the same object as its UIPanel. It keeps this project's own extra scroll margins, boundTopOffset and
// boundBottomOffset, and MoveRelative scrolls the content at once. There is no dragging.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public float boundTopOffset;
	public float boundBottomOffset;

	// Moves the panel by relative, keeping its clipping in place on screen.
	public void MoveRelative(Vector3 relative)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Scroll(relative);
		}
		else
		{
			transform.localPosition = transform.localPosition + relative;
		}
	}
}
