// Stand-in for NGUI 2.x's UIPanel (NGUI is not here): a group of widgets with a clipping rectangle. It keeps
// clipRange (centre x, centre y, width, height in the panel's units) and widgetsAreStatic and draws
// nothing; Refresh (sent by the scripts' "Refresh" broadcasts) has nothing to redraw.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public bool widgetsAreStatic;

	[SerializeField] private Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public void Refresh()
	{
	}

	// Moves the panel's content by offset while its clipping stays where it is on screen.
	internal void Scroll(Vector3 offset)
	{
		Transform t = transform;
		t.localPosition = t.localPosition + offset;
		Vector4 range = mClipRange;
		range.x -= offset.x;
		range.y -= offset.y;
		mClipRange = range;
	}
}
