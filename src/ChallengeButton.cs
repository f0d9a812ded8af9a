/*
 * Passes clicks to the score widget and switches the icon tint between its active and inactive
 * colors.
 */
using UnityEngine;

public class ChallengeButton : MonoBehaviour
{
    public ScoreWidget m_scoreWidget;
    public Color m_inactiveIconColor;
    public Color m_activeIconColor;

    public UISprite m_icon;

    public void OnClick()
    {
        m_scoreWidget.OnChallengeButtonClicked();
    }

    public void SetIconActive(bool isActive)
    {
        m_icon.color = (isActive) ? m_activeIconColor : m_inactiveIconColor;
    }
}
