// Stand-in for NGUI 2.x's UIFont (NGUI is not here): ResolutionSetup points each reference font at the
// SD/HD/UD font for the screen through replacement. There are no glyphs to hold.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] private UIFont mReplacement;

	// A font never replaces itself.
	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}
