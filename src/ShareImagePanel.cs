/*
 * Lets the user share the image at ImagePath to Twitter or Facebook through the platform share
 * sheets. On initialization each button is checked once for sheet support; an unsupported one is
 * disabled and its label replaced with a requirement message in m_disabledTextColor, while a
 * supported one is left as it is. Each click then checks whether an account is available and shows
 * a setup alert instead of the sheet when it is not.
 */
using UnityEngine;

public class ShareImagePanel : TransitionPanel
{
  //------------------------------------------------------------------------------
  // member data
  private string m_imagePath;
  public UIButton m_twitterButton;
  public UILabel m_twitterLabel;
  public UIButton m_facebookButton;
  public UILabel m_facebookLabel;
  public Color m_disabledTextColor;
  //------------------------------------------------------------------------------
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }
  //------------------------------------------------------------------------------
  protected override void OnPanelInitialized()
  {
    SetTwitterButtonStatus(FCSharingManager.IsTweetSheetSupported());
    SetFacebookButtonStatus(FCSharingManager.IsShareSheetSupported());
  }
  //------------------------------------------------------------------------
  public string ImagePath
  {
    get { return m_imagePath; }
    set { m_imagePath = value; }
  }
  //------------------------------------------------------------------------
  private void SetTwitterButtonStatus(bool isEnabled)
  {
    // When the sheet is supported nothing changes; only the unsupported case alters the button,
    // and nothing in this panel turns it back on.
    if(true == isEnabled)
    {
      return;
    }
    
    // disable the button
    m_twitterButton.isEnabled = false;
    m_twitterLabel.text = "Requires iOS 5.0 or higher";
    m_twitterLabel.color = m_disabledTextColor;
  }
  //------------------------------------------------------------------------
  private void  SetFacebookButtonStatus(bool isEnabled)
  {
    if(true == isEnabled)
    {
      return;
    }
    
    // disable the button
    m_facebookButton.isEnabled = false;
    m_facebookLabel.text = "Requires iOS 6.0 or higher";
    m_facebookLabel.color = m_disabledTextColor;
  }
  //------------------------------------------------------------------------
  public void OnTwitterButtonClicked()
  {
    // Support was checked once at initialization, but availability is checked on each click, since
    // the alert asks the user to add an account on the device.
    if(false == FCSharingManager.IsTweetSheetAvailable())
    {
      FCUtility.ShowAlert("Twitter Setup",
        "Please add a Twitter account by going to Settings > Twitter on your device.",
        "Ok");
      return;
    }
    
    FCSharingManager.ShowTweetSheet(null, m_imagePath, null);
  }
  //------------------------------------------------------------------------
  public void OnFacebookButtonClicked()
  {
    if(false == FCSharingManager.IsShareSheetAvailable())
    {
      FCUtility.ShowAlert("Facebook Setup",
        "Please add a Facebook account by going to Settings > Facebook on your device.",
        "Ok");
      return;
    }
    
    FCSharingManager.ShowShareSheet(null, m_imagePath, null);
  }
}
