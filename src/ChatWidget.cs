/*
 * Base for stacked chat rows. The defaults give a zero bottom edge, the TimeStamp type and zero
 * spacing until a subclass overrides them.
 */
using UnityEngine;

public class ChatWidget : MonoBehaviour
{
    public enum WidgetType
    {
        TimeStamp,
        Name,
        Message
    }

    public float m_topPadding;
    public float m_bottomPadding;

    public virtual float GetBottomEdge() { return 0.0f; }
    public virtual WidgetType GetWidgetType() { return WidgetType.TimeStamp; }
    public virtual float GetSpacing(ChatWidget previousWidget) { return 0.0f; }
}
