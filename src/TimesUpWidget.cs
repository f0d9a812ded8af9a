using UnityEngine;
using System.Collections;

/// <summary>
/// An animated widget that relays that the game has ended, that the times is up.
/// The widget is responsible for animating its elements (sliding in the label, pulsating it, etc.)
/// </summary>
public class TimesUpWidget : MonoBehaviour
{
    private bool m_isShowing;

    public UILabel m_label;
    public UISlicedSprite m_backgroundSprite;
    public Color m_defaultBackgroundColor;
    public SpringPosition m_springPosition;
    
    // Leaving the panel stops the show and hide coroutines, so the widget is no longer showing.
    private void OnDisable()
    {
        m_isShowing = false;
    }

    /// <summary>
    /// Ignored while already showing. StopAllCoroutines cancels any fade-out still running from
    /// Hide.
    /// </summary>
    public void Show()
    {
        if(m_isShowing)
        {
            return;
        }
        
        StopAllCoroutines();

        m_isShowing = true;

        // position label off-screen and ensure full alpha
        m_label.enabled = false;
        // The spring is held off while the label sits at x = screen width, so it cannot move the
        // label during the background fade.
        m_springPosition.enabled = false;
        Vector3 pos = m_label.transform.localPosition;
        pos.x = FCGUI.ScreenWidth;
        m_label.transform.localPosition = pos;
        m_label.alpha = 1f;
        
        m_label.gameObject.SetActiveRecursively(true);
        
        // start the background fully transparent
        m_backgroundSprite.alpha = 0f;
        
        m_backgroundSprite.gameObject.SetActiveRecursively(true);

        StartCoroutine(ShowCoroutine());
    }

    /// <summary>
    /// Animatees the elements of the widget into position.
    /// </summary>    
    private IEnumerator ShowCoroutine()
    {
        float duration = 1.5f;
        float startAlpha = m_backgroundSprite.alpha;
        float targetAlpha = m_defaultBackgroundColor.a;
        
        // Next frame so position changes take effect
        yield return 0;

        // Fade in and slide
        float elapsedTime = Time.deltaTime;
        while(elapsedTime < duration)
        {
            // The t value can slightly exceed 1 only on the final assignment, which sets
            // targetAlpha exactly.
            m_backgroundSprite.alpha = Mathf.Lerp(startAlpha, targetAlpha, elapsedTime / duration);
            yield return 0;
            elapsedTime += Time.deltaTime;
        }
        
        m_backgroundSprite.alpha = targetAlpha;
        m_label.enabled = true;
        m_springPosition.enabled = true;

        yield return new WaitForSeconds(5f);
        
        Hide();
    }
    
    /// <summary>
    /// Clears m_isShowing before fading, so Show can interrupt the fade-out and restart.
    /// </summary>
    public void Hide()
    {
        if(!m_isShowing)
        {
            return;
        }

        m_isShowing = false;
        
        StopAllCoroutines();

        StartCoroutine(HideCoroutine());
    }
    
    /// <summary>
    /// Fades both elements from their current alphas to zero over 1 s, then deactivates them.
    /// </summary>
    private IEnumerator HideCoroutine()
    {
        float duration = 1f;
        float backgroundStartAlpha = m_backgroundSprite.alpha;
        float labelStartAlpha = m_label.alpha;
        float targetAlpha = 0f;
        
        // Next frame so position changes take effect
        yield return 0;
        
        // Fade out
        float elapsedTime = Time.deltaTime;
        while(elapsedTime < duration)
        {
            float t = elapsedTime / duration;
            m_backgroundSprite.alpha = Mathf.Lerp(backgroundStartAlpha, targetAlpha, t);
            m_label.alpha = Mathf.Lerp(labelStartAlpha, targetAlpha, t);
            yield return 0;
            elapsedTime += Time.deltaTime;
        }
        
        m_backgroundSprite.alpha = targetAlpha;
        m_label.alpha = targetAlpha;
        m_springPosition.enabled = false;
        
        m_backgroundSprite.gameObject.SetActiveRecursively(false);
        m_label.gameObject.SetActiveRecursively(false);
    }
}
