// Stand-in for NGUI 2.x's UIAtlas (NGUI is not here): ResolutionSetup points each reference atlas at the
// SD/HD/UD atlas for the screen through replacement. There are no sprites to hold.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] private UIAtlas mReplacement;

	// An atlas never replaces itself.
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}
