/*
 * Animates the header's height by stretching a gradient sprite, moving a border sprite and
 * shifting attached transforms by the same amounts. It also cross-fades groups of objects. The
 * height animation measures its change from m_currentHeight, the last height it finished at. Fades
 * keep a list of active groups: groups named in a fade stay shown or fade in, and every other
 * active group fades out and is deactivated.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
    
public class HeaderPanel : MonoBehaviour
{
    public Transform[] m_attachedTransforms;
    
    public UISlicedSprite m_gradientSprite;
    public UISlicedSprite m_borderSprite;

    public float m_defaultAnimationDuration = 0.2f;
    public float m_defaultFadeDuration = 0.2f;

    /// <summary>
    /// Cleared by the first FadeTransition call, which makes that first fade instant.
    /// </summary>
    private bool m_firstFade = true;
    
    /// <summary>
    /// Measured from the widget bounds in Awake and updated only when a height animation finishes.
    /// </summary>
    private float m_currentHeight;
    
    private List<FadeGroup> m_activeFadeGroups;

    public class Sizes
    {
        public const float Small = 68.0f;
        public const float GameList = 86.0f;

        public const float Medium = 88.0f;
        public const float MediumWithMultipliers = 100.0f;

        public const float Large = 94.0f;
        public const float LargeWithMultipliers = 108.0f;
    }

    private void Awake()
    {
        m_currentHeight = NGUIMath.CalculateRelativeWidgetBounds(this.transform).size.y;
        // Forces the header to the GameList height at once, with zero duration.
        SetPanelHeight(Sizes.GameList, 0.0f, true);
        
        m_activeFadeGroups = new List<FadeGroup>();
    }
    
    public void SetGradientEnabled(bool enabled)
    {
        m_gradientSprite.enabled = enabled;
    }
    
    //===========================
    //SetPanelHeight Animation Functions
    public void SetPanelHeight(float panelHeight)
    {
        SetPanelHeight(panelHeight, m_defaultAnimationDuration, false);
    }
    
    public void SetPanelHeight(float panelHeight, float duration, bool forceUpdate)
    {
        StartCoroutine(SetPanelHeightCoroutine(panelHeight, duration, forceUpdate));
    }
    
    IEnumerator SetPanelHeightCoroutine(float panelHeight, float duration, bool forceUpdate)
    {
        float difference = panelHeight - m_currentHeight;
        // Changes of one unit or less are skipped unless forced.
        if(!forceUpdate && Mathf.Abs(difference) <= 1.0f)
        {
            yield break;
        }
        // Units per second; going from 68 to 86 over 0.2 seconds moves 90 units per second,
        // applied as speed times each frame's delta.
        float speed = difference / duration;
        float elapsedTime = 0.0f;
        
        Transform gradientTransform = m_gradientSprite.transform;
        Transform borderTransform = m_borderSprite.transform;
        
        Vector3 gradientScale = gradientTransform.localScale;
        Vector3 borderPosition = borderTransform.localPosition;
        
        Vector3 endGradientScale = gradientScale + new Vector3(0, difference, 0);
        Vector3 endBorderPosition = borderPosition - new Vector3(0, difference, 0);
        
        // Movement starts one frame later. With zero duration the loop never runs and the final
        // values below are applied directly.
        yield return 0;
        elapsedTime += Time.deltaTime;
        
        while(elapsedTime < duration)
        {
            float movement = speed * Time.deltaTime;
            gradientScale.y += movement;
            borderPosition.y -= movement;
            gradientTransform.localScale = gradientScale;
            borderTransform.localPosition = borderPosition;
            MoveAttachedTransforms(movement);
            
            yield return 0;
            elapsedTime += Time.deltaTime;
        }
        
        //Ensure objects end up in the proper place
        float borderDelta = Mathf.Round(borderTransform.localPosition.y - endBorderPosition.y);
        gradientTransform.localScale = endGradientScale;
        borderTransform.localPosition = endBorderPosition;
        MoveAttachedTransforms(borderDelta);
        
        // Set only at the end, so an animation started during another one measures its change from
        // the older height.
        m_currentHeight = panelHeight;
    }
    
    /// <summary>
    /// A positive delta lowers every attached transform, matching the border's movement.
    /// </summary>
    private void MoveAttachedTransforms(float yDelta)
    {
        if(null == m_attachedTransforms)
        {
            return;
        }

        for(int i = 0, count = m_attachedTransforms.Length; i < count; ++i)
        {
            Transform transform = m_attachedTransforms[i];
            Vector3 localPosition = transform.localPosition;
            localPosition.y -= yDelta;
            transform.localPosition = localPosition;
        }
    }
    
    //===========================
    //Fade Animation Functions
    
    public void FadeTransition(FadeGroup[] fadeGroups)
    {
        FadeTransition(fadeGroups, m_defaultFadeDuration);
    }
    
    public void FadeTransition(FadeGroup[] fadeGroups, float duration)
    {
		// NGUI BUG WORKAROUND: when the first fade is to 100% alpha it gets 75% opacity. Mostly harmless except for the
		// opaque black rectangle we used to hide panels. That's the reason for the following line.
		bool instant = m_firstFade;
		if(m_firstFade)
		{
			m_firstFade = false;
		}
		StartCoroutine(FadeTransitionCoroutine(fadeGroups, duration, instant));
    }
	
	public void AddActiveFadeGroup(FadeGroup group)
	{
		// Registers a group as active without fading it, so the next fade that doesn't name it
		// will fade it out.
		if(!m_activeFadeGroups.Contains(group))
		{
			m_activeFadeGroups.Add(group);
		}
	}
    
    IEnumerator FadeTransitionCoroutine(FadeGroup[] fadeGroups, float duration, bool instant)
    {
        if(instant)
        {
            // An instant fade has zero duration; it skips the frame wait and the loop and applies
            // the final alphas in the same frame.
            duration = 0.0f;
        }
        // Each fade keeps its own lists, so a fade started while another runs leaves that one's alone.
        List<FadeGroup> fadeInGroups = new List<FadeGroup>();
        List<FadeGroup> fadeOutGroups = new List<FadeGroup>(m_activeFadeGroups);
        
        for(int i = 0, limit = fadeGroups.Length; i < limit; ++i)
        {
            FadeGroup group = fadeGroups[i];
            // Groups that were already active or visible are kept as they are and left out of the
            // fade-out.
            if(fadeOutGroups.Contains(group))
            {
                //We started out active, it can stay active
                //But we shouldn't fade it out
                fadeOutGroups.Remove(group);
                continue;
            }
            
            if(group.gameObject.active)
            {
                //Already active, so it doesn't need to fade in
                fadeOutGroups.Remove(group);
                continue;
            }
            
            //Finally, actually doing something
            group.gameObject.SetActiveRecursively(true);
            group.SetAlpha(0.0f);
            fadeInGroups.Add(group);
        }
        
        // Alpha per second; the default 0.2-second fade changes alpha by 5 per second.
        float speed = 1.0f / duration;
        float elapsedTime = 0.0f;
        
        int numFadeInGroups = fadeInGroups.Count;
        int numFadeOutGroups = fadeOutGroups.Count;
        if(!instant)
        {
            yield return 0;
        }
        elapsedTime += Time.deltaTime;
        
        while(elapsedTime < duration)
        {
            float delta = speed * Time.deltaTime;
            
            for(int i = 0; i < numFadeInGroups; ++i)
            {
                fadeInGroups[i].AddAlpha(delta);
            }
            for(int i = 0; i < numFadeOutGroups; ++i)
            {
                fadeOutGroups[i].AddAlpha(-delta);
            }
            
            yield return 0;
            elapsedTime += Time.deltaTime;
        }
        
        // Fade-in groups end fully opaque and become active; fade-out groups end transparent,
        // deactivated and no longer active.
        for(int i = 0; i < numFadeInGroups; ++i)
        {
            FadeGroup group = fadeInGroups[i];
            group.SetAlpha(1.0f);
            m_activeFadeGroups.Add(group);
        }
        
        for(int i = 0; i < numFadeOutGroups; ++i)
        {
            FadeGroup group = fadeOutGroups[i];
			group.SetAlpha(0.0f);
            fadeOutGroups[i].gameObject.SetActiveRecursively(false);
            m_activeFadeGroups.Remove(group);
        }
    }
}
