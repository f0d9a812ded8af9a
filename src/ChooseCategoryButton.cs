/*
 * Works as one category toggle. Initialize shows either a lock or a checkbox. A click on a locked
 * item moves forward to the shop; a click on an unlocked item flips the selection and its
 * checkmark. The background sprite is visible only while the button is pressed.
 */
using UnityEngine;

public class ChooseCategoryButton : MonoBehaviour 
{
  bool m_isLocked;

  public TransitionManager m_transitionManager;

  public int m_itemId;
  public bool m_selected;

  public Transform m_lock;
  public Transform m_checkbox;

  public UISprite m_checkmark;
  public ShopPanel m_shopPanel;
  
  public UISlicedSprite m_backgroundSprite;

  public void Initialize(bool locked, bool selected)
  {
    if (locked)
    {
      m_isLocked = true;
      // A locked item can never stay selected, even if it was listed as selected.
      m_selected = false;

      m_lock.gameObject.SetActiveRecursively(true);
      m_checkbox.gameObject.SetActiveRecursively(false);
    }
    else
    {
      m_isLocked = false;
      m_selected = selected;
      
      m_lock.gameObject.SetActiveRecursively(false);
      m_checkbox.gameObject.SetActiveRecursively(true);

      m_checkmark.enabled = selected;
    }
  }

  void OnClick()
  {
    if (m_isLocked)
    {
      m_transitionManager.TransitionForward(m_shopPanel);
    }
    else
    {
      m_selected = !m_selected;
      m_checkmark.enabled = m_selected;
    }
  }
  
  void OnPress(bool isPressed)
  {
    SetBackgroundEnabled(isPressed);
  }

  void SetBackgroundEnabled(bool enabled)
  {
    m_backgroundSprite.enabled = enabled;
  }
}
