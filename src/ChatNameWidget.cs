/*
 * Shows the sender's name, colored and anchored left for the local player and right for others.
 * Its height is measured after the text is set and gives the bottom edge used for stacking.
 * Whatever widget follows gets m_messageSpacing.
 */
using UnityEngine;

public class ChatNameWidget : ChatWidget
{
    public UILabel m_label;
    public Color m_hostColor;
    public Color m_opponentColor;
    public float m_messageSpacing;

    private float m_widgetHeight;

    public void Initialize(string playerId, string name, bool isLocalPlayer, int maxLineWidth)
    {
        if (isLocalPlayer)
        {
            m_label.pivot = UIWidget.Pivot.TopLeft;
            m_label.color = m_hostColor;
        }
        else
        {
            m_label.pivot = UIWidget.Pivot.TopRight;
            m_label.color = m_opponentColor;
        }

        m_label.lineWidth = maxLineWidth;
        m_label.text = name;

        Vector2 labelSize = FCGUI.GetWidgetSize(m_label);
        m_widgetHeight = labelSize.y;
    }

    public override float GetBottomEdge()
    {
        return transform.localPosition.y - m_widgetHeight;
    }

    public override WidgetType GetWidgetType()
    {
        return WidgetType.Name;
    }

    public override float GetSpacing(ChatWidget widget)
    {
        return m_messageSpacing;
    }
}
