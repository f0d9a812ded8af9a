// Stand-in for NGUI 2.x's UIWidget (NGUI is not here): the base of labels, sprites and textures. A widget
// keeps its colour, alpha, pivot and enabled state and draws nothing. Its size in its own local units is
// relativeSize (1 x 1 here, so a sprite's size is its transform's localScale); the layout code and
// NGUIMath.CalculateRelativeWidgetBounds measure relativeSize times localScale, placed by the pivot.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private Pivot mPivot = Pivot.Center;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	// Snaps the position and size to whole units (a size never below one unit).
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.Max(1f, Mathf.Round(scale.x)), Mathf.Max(1f, Mathf.Round(scale.y)), 1f);
		RoundPosition();
	}

	protected void RoundPosition()
	{
		Transform t = cachedTransform;
		Vector3 position = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), Mathf.Round(position.z));
	}

	// The widget's rectangle in its own local units: relativeSize, placed so the pivot is at the origin.
	internal void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		Vector2 size = relativeSize;
		float left;
		float bottom;
		switch (mPivot)
		{
			case Pivot.TopLeft: case Pivot.Left: case Pivot.BottomLeft: left = 0f; break;
			case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: left = -size.x; break;
			default: left = -size.x * 0.5f; break;
		}
		switch (mPivot)
		{
			case Pivot.TopLeft: case Pivot.Top: case Pivot.TopRight: bottom = -size.y; break;
			case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: bottom = 0f; break;
			default: bottom = -size.y * 0.5f; break;
		}
		min = new Vector2(left, bottom);
		max = new Vector2(left + size.x, bottom + size.y);
	}
}
