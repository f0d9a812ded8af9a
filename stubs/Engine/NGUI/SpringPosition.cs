// Stand-in for NGUI 2.x's SpringPosition (NGUI is not here): while enabled, eases its object's local
// position to target, then switches itself off. TimesUpWidget switches it on to slide its label in.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 before = transform.localPosition;
		float factor = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 after = before + (target - before) * factor;
		if ((after - target).magnitude < 0.01f)
		{
			transform.localPosition = target;
			enabled = false;
			return;
		}
		transform.localPosition = after;
	}
}
