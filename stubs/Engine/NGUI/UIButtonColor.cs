// Stand-in for NGUI 2.x's UIButtonColor (NGUI is not here): the base of UIButton that tints its target
// widget when pressed or hovered, through TweenColor. ShareButton overrides OnPress/OnHover and uses the
// target, colours and duration kept here. The normal colour (mColor) is read from the target's widget
// at Start; the target defaults to the button's own object.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = Color.white;
	public Color pressed = Color.gray;
	public float duration = 0.2f;

	protected Color mColor = Color.white;
	protected bool mStarted;
	protected bool mHighlighted;

	void Start()
	{
		Init();
	}

	protected void Init()
	{
		if (mStarted)
		{
			return;
		}
		mStarted = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null)
		{
			mColor = widget.color;
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled)
		{
			Init();
			TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (enabled)
		{
			Init();
			TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
			mHighlighted = isOver;
		}
	}
}
