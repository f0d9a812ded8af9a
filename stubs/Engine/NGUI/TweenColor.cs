// Stand-in for NGUI 2.x's TweenColor (NGUI is not here): fades the colour of the widget on its object from
// `from` to `to` over duration seconds of game time, after delay. A tween runs only once started by
// Begin (as ShareButton and UIButton start theirs) and switches itself off when done.
using UnityEngine;

public class TweenColor : MonoBehaviour
{
	public Color from = Color.white;
	public Color to = Color.white;
	public float duration = 1f;
	public float delay;

	private bool mBegun;
	private float mStartTime = -1f;

	// The colour of the widget on this object (white without one).
	public Color color
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.color : Color.white;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = value;
			}
		}
	}

	// Starts (or restarts) a fade on go from its current colour; a duration of 0 sets the colour at once.
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = go.GetComponent<TweenColor>();
		if (tween == null)
		{
			tween = go.AddComponent<TweenColor>();
		}
		tween.from = tween.color;
		tween.to = color;
		tween.duration = duration;
		tween.mBegun = true;
		tween.mStartTime = -1f;
		if (duration <= 0f)
		{
			tween.color = color;
			tween.enabled = false;
		}
		else
		{
			tween.enabled = true;
		}
		return tween;
	}

	void Update()
	{
		if (!mBegun)
		{
			enabled = false;
			return;
		}
		if (mStartTime < 0f)
		{
			mStartTime = Time.time + delay;
		}
		float elapsed = Time.time - mStartTime;
		if (elapsed < 0f)
		{
			return;
		}
		float factor = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		color = Color.Lerp(from, to, factor);
		if (factor >= 1f)
		{
			enabled = false;
		}
	}
}
