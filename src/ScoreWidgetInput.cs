using UnityEngine;

/// <summary>
/// This class is to be attached to a score widget. It is used to enable the select/deselect
/// behavior of such widget.
/// </summary>
public class ScoreWidgetInput : MonoBehaviour
{
    private bool m_draggedDuringSelect;

    public UIInput m_inputField;
        
    /// <summary>
    /// Each new press clears the drag flag, so one earlier drag does not block later taps.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_draggedDuringSelect = false;
        }
    }

    private void OnClick()
    {
        // A drag during the press means the user was scrolling, so the input is not selected.
        if (false == m_draggedDuringSelect && false == m_inputField.selected)
        {
            m_inputField.selected = true;
        }
    }

    private void OnDrag()
    {
        if (m_draggedDuringSelect)
        {
            return;
        }

        m_draggedDuringSelect = true;
    }
}
