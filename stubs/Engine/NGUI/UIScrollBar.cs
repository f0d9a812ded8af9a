// Stand-in for NGUI 2.x's UIScrollBar (NGUI is not here): the object that holds the game's
// ScrollBarPositioning, which sizes the bar's track (the background sprite) and asks the bar to update.
// There is no thumb to redraw, so ForceUpdate does nothing.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public UISprite background;

	public void ForceUpdate()
	{
	}
}
