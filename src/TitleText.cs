using UnityEngine;

/// <summary>
/// NGUI Label widget that displays a title for a given header.
/// </summary>
public class TitleText : MonoBehaviour
{	
    public UILabel m_oneLineLabel;
    public UILabel m_twoLineLabelTop;
    public UILabel m_twoLineLabelBottom;
    
    /// <summary>
    /// Sets the title text to a string displayed on one line.
    /// </summary>
    /// <param name='str'>The title text.</param>
    public void SetText(string str)
    {
        m_oneLineLabel.text = str;
        m_oneLineLabel.enabled = true;
        m_twoLineLabelTop.enabled = false;
        m_twoLineLabelBottom.enabled = false;
    }
    
	/// <summary>
	/// Sets the text to a string that spans across two lines.
	/// </summary>
	/// <param name='str1'>Title text on top line.</param>
	/// <param name='str2'>Title text on bottom line.</param>
    public void SetText(string str1, string str2)
    {
        m_twoLineLabelTop.text = str1;
        m_twoLineLabelBottom.text = str2;
        m_oneLineLabel.enabled = false;
        m_twoLineLabelTop.enabled = true;
        m_twoLineLabelBottom.enabled = true;
    }
}
