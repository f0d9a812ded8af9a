// Stand-in for NGUI 2.x's UIForwardEvents (NGUI is not here): passes the touch messages its object gets on
// to target by SendMessage, for each kind switched on (all off until the scene or host turns them on).
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onPress;
	public bool onClick;
	public bool onDrag;
	public bool onSelect;

	void OnPress(bool isPressed)
	{
		if (onPress)
		{
			UICamera.Notify(target, "OnPress", isPressed);
		}
	}

	void OnClick()
	{
		if (onClick)
		{
			UICamera.Notify(target, "OnClick", null);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag)
		{
			UICamera.Notify(target, "OnDrag", delta);
		}
	}

	void OnSelect(bool isSelected)
	{
		if (onSelect)
		{
			UICamera.Notify(target, "OnSelect", isSelected);
		}
	}
}
