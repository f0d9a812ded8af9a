/*
 * Drives one row of the game list: the opponent's name, their letter or profile-picture icon, a
 * last-move status line, an unread-chat bubble and a highlight background. Initialize stores the
 * ids, runs UpdateButton once, and then disables the staged widgets. GameList.UpdateCells later
 * turns them back on through EnableWidgets. UpdateButton is called again to refresh the elapsed
 * time, the labels, the icon and the bubble. The highlight sprite is shown while the row is
 * pressed or while its color tween runs. A press can be cancelled so that releasing it does not
 * reach GameListPanel.
 */
using UnityEngine;
using System;

public class GameListButton : GameListEntry
{
    public enum BackgroundStyle
    {
        Rectangular,
        Rounded,
    }

    private GameListPanel       m_gameListPanel;

    private BackgroundStyle     m_backgroundStyle;

    /// <summary>
    /// The last action time shifted by SocialCoreManager's time offset, so it is compared against
    /// currentTime on the same clock.
    /// </summary>
    private long                m_lastActionTime;
    private long                m_elapsedTimeSinceLastAction;

    /// <summary>
    /// Set by CancelPendingClick and cleared on the next press-down. While it is set, the release
    /// suppresses the click.
    /// </summary>
    private bool                m_cancelPendingClick;

    /// <summary>
    /// Makes UpdateIcon compute the letter icon once, even when a cached profile picture is found.
    /// </summary>
    private bool                m_firstIconUpdate;

    public Transform            m_background;
    public UISlicedSprite       m_buttonLine;
    public Transform            m_rectangularBackgroundPrefab;
    public Transform            m_roundedBackgroundPrefab;
    /// <summary>
    /// Position nudges applied only while the icon letter is J or Y. UpdateIcon removes the old
    /// letter's nudge before adding the new one, so the nudges never add up.
    /// </summary>
    public Vector2              m_jIconOffset;
    public Vector2              m_yIconOffset;

    public UITexture            m_profilePicture;
    public UILabel              m_iconLabel;

    public UILabel              m_opponentNameLabel;
    public UILabel              m_lastMoveLabel;

    public UISprite             m_letterBackgroundTile;
    public UISprite             m_facebookBackgroundTile;

    public Transform            m_chatBubble;
    public UISprite             m_chatBubbleSprite;
    public float                m_chatBubbleWidth = 32f;
    public float                m_chatBubbleLeftPadding = 4f;
    public float                m_chatBubbleMaxPositionX = 114f;

    public LabelAnimator        m_labelAnimator;
    public ColorTween           m_colorTween;

    public string               m_gameId;
    public string               m_facebookId;

    public bool                 m_firstUse;
    public bool                 m_recentlyFinished;

    public UIWidget[]           m_widgetsToEnable;

    private string              m_cachedDisplayName;
    /// <summary>
    /// The opponent label's processedText after TruncateLabel; it is restored whenever the chat
    /// bubble is hidden.
    /// </summary>
    private string              m_cachedDisplayNameWithTruncation;

    /// <summary>
    /// The display name that the current bubble position and bubble-length name were computed for.
    /// </summary>
    private string              m_cachedChatBubbleName;
    private string              m_chatBubbleDisplayName;
    private float               m_chatBubblePositionX;

    public void Initialize( WKGameData gameData,
                            long currentTime,
                            bool usingFacebook,
                            GameListPanel gameListPanel,
                            GameObject forwardEventsTarget )
    {
        m_gameId = gameData.m_gameId;
        m_facebookId = gameData.GetTheirFacebookId();
        m_gameListPanel = gameListPanel;
        m_firstUse = true;
        m_firstIconUpdate = true;
        m_recentlyFinished = false;
        m_cancelPendingClick = false;
        // Empty caches make the first UpdateButton with a non-empty name refresh the label and
        // icon, and lay out the chat bubble if needed.
        m_cachedDisplayName = string.Empty;
        m_cachedChatBubbleName = string.Empty;

        UIForwardEvents forwardEvents = this.GetComponent<UIForwardEvents>();
        if( null != forwardEvents )
        {
            forwardEvents.target = forwardEventsTarget;
        }

        m_backgroundStyle = BackgroundStyle.Rectangular;

        UpdateButton( gameData, currentTime, usingFacebook );

        // disable all widgets that will be enabled over time
        for( int i = 0, count = m_widgetsToEnable.Length; i < count; ++i )
        {
            m_widgetsToEnable[i].enabled = false;
        }
        m_chatBubbleSprite.enabled = false;
    }

