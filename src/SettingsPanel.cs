/*
 * Drives the account settings screen: each time it activates it fills labels and checkboxes from
 * SocialCoreManager and PersistentData, and it turns button clicks into either forward transitions
 * to child panels or asynchronous requests. Each request (Facebook link, automatic posting, push
 * notifications) turns on the modal spinner, and its response callback turns it off before routing
 * on the SocialCoreStatus to an error panel or refreshing the UI. The UsernameUpdated,
 * EmailUpdated and PasswordUpdated flags change the flow: activation shows an "updated" marker,
 * OnTransitionFinished starts a pulsator, the pulsator-finished handlers restore the real value,
 * and deactivation stops the effects and clears the flags. The Facebook cache callback is
 * registered on activation and unregistered on deactivation.
 */
using UnityEngine;

public class SettingsPanel : TransitionPanel
{
  /// <summary>
  /// Compared against GetLoggedInAccountType(); any other value gets neither the email-only status
  /// handling in UpdateFacebookWidget nor the Facebook-only hiding in OnPanelActivated.
  /// </summary>
  private const int ACCOUNT_TYPE_EMAIL = 0;
  private const int ACCOUNT_TYPE_FB = 1;

  // Child panels
  public GameListPanel m_gameListPanel;
  /// <summary>
  /// The edit panels are prepared by the click handlers below: username and email inputs are
  /// pre-filled and password inputs emptied before each forward transition.
  /// </summary>
  public EditUsernamePanel m_editUsernamePanel;
  public EditEmailPanel m_editEmailPanel;
  public EditPasswordPanel m_editPasswordPanel;
  public SignOutPanel m_signOutPanel;
  /// <summary>
  /// Error targets chosen by the SocialCoreStatus routing in the response callbacks; timeouts and
  /// connection failures both lead to m_unableToConnectPanel.
  /// </summary>
  public UnableToConnectPanel m_unableToConnectPanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public SuggestCategoryPanel m_suggestCategoryPanel;
  public FacebookLoginFailedPanel m_facebookLoginFailedPanel;
  public FacebookReauthorizationFailedPanel m_facebookReauthorizationFailedPanel;
  public LinkedToDifferentAccountPanel m_linkedToDifferentAccountPanel;
  public FacebookTokenInvalidPanel m_facebookTokenInvalidPanel;
  public AboutCategoricalPanel m_aboutCategoricalPanel;
  
  // UI elements
  public UIPanel m_uiPanel;
  /// <summary>
  /// Re-pointed at the cached m_draggablePanel on every activation.
  /// </summary>
  public UIDragPanelContents m_dragPanelContents;
  public UIScrollBar m_scrollBar;
  public GameObject m_buttonForwardEventsTarget;
  public VerticalLayout m_layout;
  public UILabel m_usernameLabel;
  public UILabel m_emailLabel;
  public UILabel m_passwordLabel;
  public UILabel m_facebookLinkStatusLabel;
  /// <summary>
  /// Hidden only when IsNotificationsWidgetEnabled returns false.
  /// </summary>
  public Transform m_notificationsWidget;
  public Transform m_passwordWidget;
  /// <summary>
  /// Activation hides the Facebook-account widget and the email auto-post widget every time, and
  /// hides this email-account link widget only for Facebook accounts.
  /// </summary>
  public Transform m_facebookWidgetForEmailAccounts;
  public Transform m_facebookWidgetForFacebookAccounts;
  public Transform m_facebookWidgetForEmailAccountsAutoPost;
  public UIButton m_signOutButton;
  /// <summary>
  /// Checkbox state is shown by activating or deactivating these sprite GameObjects, not by a
  /// toggle value.
  /// </summary>
  public UISprite m_soundCheckSprite;
  public UISprite m_pushCheckSprite;
  public UISprite m_facebookLinkCheckSprite;
  public UISprite m_automaticPostingEmailCheckSprite;
  public UISprite m_automaticPostingFacebookCheckSprite;
  public UIButton m_automaticPostingEmailButton;
  public FCAnchor m_aboutCategoricalAnchor;
  public UILabel m_automaticPostingEmailLabel;
  public Color m_automaticPostingEnabledColor;
  public Color m_automaticPostingDisabledColor;

