/*
 * Validates the row's answer when its input field loses selection.
 */
using UnityEngine;

public class CategoryWidgetInput : MonoBehaviour
{
    public UIInput m_inputField;
    public CategoryWidget m_categoryWidget;

    private void OnSelect(bool isSelected)
    {
        if (!isSelected)
        {
            m_categoryWidget.ValidateAnswer();
        }
    }
}
