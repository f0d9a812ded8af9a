// Stand-in for NGUI 2.x's SpringPanel (NGUI is not here): eases a panel's position to target, the clipping
// staying in place on screen, then switches itself off. Begin starts one on a panel's object; the scripts
// switch it off (enabled = false) to stop a scroll.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 position, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null)
		{
			spring = go.AddComponent<SpringPanel>();
		}
		spring.target = position;
		spring.strength = strength;
		spring.enabled = true;
		return spring;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		float factor = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 after = before + (target - before) * factor;
		bool arrived = (after - target).magnitude < 0.01f;
		if (arrived)
		{
			after = target;
		}
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Scroll(after - before);
		}
		else
		{
			transform.localPosition = after;
		}
		if (arrived)
		{
			enabled = false;
		}
	}
}
