/*
 * Widens the input's background, touch collider and label wrap width by the same amount, rounding
 * it to whole units for the label.
 */
using UnityEngine;

public class ChatInputField : MonoBehaviour
{
    public BoxCollider m_collider;
    public UISlicedSprite m_backgroundSprite;
    public UILabel m_label;

    public void Expand(float expansion)
    {
        FCGUI.ExpandWidgetHorizontally(m_backgroundSprite, expansion, false);
        FCGUI.ExpandBoxColliderHorizontally(m_collider, expansion);
        m_label.lineWidth += Mathf.RoundToInt(expansion);
    }
}
