using UnityEngine;

/// <summary>
/// NGUI Label to display how many tokens the user currently has.
/// </summary>
public class TokenCount : MonoBehaviour
{
    public UILabel m_label;
    public Transform m_tokensTransform;
    public bool m_center;
    
    /// <summary>
    /// Updates the label text with the latest number of tokens that the user has from SocialCoreManager.
    /// </summary>
    void OnEnable()
    {
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        
        // account for scenes without SocialCoreManager loaded
        if(null != socialCore)
        {
            socialCore.RegisterGameTokensUpdatedCallback(OnGameTokensUpdated);
            m_label.text = string.Empty + socialCore.GetGameTokens();
        }
        
        if(m_center)
        {
            CenterTokens();
        }
    }
    
    void OnDisable()
    {
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        
        // account for scenes without SocialCoreManager loaded
        if(null != socialCore)
        {
            socialCore.UnregisterGameTokensUpdatedCallback(OnGameTokensUpdated);
        }
    }
    
    private void OnGameTokensUpdated(int numTokens)
    {
        m_label.text = string.Empty + numTokens;
        if(m_center)
        {
            CenterTokens();
        }
    }
    
    /// <summary>
    /// Centers the token image and count so that they appear in the center of the field.
    /// </summary>
    private void CenterTokens()
    {
        if(null == m_tokensTransform)
        {
            return;
        }
        
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(m_tokensTransform);
        
        float width = b.size.x;
        
        Vector3 pos = m_tokensTransform.localPosition;
        pos.x = Mathf.Round(-width / 2);
        
        m_tokensTransform.localPosition = pos;           
    }
}
