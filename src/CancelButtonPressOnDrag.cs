/*
 * When a touch starts dragging, cancels that touch's click notification and calls UpdateColor on
 * the pressed button. A flag limits this to once per press, and it is cleared on release.
 */
using UnityEngine;

public class CancelButtonPressOnDrag : MonoBehaviour
{
	bool m_dragInProgress;

	void OnDrag()
	{
		if (m_dragInProgress)
		{
			return;
		}

		// The flag is set before the early returns, so the work runs once per drag even when no
		// button is pressed.
		m_dragInProgress = true;

		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

		GameObject pressedObject = UICamera.currentTouch.pressed;
		if (null == pressedObject)
		{
			return;
		}

		UIButton button = pressedObject.GetComponent<UIButton>();
		if (null == button)
		{
			return;
		}

		button.UpdateColor(true, true);
	}

	void OnPress(bool isPressed)
	{
		if (false == isPressed)
		{
			m_dragInProgress = false;
		}
	}
}
