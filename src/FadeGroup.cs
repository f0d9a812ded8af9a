using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of widgets the header fades in and out as one (HeaderPanel.FadeTransition). The group's
/// alpha scales every widget under it, each from the alpha it was designed with, so a widget drawn
/// half transparent stays half as bright as the rest.
/// </summary>
public class FadeGroup : MonoBehaviour
{
	#region Member Data

	private float m_alpha = 1.0f;
	// Each widget's own alpha, taken the first time the group sees it.
	private Dictionary<UIWidget, float> m_baseAlphas = new Dictionary<UIWidget, float>();

	#endregion

	#region Public Methods

	/// <summary>
	/// Sets the group's alpha, clamped to 0..1.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		m_alpha = Mathf.Clamp01(alpha);
		ApplyAlpha();
	}

	/// <summary>
	/// Adds to the group's alpha (a negative amount fades out), clamped to 0..1.
	/// </summary>
	public void AddAlpha(float delta)
	{
		SetAlpha(m_alpha + delta);
	}

	#endregion

	#region Private Methods

	private void ApplyAlpha()
	{
		// Widgets are looked up each time, inactive ones included, since a header group's contents
		// can change while it is hidden.
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		for (int i = 0, count = widgets.Length; i < count; ++i)
		{
			UIWidget widget = widgets[i];
			float baseAlpha;
			if (!m_baseAlphas.TryGetValue(widget, out baseAlpha))
			{
				baseAlpha = widget.alpha;
				m_baseAlphas[widget] = baseAlpha;
			}
			widget.alpha = baseAlpha * m_alpha;
		}
	}

	#endregion
}
