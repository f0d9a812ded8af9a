// Stand-in for NGUI 2.x's UIInput (NGUI is not here): a text field with no keyboard. The host types by
// setting text. The field shows its text in its label (the label field, else the first UILabel on it or
// under it), or defaultText while empty and not selected. Setting selected to true makes it
// UICamera.selectedObject (which sends OnSelect(true)); setting it to false sends OnSelect(false) to its
// object's scripts, as a tap elsewhere would, whether or not it was selected. A disabled field leaves its
// label alone when selected or deselected.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	[SerializeField] private string mText = string.Empty;
	[SerializeField] private string mDefaultText = string.Empty;
	private bool mDeselecting;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? string.Empty;
			UpdateLabel(selected);
		}
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? string.Empty;
			UpdateLabel(selected);
		}
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value)
			{
				UICamera.selectedObject = gameObject;
			}
			else if (UICamera.selectedObject == gameObject)
			{
				UICamera.selectedObject = null;
			}
			else if (!mDeselecting)
			{
				mDeselecting = true;
				UICamera.Notify(gameObject, "OnSelect", false);
				mDeselecting = false;
			}
		}
	}

	void OnSelect(bool isSelected)
	{
		if (enabled)
		{
			UpdateLabel(isSelected);
		}
	}

	private void UpdateLabel(bool isSelected)
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (label != null)
		{
			label.text = (mText.Length == 0 && !isSelected) ? mDefaultText : mText;
		}
	}
}