    private void OnDisable()
    {
        // The animations are stopped on disable. If a tween was running, its highlight background
        // is hidden here, because ColorTween had turned it on.
        if( m_labelAnimator.IsAnimating() )
        {
            m_labelAnimator.StopAnimating();
        }
        if( m_colorTween.IsTweening() )
        {
            m_colorTween.StopTweening();
            SetBackgroundEnabled( false );
        }
    }

    public void EnableWidgets()
    {
        for( int i = 0, count = m_widgetsToEnable.Length; i < count; ++i )
        {
            m_widgetsToEnable[i].enabled = true;
        }

        // chat bubble
        int unreadMessageCount = SocialCoreManager.GetInstance().GetUnreadMessageCount( m_gameId );
        if ( unreadMessageCount > 0 )
        {
            m_chatBubbleSprite.enabled = true;
        }

        // icons
        this.SetIconEnabled( m_profilePicture.mainTexture != null );

        if( m_colorTween.IsTweening() )
        {
            SetBackgroundEnabled( true );
        }
    }

    /// <summary>
    /// Switches between two mutually exclusive icon sets: the profile picture with its tile, or the
    /// letter label with its tile.
    /// </summary>
    private void SetIconEnabled( bool useProfilePicture )
    {
        m_profilePicture.enabled = useProfilePicture;

        m_facebookBackgroundTile.enabled = useProfilePicture;

        m_iconLabel.enabled = !useProfilePicture;

        m_letterBackgroundTile.enabled = !useProfilePicture;
    }

    public void AnimateLabel()
    {
        m_labelAnimator.AnimateLabel();
    }

    public void ColorTween()
    {
        SetBackgroundEnabled( true );
        m_colorTween.Tween();
    }

    public void OnColorTweenFinished()
    {
        SetBackgroundEnabled( false );
    }

    public bool IsReadyForStaticPanel()
    {
        // True when the label is idle or has already written its first character.
        if( false == m_labelAnimator.IsAnimating() ||
            m_labelAnimator.IsFirstCharWritten() )
        {
            return true;
        }
        return false;
    }

    public void UpdateButton( WKGameData gameData,
                              long currentTime,
                              bool usingFacebook )
    {
        m_lastActionTime = gameData.m_lastActionTime + SocialCoreManager.GetInstance().GetTimeOffset();
        m_elapsedTimeSinceLastAction = currentTime - m_lastActionTime;
        if( m_elapsedTimeSinceLastAction < 0L )
        {
            m_elapsedTimeSinceLastAction = 0L;
        }
        // Naming the object after the clamped elapsed time gives GameList.UpdateCells its sort
        // key.
        this.gameObject.name = FCUtility.PadStringWithZeroes( ""+m_elapsedTimeSinceLastAction, 16 );

        string displayName = gameData.GetTheirDisplayName();

        bool updateOpponentLabel = displayName.Equals( m_cachedDisplayName ) == false;
        if ( updateOpponentLabel )
        {
            m_cachedDisplayName = displayName;
            m_opponentNameLabel.text = displayName;
            FCUtility.TruncateLabel( m_opponentNameLabel );
            m_cachedDisplayNameWithTruncation = m_opponentNameLabel.processedText;
        }
        // The icon is refreshed when the name changes, or when Facebook is in use and the picture
        // is still missing, so a picture cached later is picked up on a later update.
        if ( updateOpponentLabel || 
             ( usingFacebook && gameData.GetTheirFacebookId() != null && m_profilePicture.mainTexture == null ) )
        {
            UpdateIcon( gameData, displayName, usingFacebook );
        }

        UpdateLastMoveLabel( gameData.GetGameStatus(),
                             m_elapsedTimeSinceLastAction );

        int unreadMessageCount = SocialCoreManager.GetInstance().GetUnreadMessageCount( m_gameId );
        SetChatBubbleEnabled( unreadMessageCount > 0 );
        
        SetIconEnabled( m_profilePicture.mainTexture != null );
    }

    public void UpdateIcon( Texture2D facebookTexture )
    {
        m_profilePicture.mainTexture = facebookTexture;
        SetIconEnabled( facebookTexture != null );
    }

