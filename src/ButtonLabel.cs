/*
 * Holds an inspector-assigned reference to a button's label and has no behavior of its own.
 */
using UnityEngine;

public class ButtonLabel : MonoBehaviour
{
	public UILabel m_buttonLabel;
}
