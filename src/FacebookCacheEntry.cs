/*
 * Holds one user's cached display name, picture URL and downloaded texture.
 */
using UnityEngine;

public class FacebookCacheEntry
{
	public string m_displayName;

	public string m_profilePictureURL;

	public Texture2D m_profilePictureTexture;
	
	public FacebookCacheEntry()
	{
	}
}
