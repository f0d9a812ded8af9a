// Stand-in for NGUI 2.x's UIDragPanelContents (NGUI is not here): marks a touch area whose drags would
// scroll draggablePanel. It only keeps the reference.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
