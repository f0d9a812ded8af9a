// Stand-in for NGUI 2.x's UIButton (NGUI is not here): a UIButtonColor that can be switched off. isEnabled
// keeps the switch, turns the object's collider (if any) on or off with it, and tints the target with
// disabledColor or the normal colour; a collider switched off elsewhere also reads as not enabled. The
// host should not deliver taps to a button that is not enabled (NGUI gets no touches without a collider).
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.gray;

	[SerializeField] private bool mIsEnabled = true;

	public bool isEnabled
	{
		get
		{
			Collider box = collider;
			return mIsEnabled && (box == null || box.enabled);
		}
		set
		{
			mIsEnabled = value;
			Collider box = collider;
			if (box != null)
			{
				box.enabled = value;
			}
			UpdateColor(value, false);
		}
	}

	// Tints the target with the normal or the disabled colour, at once if immediate.
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		Color target = shouldBeEnabled ? mColor : disabledColor;
		TweenColor tween = TweenColor.Begin(tweenTarget, immediate ? 0f : 0.15f, target);
		if (immediate)
		{
			tween.enabled = false;
		}
	}
}
