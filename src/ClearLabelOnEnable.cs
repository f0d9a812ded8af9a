/*
 * Blanks the assigned label every time this object becomes enabled.
 */
using UnityEngine;

public class ClearLabelOnEnable : MonoBehaviour 
{
  public UILabel m_label;

  void OnEnable()
  {
    m_label.text = string.Empty;
  }
}
