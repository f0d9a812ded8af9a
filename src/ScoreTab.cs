/*
 * Holds a tab's score label, background and challenge icon, and shifts the icon sideways by adding
 * an offset to its local x.
 */
using UnityEngine;

public class ScoreTab : MonoBehaviour {
    public UILabel m_scoreLabel;
    public UISlicedSprite m_backgroundSprite;
    public Transform m_challengeIcon;

    public void MoveChallengeIcon(float xMovement) {
        Vector3 position = m_challengeIcon.localPosition;
        position.x += xMovement;
        m_challengeIcon.localPosition = position;
    }
}
