using UnityEngine;

/// <summary>
/// Helper script for the total button that shows either the unset labels or the
/// labels with the calculated totals for the player and the opponent.
/// </summary>
public class TotalButton : MonoBehaviour
{
    public UILabel m_youUnsetLabel;
    public UILabel m_themUnsetLabel;
    public UILabel m_youLabel;   
    public UILabel m_themLabel;
    
    /// <summary>
    /// Sets the total button to be in its "enabled" state, i.e. the total has been calculated
    /// and its value will be displayed.
    /// </summary>
    /// <param name='enabled'>Determines if to set the widget into its "enabled" state.</param>
    public void SetTotalEnabled(bool enabled)
    {
        m_youUnsetLabel.gameObject.SetActiveRecursively(!enabled);
        m_themUnsetLabel.gameObject.SetActiveRecursively(!enabled);
        m_youLabel.gameObject.SetActiveRecursively(enabled);
        m_themLabel.gameObject.SetActiveRecursively(enabled);
    }
}
