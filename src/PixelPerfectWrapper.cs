/*
 * Calls MakePixelPerfect on every listed UIWidget, either on demand or once in Start when
 * m_automatic is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class PixelPerfectWrapper : MonoBehaviour 
{
	public bool m_automatic;
	public List<UIWidget> m_uiWidgets;

	void Start() 
	{
		if (m_automatic)
		{
			MakePixelPerfect();	
		}
	}
	
	public void MakePixelPerfect()
	{
		for (int i = 0, count = m_uiWidgets.Count; i < count; ++i)
		{
			m_uiWidgets[i].MakePixelPerfect();	
		}
	}
}
