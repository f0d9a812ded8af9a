/*
 * Sets the panel's clip range to the full screen width and to the height between the top and
 * bottom offsets plus padding, centered and rounded.
 */
using UnityEngine;

public class ClipPositioning : MonoBehaviour
{
  public float m_topPadding = 10f;
  public float m_bottomPadding = 10f;

  public void UpdatePosition(float topOffset, float bottomOffset)
  {
    UIPanel panel = GetComponent<UIPanel>();
    Vector4 clipRange = panel.clipRange;

    float panelWidth = FCGUI.ScreenWidth;
    
    float cx = FCGUI.ScreenLeft + panelWidth / 2f;

    float topEdge = FCGUI.ScreenTop - topOffset - m_topPadding;
    float bottomEdge = FCGUI.ScreenBottom + bottomOffset + m_bottomPadding;

    float panelHeight = topEdge - bottomEdge;
    
    // For example, ScreenTop 480, ScreenBottom -480, offsets 100 and 0, and paddings 10 give edges
    // 370 and -470, a height of 840 and a center y of -50.
    float cy = topEdge - panelHeight / 2f;

    clipRange.x = Mathf.Round(cx);
    clipRange.y = Mathf.Round(cy);
    clipRange.z = Mathf.Round(panelWidth);
    clipRange.w = Mathf.Round(panelHeight);

    panel.clipRange = clipRange;
  }
}
