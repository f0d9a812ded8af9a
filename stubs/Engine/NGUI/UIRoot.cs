// Stand-in for NGUI 2.x's UIRoot (NGUI is not here): the UI's height in units, which ResolutionSetup reads
// and resets for the screen. It starts at 480, the height the game's layout comments assume.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 480;
}
