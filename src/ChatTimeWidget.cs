/*
 * Shows a message time in local time as full month, day, year, hour and minute, followed by the
 * AM/PM marker in lowercase. Its measured height sets the bottom edge, and the gap below it
 * depends on whether a message or a name follows.
 */
using UnityEngine;

public class ChatTimeWidget : ChatWidget
{
    public UILabel m_label;
    public float m_messageSpacing;
    public float m_nameSpacing;

    private float m_widgetHeight;

    public void Initialize(long timeStampMillis)
    {
        System.DateTime dateTime = FCUtility.UnixTimeToDateTime(timeStampMillis).ToLocalTime();
        m_label.text = dateTime.ToString("MMMM d, yyyy - h:mm") + dateTime.ToString("tt").ToLower();

        Vector2 labelSize = FCGUI.GetWidgetSize(m_label);
        m_widgetHeight = labelSize.y;
    }

    public override float GetBottomEdge()
    {
        return transform.localPosition.y - m_widgetHeight;
    }

    public override WidgetType GetWidgetType()
    {
        return WidgetType.TimeStamp;
    }

    public override float GetSpacing(ChatWidget widget)
    {
        WidgetType widgetType = widget.GetWidgetType();
        if (widgetType == WidgetType.Message)
        {
            return m_messageSpacing;
        } else
        {
            return m_nameSpacing;
        }
    }
}
