// Stand-in for NGUI 2.x's UICamera (NGUI is not here): the touch and selection state the scripts read.
// There is no screen or pointer; the host's taps stand in for touches. currentTouch is always there (its
// click can be cancelled by a drag handler); nothing is ever highlighted. Changing selectedObject sends
// OnSelect(false) to the object losing the selection, then OnSelect(true) to the one gaining it, to every
// script on those objects by SendMessage.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta
	}

	public class MouseOrTouch
	{
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	private static GameObject s_selected;
	private static GameObject s_deselecting;

	public static GameObject selectedObject
	{
		get { return s_selected; }
		set
		{
			if (s_selected == value)
			{
				return;
			}
			GameObject previous = s_selected;
			// A handler that moves the selection while hearing OnSelect(false) is not told again.
			if (previous != null && !ReferenceEquals(previous, s_deselecting))
			{
				s_deselecting = previous;
				Notify(previous, "OnSelect", false);
				s_deselecting = null;
			}
			s_selected = value;
			if (value != null)
			{
				Notify(value, "OnSelect", true);
			}
		}
	}

	public static bool IsHighlighted(GameObject go)
	{
		return false;
	}

	internal static void Notify(GameObject go, string message, object value)
	{
		if (go != null)
		{
			go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
