// Stand-in for NGUI 2.x's NGUIMath (NGUI is not here): CalculateRelativeWidgetBounds, which the panels use
// to measure headers, buttons and rows. It measures the enabled widgets on active objects at and under root
// (an object's own active flag counts, as in Unity 3.5) in root's local space: each widget's rectangle
// (see UIWidget) carried up through the local positions and scales between it and root. Nothing found
// gives empty bounds at the origin.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		bool found = false;
		if (root != null)
		{
			Collect(root, root, ref min, ref max, ref found);
		}
		if (!found)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	private static void Collect(Transform root, Transform node, ref Vector3 min, ref Vector3 max, ref bool found)
	{
		foreach (UIWidget widget in node.GetComponents<UIWidget>())
		{
			if (!widget.enabled || !node.gameObject.active)
			{
				continue;
			}
			Vector2 low;
			Vector2 high;
			widget.GetLocalRect(out low, out high);
			Add(root, node, new Vector3(low.x, low.y, 0f), ref min, ref max, ref found);
			Add(root, node, new Vector3(high.x, high.y, 0f), ref min, ref max, ref found);
		}
		for (int i = 0; i < node.childCount; i++)
		{
			Collect(root, node.GetChild(i), ref min, ref max, ref found);
		}
	}

	// Takes a point in node's own space to root's space (rotation is not applied).
	private static void Add(Transform root, Transform node, Vector3 point, ref Vector3 min, ref Vector3 max, ref bool found)
	{
		for (Transform t = node; t != null && t != root; t = t.parent)
		{
			point = t.localPosition + Vector3.Scale(t.localScale, point);
		}
		if (!found)
		{
			min = point;
			max = point;
			found = true;
			return;
		}
		min = Vector3.Min(min, point);
		max = Vector3.Max(max, point);
	}
}
