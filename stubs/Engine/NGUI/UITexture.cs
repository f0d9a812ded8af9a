// Stand-in for NGUI 2.x's UITexture (NGUI is not here): a widget showing one texture (the game's profile
// pictures). It keeps the texture it is given and draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