  /// <summary>
  /// Top padding is added to the small header height to form both the draggable panel's top bound
  /// and the layout's starting y; bottom padding becomes the bottom bound.
  /// </summary>
  public float m_topPadding;
  public float m_bottomPadding;
  
  // private members
  private UIDraggablePanel m_draggablePanel;
  /// <summary>
  /// Local copy of the persisted push setting: read on activation, used to choose register or
  /// unregister on click, and flipped only after a successful response.
  /// </summary>
  private bool m_pushNotificationsEnabled;
  /// <summary>
  /// These three flags stay set until OnPanelDeactivated clears them, so a change shows its marker
  /// and pulse for a single visit.
  /// </summary>
  private bool m_usernameUpdated = false;
  private bool m_emailUpdated = false;
  private bool m_passwordUpdated = false;

  //------------------------------------------------------------------------------
  private bool IsNotificationsWidgetEnabled()
  {
    // Returns a constant, so on every activation the push checkbox is read from storage and the
    // notifications widget stays visible.
    return true;
  }
  //------------------------------------------------------------------------------
  private bool IsPasswordWidgetEnabled()
  {
    // The widget is hidden when nobody is logged in or the account is a Facebook account; every
    // other account type, including email, keeps it.
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    if(false == socialCoreManager.IsLoggedIn())
    {
      return false;
    }
    
    int loggedInAccountType = socialCoreManager.GetLoggedInAccountType();
    if(ACCOUNT_TYPE_FB == loggedInAccountType)
    {
      // Facebook accounts should not be able to change the password from this client
      return false;
    }
    
    return true;
  }
  //------------------------------------------------------------------------------
  protected override void OnPanelInitialized()
  {
    // Setup here depends only on fixed sizes: the scroll bar is placed below the small header, and
    // the top bound is header height plus padding. Example: a header of 100 and padding of 10 give
    // a top offset of 110.
    UIDraggablePanel draggablePanelScript = m_uiPanel.GetComponent<UIDraggablePanel>();
    m_draggablePanel = draggablePanelScript;
    
    // NOTE: in future, this offset may not be constant - this assumption baked into two things:
    // 1. bottom limit of m_uiPanelDraggablePanelScript
    // 2. position of m_uiPanelMatchScrollBar;
    m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0);
    
    draggablePanelScript.boundTopOffset = HeaderPanel.Sizes.Small + m_topPadding;
    draggablePanelScript.boundBottomOffset = m_bottomPadding;
    
    // Set the positions of the items within the scrollable region so that
    // we don't have issues with anchoring the layout items to the parent container
    // i.e. the panel moving while we're also modifying the position of the child item
    System.Collections.Generic.List<LayoutItem> items = m_layout.GetLayoutItems();
    // Each item measures its own height once, before any layout pass, so UpdateLayout on
    // activation works with known heights.
    for(int item = 0, length = items.Count; item < length; ++item)
    {
      items[item].CalculateHeight();
    }
    
