// Stand-in for NGUI 2.x's UIGrid (NGUI is not here), as the game's lists use it: lays its active children
// out in one column, cellHeight apart downwards from its origin, in order of their names. It does so at
// Start and on the next frame after repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 60f;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.active)
			{
				children.Add(child);
			}
		}
		children.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
		for (int i = 0; i < children.Count; i++)
		{
			Vector3 position = children[i].localPosition;
			children[i].localPosition = new Vector3(0f, -i * cellHeight, position.z);
		}
	}
}
