/*
 * A UIButton variant that, in addition to tweening its own target colour on press and hover, sets
 * a delay on a second TweenColor: 0.2 seconds when pressed or hovered and zero when released or
 * left. Pausing the application snaps the target back to its base colour in 0.05 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(TweenColor))]
public class ShareButton : UIButton
{
  public TweenColor m_shareTweenColor;
  
  //------------------------------------------------------------------------------
  protected override void OnPress(bool isPressed)
  {
    if (base.enabled)
    {
      m_shareTweenColor.delay = isPressed ? 0.2f : 0f;
      TweenColor.Begin(tweenTarget, duration, isPressed ? base.pressed : (UICamera.IsHighlighted(base.gameObject) ? base.hover : mColor));
    }
  }
  //------------------------------------------------------------------------------
  protected override void OnHover(bool isOver)
  {
    if (base.enabled)
    {
      m_shareTweenColor.delay = isOver ? 0.2f : 0f;
      TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
      mHighlighted = isOver;
    }
  }
  //------------------------------------------------------------------------------
  protected void OnApplicationPause(bool isPaused)
  {
    if (isPaused && base.enabled)
    {
      TweenColor.Begin(tweenTarget, 0.05f, mColor);
    }
  }
}