    public void UpdateIcon( WKGameData gameData,
                            string displayName,
                            bool usingFacebook )
    {
        FacebookCacheEntry cacheEntry = null;
        if( usingFacebook )
        {
            string theirFacebookId = gameData.GetTheirFacebookId();
            if( theirFacebookId != null )
            {
                cacheEntry = FCFacebookManager.GetInstance().GetCacheEntry( theirFacebookId );
            }
            if( cacheEntry != null &&
                cacheEntry.m_profilePictureTexture != null )
            {
                // When a cached picture exists, this returns after the first update, so the letter
                // icon is computed only once.
                if( cacheEntry.m_profilePictureTexture != m_profilePicture.mainTexture )
                {
                    m_profilePicture.mainTexture = cacheEntry.m_profilePictureTexture;
                }
                if( false == m_firstIconUpdate )
                {
                    return;
                }
            }
        }

        m_firstIconUpdate = false;
        Transform iconLabelTransform = m_iconLabel.transform;
        Vector3 position = iconLabelTransform.localPosition;
        if( m_iconLabel.text.Equals( "J" ) )
        {
            position.y -= m_jIconOffset.y;
        }
        else if( m_iconLabel.text.Equals( "Y" ) )
        {
            position.x -= m_yIconOffset.x;
        }

        bool anyLettersOrDigitsFound = false;
        // Takes the first letter or digit, for example "_bob" gives "b", which is shown as "B".
        // With none found, the first character is used as it stands.
        for( int i = 0, count = displayName.Length; i < count; ++i )
        {
            char character = displayName[i];
            if( char.IsLetterOrDigit( character ) )
            {
                m_iconLabel.text = ""+character;
                anyLettersOrDigitsFound = true;
                break;
            }
        }
        if( false == anyLettersOrDigitsFound )
        {
            m_iconLabel.text = ""+displayName[0];
        }

        m_iconLabel.text = m_iconLabel.text.ToUpper();

        if( m_iconLabel.text.Equals( "J" ) )
        {
            position.y += m_jIconOffset.y;
        }
        else if( m_iconLabel.text.Equals( "Y" ) )
        {
            position.x += m_yIconOffset.x;
        }
        iconLabelTransform.localPosition = position;

        m_iconLabel.MakePixelPerfect();
    }

    private void UpdateLastMoveLabel( int gameStatus, long elapsedTimeSinceLastAction )
    {
        // set the status prefix
        string statusPrefix = "Last move: ";
        // The status codes are compared as ints against the WKGameStatus constants. Bracketed hex
        // tags such as [C72E2E] and [-] are NGUI inline color markup.
        if ( gameStatus == WKGameData.WKGameStatus.YouWon ||
             gameStatus == WKGameData.WKGameStatus.OpponentResigned ||
             gameStatus == WKGameData.WKGameStatus.OpponentDeclined )
        {
            statusPrefix = "[000000]You won[-]: ";
        }
        else if ( gameStatus == WKGameData.WKGameStatus.YouLost || 
                  gameStatus == WKGameData.WKGameStatus.YouResigned )
        {
            statusPrefix = "[C72E2E]You lost[-]: ";
        }
        else if ( gameStatus == WKGameData.WKGameStatus.TieGame )
        {
            statusPrefix = "Tie game: ";
        }
        else if ( gameStatus == WKGameData.WKGameStatus.YouDeclined )
        {
            statusPrefix = "You declined: ";
        }
        else
        {
            statusPrefix = "Last move: ";
        }

        // set the time description text
        string timeDescription = null;
        // The elapsed time is divided by 1000 before formatting. For example, 12000 gives 12,
        // which is under 30 and shows "just now"; 45000 gives 45, which goes through GetFuzzyTime
        // and gets " ago".
        long duration = elapsedTimeSinceLastAction / 1000l;
        if ( duration < 30 )
        {
            timeDescription = "just now";
        }
        else
        {
            timeDescription = FCUtility.GetFuzzyTime( duration ) + " ago";
        }

        // A running label animation is stopped before the text changes and then restarted, so it
        // plays over the new text.
        bool wasAnimating = m_labelAnimator.IsAnimating();
        if( wasAnimating )
        {
            m_labelAnimator.StopAnimating();
        }

        m_lastMoveLabel.text = statusPrefix + timeDescription;

        if( wasAnimating )
        {
            m_labelAnimator.AnimateLabel();
        }
    }

    /// <summary>
    /// Does nothing when the style is unchanged, and Initialize sets Rectangular, so only real
    /// changes rebuild the background. A change instantiates the other prefab at the old
    /// background's position, local scale and position. It retargets the UIButton tween and the
    /// ColorTween widget to the new object, destroys the old one, and shows the new sprite only if
    /// a tween is running.
    /// </summary>
    public void SetBackgroundStyle( BackgroundStyle style )
    {
        if( style == m_backgroundStyle )
        {
            return;
        }
        m_backgroundStyle = style;
        UIButton gameListButton       = this.GetComponent<UIButton>();
        Transform backgroundPrefab    = style == BackgroundStyle.Rounded ? 
                                        m_roundedBackgroundPrefab : m_rectangularBackgroundPrefab;
        Transform newBackgroundObject = Instantiate( backgroundPrefab, 
                                                     m_background.position, 
                                                     backgroundPrefab.rotation ) as Transform;
        newBackgroundObject.parent = this.transform;
        newBackgroundObject.localScale = m_background.localScale;
        newBackgroundObject.localPosition = m_background.localPosition;
        gameListButton.tweenTarget = newBackgroundObject.gameObject;
        Destroy( m_background.gameObject );
        m_background = newBackgroundObject;
        m_colorTween.m_widget = newBackgroundObject.GetComponent<UIWidget>();
        SetBackgroundEnabled( m_colorTween.IsTweening() );
    }

