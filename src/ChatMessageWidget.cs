/*
 * A chat bubble. Initialize wraps the message at the given width, sizes the background sprite to
 * the label's scaled size plus padding, and places the label inside that padding. Both are
 * anchored top-left for the local player and top-right otherwise. The stored height drives
 * GetBottomEdge, which ChatPanel uses to stack the next widget below this one. GetSpacing chooses
 * the gap from the type of the widget that comes next.
 */
using UnityEngine;

public class ChatMessageWidget : ChatWidget
{
    public UILabel m_label;
    public UISlicedSprite m_backgroundSprite;
    public float m_backgroundPaddingTop;
    public float m_backgroundPaddingBottom;
    public float m_backgroundPaddingLeft;
    public float m_backgroundPaddingRight;
    public float m_messageSpacing;
    public float m_timeStampSpacing;
    public float m_nameSpacing;

    public string m_playerId;
    public long m_timeStamp;
    public string m_message;
    private float m_widgetHeight;

    public void Initialize(string playerId, bool isLocalPlayer, long timeStamp, string message, int maxLineWidth)
    {
        m_playerId = playerId;
        m_timeStamp = timeStamp;
        m_message = message;

        if (isLocalPlayer)
        {
            m_label.pivot = UIWidget.Pivot.TopLeft;
            m_backgroundSprite.pivot = UIWidget.Pivot.TopLeft;
        }
        else
        {
            m_label.pivot = UIWidget.Pivot.TopRight;
            m_backgroundSprite.pivot = UIWidget.Pivot.TopRight;
        }

        m_label.lineWidth = maxLineWidth;
        m_label.text = message;

        // The size is read only after the text is set, so it reflects the wrapped lines;
        // multiplying by the label's scale turns it into parent units. For example, (10, 2) at
        // scale 16 becomes (160, 32).
        Vector2 labelSize = m_label.actualRelativeSize;
        Vector3 labelScale = m_label.cachedTransform.localScale;
        Vector2 scaledLabelSize = new Vector2(labelSize.x * labelScale.x, labelSize.y * labelScale.y);

        Vector3 backgroundSpriteScale = m_backgroundSprite.transform.localScale;
        // The sprite's local scale serves as its size. With 8 units of padding on each side and a
        // label of (160, 32), the background becomes (176, 48).
        backgroundSpriteScale.x = m_backgroundPaddingLeft + m_backgroundPaddingRight + scaledLabelSize.x;
        backgroundSpriteScale.y = m_backgroundPaddingTop + m_backgroundPaddingBottom + scaledLabelSize.y;
        m_backgroundSprite.transform.localScale = backgroundSpriteScale;

        Vector3 labelPosition = m_label.transform.localPosition;
        // The offset's sign follows the pivot: a top-left label moves right by the left padding,
        // and a top-right label moves left by the right padding. In both cases it moves down by
        // the top padding.
        labelPosition.x = (m_label.pivot == UIWidget.Pivot.TopLeft) ?
            m_backgroundPaddingLeft : -m_backgroundPaddingRight;
        labelPosition.y = -m_backgroundPaddingTop;
        m_label.transform.localPosition = labelPosition;

        // The height includes both vertical paddings, so the bottom edge is the background's
        // bottom.
        m_widgetHeight = backgroundSpriteScale.y;
    }

    /// <summary>
    /// Y grows upward, so a widget whose top is at -50 with height 48 has its bottom at -98.
    /// </summary>
    public override float GetBottomEdge()
    {
        return transform.localPosition.y - m_widgetHeight;
    }

    public override WidgetType GetWidgetType() {
        return WidgetType.Message;
    }

    public override float GetSpacing(ChatWidget widget)
    {
        WidgetType widgetType = widget.GetWidgetType();
        if (widgetType == WidgetType.Message)
        {
            return m_messageSpacing;
        }
        else if (widgetType == WidgetType.TimeStamp)
        {
            return m_timeStampSpacing;
        }
        else
        {
            return m_nameSpacing;
        }
    }
}