    Vector3 position = m_layout.transform.localPosition;
    // Puts the top of the layout just below the header and padding: with ScreenTop 480, header 100
    // and padding 10, the layout starts at y 370.
    position.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
    m_layout.transform.localPosition = position;
  }
  //------------------------------------------------------------------------------
  protected override void OnPanelActivated()
  {
    // Scrolls back to the top every time the panel is shown.
    ResetScrollPosition(m_uiPanel);
    
    m_dragPanelContents.draggablePanel = m_draggablePanel;
    
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
    // The Facebook manager may be absent, so registration is guarded; OnPanelDeactivated
    // unregisters under the same guard, keeping the callback attached only while the panel is
    // active.
    if(null != facebookManager)
    {
      facebookManager.RegisterCacheEntryCallback(OnFacebookCacheEntryUpdated);
    }
    
    // Update the username label
    if(m_usernameUpdated)
    {
      // While a flag is set the label holds a colour-tagged "updated" marker;
      // OnUsernamePulsatorFinished later replaces it with the real name.
      m_usernameLabel.text = "[29803E]updated";
    }
    else
    {
      // Otherwise the current username is shown, truncated to fit the label.
      m_usernameLabel.text = socialCoreManager.GetLoggedInUsername();
      FCUtility.TruncateLabel(m_usernameLabel);
    }
    
    // Update the email label
    if(m_emailUpdated)
    {
      m_emailLabel.text = "[29803E]updated";
    }
    else
    {
      // GetEmailDisplayText falls back to a grey prompt when no address is set.
      m_emailLabel.text = GetEmailDisplayText();
      FCUtility.TruncateLabel(m_emailLabel);
    }
    
    // Update the password label
    if(IsPasswordWidgetEnabled())
    {
      // The real password is never displayed; the label holds either the update marker or a fixed
      // row of asterisks.
      if(m_passwordUpdated)
      {
        m_passwordLabel.text = "[29803E]updated";
      }
      else
      {
        m_passwordLabel.text = "********";
      }
    }
    else
    {
      // Hidden for logged-out and Facebook accounts before UpdateLayout runs below.
      m_passwordWidget.gameObject.SetActiveRecursively(false);
    }
    
    // Update the sound checkbox
    m_soundCheckSprite.gameObject.SetActiveRecursively(PersistentData.IsSoundEnabled());
    
    // Update the push notifications checkbox
    if(IsNotificationsWidgetEnabled())
    {
      // Push state is stored per user id, so each account keeps its own setting.
      m_pushNotificationsEnabled = PersistentData.IsPushEnabled(socialCoreManager.GetLoggedInUserId());
      m_pushCheckSprite.gameObject.SetActiveRecursively(m_pushNotificationsEnabled);
    }
    else
    {
      m_notificationsWidget.gameObject.SetActiveRecursively(false);
    }
    
    int accountType = socialCoreManager.GetLoggedInAccountType();
    // Both widgets are hidden on every activation; only the email-account link widget can remain,
    // and only for accounts that are not Facebook accounts.
    m_facebookWidgetForEmailAccountsAutoPost.gameObject.SetActiveRecursively(false);
    m_facebookWidgetForFacebookAccounts.gameObject.SetActiveRecursively(false);
    
    if(ACCOUNT_TYPE_FB == accountType)
    {
      m_facebookWidgetForEmailAccounts.gameObject.SetActiveRecursively(false);
    }
    
    // Fills the link status label before the layout pass.
    UpdateFacebookWidget();
    
    // Runs after every visibility change above, so positions reflect the widgets actually shown.
    m_layout.UpdateLayout();
    
    // The anchor is updated last, after the layout has placed the items.
    m_aboutCategoricalAnchor.UpdatePosition();
  }
  //------------------------------------------------------------------------------
  protected override void OnPanelDeactivated()
  {
    // Disables any SpringPanel still animating the scroll, so it does not keep moving the content
    // after the panel is deactivated.
    SpringPanel springPanelScript = m_uiPanel.GetComponent<SpringPanel>();
    if(null != springPanelScript)
    {
      springPanelScript.enabled = false;
    }
    
    FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
    if(null != facebookManager)
    {
      facebookManager.UnregisterCacheEntryCallback(OnFacebookCacheEntryUpdated);
    }
    
    // Clear out the pulsator if it was still runnning
    if(m_usernameUpdated)
    {
      // Effects are stopped only for labels that carried a marker; the flags are then cleared so
      // the next activation shows real values.
      DeactivateUpdateEffects(m_usernameLabel.transform.parent);
    }
    if(m_emailUpdated)
    {
      DeactivateUpdateEffects(m_emailLabel.transform.parent);
    }
    if(m_passwordUpdated)
    {
      DeactivateUpdateEffects(m_passwordLabel.transform.parent);
    }
        
    m_usernameUpdated = false;
    m_emailUpdated = false;
    m_passwordUpdated = false;
  }
  //------------------------------------------------------------------------------
  protected override void OnTransitionStarting()
  {
    // Uses the same small header size that OnPanelInitialized used for the scroll bounds and
    // layout position.
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    m_titleText.SetText("settings");
  }
  //------------------------------------------------------------------------------
  protected override void OnTransitionFinished()
  {
    // Pulsing starts only after the transition ends, once activation has already put the marker
    // text in place.
    if(m_usernameUpdated)
    {
      ActivateUpdateEffects(m_usernameLabel.transform.parent);
    }
    if(m_emailUpdated)
    {
      ActivateUpdateEffects(m_emailLabel.transform.parent);
    }
    if(m_passwordUpdated)
    {
      ActivateUpdateEffects(m_passwordLabel.transform.parent);
    }
  }
  //------------------------------------------------------------------------
  public void OnEditUsernameButtonClicked()
  {
    // Clear out the default text so that we don't end up with some weirdness
    // in the input field
    m_editUsernamePanel.m_usernameInput.defaultText = string.Empty;
    
    // The input starts with the current username, so the edit panel opens on the existing value.
    m_editUsernamePanel.m_usernameInput.text = SocialCoreManager.GetInstance().GetLoggedInUsername();
    m_transitionManager.TransitionForward(m_editUsernamePanel);
  }
  //------------------------------------------------------------------------
  public void OnEditEmailButtonClicked()
  {
    // Clear out the default text so that we don't end up with some weirdness
    // in the input field
    m_editEmailPanel.m_emailInput.defaultText = string.Empty;
    
    // The address may be null or empty when none is set; GetEmailDisplayText handles that same
    // case for the label.
    m_editEmailPanel.m_emailInput.text = SocialCoreManager.GetInstance().GetLoggedInEmailAddress();
    m_transitionManager.TransitionForward(m_editEmailPanel);
  }
  //------------------------------------------------------------------------
  public void OnEditPasswordButtonClicked()
  {
    // All three fields are emptied on every open, so text typed on an earlier visit does not carry
    // over.
    m_editPasswordPanel.m_currentPasswordInput.text = string.Empty;
    m_editPasswordPanel.m_newPasswordInput.text = string.Empty;
    m_editPasswordPanel.m_newPasswordAgainInput.text = string.Empty;
    m_transitionManager.TransitionForward(m_editPasswordPanel);
  }
  //------------------------------------------------------------------------
  public void OnSignOutButtonClicked()
  {
    m_transitionManager.TransitionForward(m_signOutPanel);
  }
  //------------------------------------------------------------------------
  // Utility methods to activate / deactivate pulsators and animators on the
  // account detail labels
  private void ActivateUpdateEffects(Transform t)
  {
    // Only the Pulsator is started here; the pulsator-finished handlers below start the
    // LabelAnimator. A component that is missing is skipped.
    Pulsator pulsatorScript = t.GetComponent<Pulsator>();
    if(null != pulsatorScript)
    {
      pulsatorScript.Pulsate();
    }
  }
  //------------------------------------------------------------------------
  private void DeactivateUpdateEffects(Transform t)
  {
    // Stops both the pulsator and the animator, since either may still be running when the panel
    // leaves.
    Pulsator pulsatorScript = t.GetComponent<Pulsator>();
    if(null != pulsatorScript)
    {
      pulsatorScript.StopPulsating();
    }
    LabelAnimator labelAnimatorScript = t.GetComponent<LabelAnimator>();
    if(null != labelAnimatorScript)
    {
      labelAnimatorScript.StopAnimating();
    }
  }
  //------------------------------------------------------------------------
  public void OnUsernamePulsatorFinished()
  {
    // Replaces the "updated" marker with the real username, then starts the animator on the
    // label's parent.
    m_usernameLabel.text = SocialCoreManager.GetInstance().GetLoggedInUsername();
    FCUtility.TruncateLabel(m_usernameLabel);
    
    LabelAnimator animatorScript = m_usernameLabel.transform.parent.GetComponent<LabelAnimator>();
    if(null != animatorScript)
    {
      animatorScript.AnimateLabel();
    }
  }
  //------------------------------------------------------------------------------
  public void OnEmailPulsatorFinished()
  {
    // Same sequence for email, again falling back to the prompt text when no address is set.
    m_emailLabel.text = GetEmailDisplayText();
    FCUtility.TruncateLabel(m_emailLabel);
    
    LabelAnimator animatorScript = m_emailLabel.transform.parent.GetComponent<LabelAnimator>();
    if(null != animatorScript)
    {
      animatorScript.AnimateLabel();
    }
  }
  //------------------------------------------------------------------------------
  private string GetEmailDisplayText()
  {
    // Null and empty addresses both get the grey prompt; any other value is returned unchanged.
    string emailDisplayText = SocialCoreManager.GetInstance().GetLoggedInEmailAddress();
    
    if(string.IsNullOrEmpty(emailDisplayText))
    {
      emailDisplayText = "[999999]set your email address[-]";
    }
    
    return emailDisplayText;
  }
  //------------------------------------------------------------------------------
  public void OnPasswordPulsatorFinished()
  {
    // Password text goes back to the asterisk mask instead of the marker.
    m_passwordLabel.text = "********";
    
    LabelAnimator animatorScript = m_passwordLabel.transform.parent.GetComponent<LabelAnimator>();
    if(null != animatorScript)
    {
      animatorScript.AnimateLabel();
    }
  }
  //------------------------------------------------------------------------------
  public void OnFacebookConnectButtonClicked()
  {
    // Blocks input and shows the spinner; the login-failure branch of OnFacebookLogin and
    // OnFacebookConnectResponse turn both off again.
    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);
        
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    // When a link already exists, the click unlinks straight away with no Facebook login;
    // otherwise a Facebook login asking only for the email read permission comes first.
    if(socialCoreManager.GetFacebookLinkEnabled())
    {
      socialCoreManager.SetFacebookLink(false, null, OnFacebookConnectResponse);
    }
    else
    {
      FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
      
      string[] permissions = new string[]{ "email" };
      
      facebookManager.LoginWithReadPermissions(permissions,
                                               BuildSettings.FacebookUrlSchemeSuffix,
                                               FCFacebookManager.DEFAULT_REQUEST_TIMEOUT,
                                               OnFacebookLogin);
    }
  }
  //------------------------------------------------------------------------------
  void OnFacebookLogin(bool success, bool timedOut)
  {
    if(success)
    {
      SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
      
      // Sends the opposite of the current link state. The click handler starts a login only when
      // it finds no link, so this requests linking unless the state has changed since then.
      socialCoreManager.SetFacebookLink(!(socialCoreManager.GetFacebookLinkEnabled()),
                                        null,
                                        OnFacebookConnectResponse);
    }
    else
    {
      // A failed login and a timeout both lead to the login-failed panel, since timedOut is not
      // checked separately.
      FCGUI.SetSpinnerEnabled(false);
      FCGUI.SetModalEnabled(false, false);
      
      m_transitionManager.TransitionForward(m_facebookLoginFailedPanel);
    }
  }
  //------------------------------------------------------------------------------
  void OnFacebookConnectResponse(SocialCoreStatus status)
  {
    // The spinner and modal are cleared first, so the error panels and the refreshed widget accept
    // input.
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);
    
    // This check runs on every response, failures included, so any unlinked outcome ends with a
    // Facebook logout.
    if(false == SocialCoreManager.GetInstance().GetFacebookLinkEnabled())
    {
      // Force a logout so that everything is cleared out and (importantly) a subsequent login or connect
      // will prompt for the login permission again.
      FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
      facebookManager.Logout();
    }
    
    // Timeouts and connection failures share one panel, LinkedToDifferentAccount and
    // InvalidFacebookAccessToken each have their own, and any other status except Success goes to
    // the unknown-error panel.
    if(status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if(status == SocialCoreStatus.LinkedToDifferentAccount)
    {
      m_transitionManager.TransitionForward(m_linkedToDifferentAccountPanel);
    }
    else if(status == SocialCoreStatus.InvalidFacebookAccessToken)
    {
      m_transitionManager.TransitionForward(m_facebookTokenInvalidPanel);
    }
    else if(status == SocialCoreStatus.Success)
    {
      // On success only the widget is refreshed to show the new link state.
      UpdateFacebookWidget();
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
  //------------------------------------------------------------------------------
  public void OnAutomaticPostingButtonClicked()
  {
    // Turning posting off needs only the server call. Turning it on first asks Facebook for
    // publish_actions with a Friends audience, and OnFacebookReauthorization then sends the
    // change.
    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);
    
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    if(socialCoreManager.GetFacebookPostingEnabled())
    {
      socialCoreManager.SetFacebookPosting(false, OnAutomaticPostingResponse);
    }
    else
    {
      FCFacebookManager facebookManager = FCFacebookManager.GetInstance();
      
      string[] permissions = new string[]{ "publish_actions" };
      
      facebookManager.ReauthorizeWithPublishPermissions(permissions,
                                                        FCFacebookDefaultAudience.Friends,
                                                        FCFacebookManager.DEFAULT_REQUEST_TIMEOUT,
                                                        OnFacebookReauthorization);
    }
  }
  //------------------------------------------------------------------------------
  void OnFacebookReauthorization(bool success, bool timedOut, string error)
  {
    if(success)
    {
      SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
      
      // Toggles relative to the current server state, which the click handler found disabled.
      socialCoreManager.SetFacebookPosting(!(socialCoreManager.GetFacebookPostingEnabled()),
                                           OnAutomaticPostingResponse);
    }
    else
    {
      // On failure the spinner is cleared here because no server request follows.
      FCGUI.SetSpinnerEnabled(false);
      FCGUI.SetModalEnabled(false, false);
      
      m_transitionManager.TransitionForward(m_facebookReauthorizationFailedPanel);
    }
  }
  //------------------------------------------------------------------------------
  void OnAutomaticPostingResponse(SocialCoreStatus status)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);
    
    // Same routing as the link response but without the Facebook-specific statuses, which
    // therefore reach the unknown-error panel.
    if(status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if(status == SocialCoreStatus.Success)
    {
      // On success the Facebook widget is refreshed.
      UpdateFacebookWidget();
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
  //------------------------------------------------------------------------------
  private void UpdateFacebookWidget()
  {
    // Only email accounts get a link status. Unlinked shows "not connected", linked with no id yet
    // shows loading text, and a known id is looked up in the Facebook cache. Facebook accounts
    // leave the widget unchanged.
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    int accountType = socialCoreManager.GetLoggedInAccountType();
    
    if(ACCOUNT_TYPE_EMAIL == accountType)
    {
      // Update facebook link
      bool isFacebookLinked = socialCoreManager.GetFacebookLinkEnabled();
      m_facebookLinkCheckSprite.gameObject.SetActiveRecursively(isFacebookLinked);
      if(false == isFacebookLinked)
      {
        m_facebookLinkStatusLabel.text = "Status: not connected";
      }
      else
      {
        string facebookId = socialCoreManager.GetFacebookLinkId();
        FCUtility.Log("facebookLinkId = " + facebookId);
        // A null link id means no profile can be looked up yet, so loading text is shown.
        if(null == facebookId)
        {
          m_facebookLinkStatusLabel.text = "Linked to: (loading...)";
        }
        else
        {
          // GetCacheEntry can return null while the profile is not cached;
          // UpdateFacebookStatusLabel then shows loading text until OnFacebookCacheEntryUpdated
          // delivers the entry.
          FacebookCacheEntry cacheEntry = FCFacebookManager.GetInstance().GetCacheEntry(facebookId);
          UpdateFacebookStatusLabel(cacheEntry);
        }
      }
    }
    else if(ACCOUNT_TYPE_FB == accountType)
    {
      // No currently implemented behaviors in this scenario
    }
  }
  //------------------------------------------------------------------------------
  private void UpdateFacebookStatusLabel(FacebookCacheEntry entry)
  {
    // A null entry shows loading text; otherwise the display name follows a colour tag.
    if(null == entry)
    {
      m_facebookLinkStatusLabel.text = "Linked to: (loading...)";
    }
    else
    {
      m_facebookLinkStatusLabel.text = "Linked to: [0054FF]" + entry.m_displayName;
    }
  }
  //------------------------------------------------------------------------------
  public void OnSoundEffectsButtonClicked()
  {
    // Flips the persisted sound flag and mirrors it on the checkbox at once. Unlike push
    // notifications, there is no server round trip and no spinner.
    bool isSoundEnabled = !(PersistentData.IsSoundEnabled());
    PersistentData.SetSoundEnabled(isSoundEnabled);
    m_soundCheckSprite.gameObject.SetActiveRecursively(isSoundEnabled);
  }
  //------------------------------------------------------------------------------
  public void OnPushNotificationsButtonClicked()
  {
    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);
    
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    // The request direction comes from the cached flag, not from a fresh read of PersistentData.
    if(m_pushNotificationsEnabled)
    {
      socialCoreManager.UnregisterPushToken(false, OnPushNotificationsResponse);
    }
    else
    {
      socialCoreManager.RegisterPushToken(false, OnPushNotificationsResponse);
    }
  }
  //------------------------------------------------------------------------------
  public void OnPushNotificationsResponse(SocialCoreStatus status)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);
    
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    if(status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if(status == SocialCoreStatus.Success)
    {
      // The local flag flips only on success, then is saved per user and shown; on failure the
      // checkbox keeps its previous state.
      m_pushNotificationsEnabled = !m_pushNotificationsEnabled;
      PersistentData.SetPushEnabled(socialCoreManager.GetLoggedInUserId(), m_pushNotificationsEnabled);
      m_pushCheckSprite.gameObject.SetActiveRecursively(m_pushNotificationsEnabled);
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
  //------------------------------------------------------------------------
  public bool UsernameUpdated
  {
    // Setting this to true makes the next activation show the update marker and pulse the label;
    // OnPanelDeactivated resets it to false.
    get { return m_usernameUpdated; }
    set { m_usernameUpdated = value; }
  }
  
  //------------------------------------------------------------------------
  public bool EmailUpdated
  {
    get { return m_emailUpdated; }
    set { m_emailUpdated = value; }
  }
  
  //------------------------------------------------------------------------
  public bool PasswordUpdated
  {
    get { return m_passwordUpdated; }
    set { m_passwordUpdated = value; }
  }
  //------------------------------------------------------------------------------
  public void OnSuggestCategoryButtonClicked()
  {
    // The suggestion field is reset on every open, before the forward transition.
    m_suggestCategoryPanel.ResetField();
    m_transitionManager.TransitionForward(m_suggestCategoryPanel);
  }
  //------------------------------------------------------------------------------
  public void OnAboutButtonClicked()
  {
    m_transitionManager.TransitionForward(m_aboutCategoricalPanel);
  }
  //------------------------------------------------------------------------------
  private void OnFacebookCacheEntryUpdated(string facebookId, FacebookCacheEntry entry)
  {
    // Ignores updates while no link exists and any entry whose id is not the linked one, so only
    // the linked profile changes the label. Checking facebookId for null first keeps Equals from
    // being called on null.
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    if(false == socialCoreManager.GetFacebookLinkEnabled())
    {
        return;
    }
    
    if(null != facebookId && facebookId.Equals(socialCoreManager.GetFacebookLinkId()))
    {
      UpdateFacebookStatusLabel(entry);
    }
  }
}