    public void SetLineEnabled( bool enabled )
    {
        // Hides the separator through alpha 0 or 1 rather than by disabling it.
        m_buttonLine.alpha = enabled ? 1f : 0f;
    }

    public void SetChatBubbleEnabled( bool enabled )
    {
        if ( enabled )
        {
            // The bubble layout is recomputed only when the display name has changed since it was
            // last laid out.
            if ( !m_cachedDisplayName.Equals( m_cachedChatBubbleName ) )
            {
                InitializeChatBubble( m_cachedDisplayName );
            }
            Vector3 localPosition = m_chatBubble.localPosition;
            localPosition.x = m_chatBubblePositionX;
            m_chatBubble.localPosition = localPosition;
            m_opponentNameLabel.text = m_chatBubbleDisplayName;
        }
        else
        {
            // When hiding, the label goes back to the normal truncated name, which may have been
            // shortened further for the bubble.
            if ( !m_opponentNameLabel.text.Equals( m_cachedDisplayNameWithTruncation ) )
            {
                m_opponentNameLabel.text = m_cachedDisplayNameWithTruncation;
            }
        }

        m_chatBubbleSprite.enabled = enabled;
    }

    private void InitializeChatBubble( string displayName )
    {
        m_cachedChatBubbleName = displayName;
        m_opponentNameLabel.text = m_cachedDisplayNameWithTruncation;
        
        // Places the bubble just right of the label. For example, label x 10, width 80 and padding
        // 4 give 94, which fits under the 114 limit. With width 120 it would be 134, so the label
        // is truncated to 114 − 4 − 10 = 100 with "..." and the position is recomputed.
        float labelWidth = m_opponentNameLabel.actualRelativeSize.x * m_opponentNameLabel.cachedTransform.localScale.x;
        m_chatBubblePositionX = m_opponentNameLabel.cachedTransform.localPosition.x + labelWidth + m_chatBubbleLeftPadding;

        if ( m_chatBubblePositionX <= m_chatBubbleMaxPositionX )
        {
            m_chatBubbleDisplayName = m_opponentNameLabel.text;
            return;
        }

        float maxWidth = m_chatBubbleMaxPositionX - m_chatBubbleLeftPadding - m_opponentNameLabel.cachedTransform.localPosition.x;
        FCUtility.TruncateLabel( m_opponentNameLabel, maxWidth, "..." );

        labelWidth = m_opponentNameLabel.actualRelativeSize.x * m_opponentNameLabel.cachedTransform.localScale.x;
        m_chatBubblePositionX = m_opponentNameLabel.cachedTransform.localPosition.x + labelWidth + m_chatBubbleLeftPadding;

        m_chatBubbleDisplayName = m_opponentNameLabel.text;
    }

    public void CancelPendingClick()
    {
        m_cancelPendingClick = true;
    }

    private void OnClick()
    {
        if( m_cancelPendingClick )
        {
            return;
        }
        m_gameListPanel.OnGameListButtonClicked( this );
    }

    private void OnPress( bool isPressed )
    {
        // Press-down clears any cancellation. On a cancelled release, clearing the touch's click
        // notification stops NGUI from sending OnClick.
        if( isPressed )
        {
            m_cancelPendingClick = false;
        }
        else if( m_cancelPendingClick )
        {
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        }
        // Any press event stops a running color tween, and the highlight then follows the press
        // state.
        if( m_colorTween.IsTweening() )
        {
            m_colorTween.StopTweening();
        }
        SetBackgroundEnabled( isPressed );
    }

    private void SetBackgroundEnabled( bool enabled )
    {
        // Does nothing when the background or its sliced sprite is missing.
        if( null == m_background )
        {
            return;
        }
        UISlicedSprite backgroundSprite = m_background.GetComponent<UISlicedSprite>();
        if( null == backgroundSprite )
        {
            return;
        }
        backgroundSprite.enabled = enabled;
    }
}
