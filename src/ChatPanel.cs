/*
 * Shows one game's chat, looked up by m_gameId, as a column of time, name and message widgets
 * stacked downward from the heading. Activation builds widgets from the game data's message list,
 * restores any unsent draft for this game and registers for game data updates. Deactivation saves
 * or drops the draft, destroys every widget and unregisters. New messages, from an update or after
 * a successful send, are appended past the messages already shown. The view then scrolls toward
 * the bottom and the seen count is saved.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ChatPanel : TransitionPanel
{
    // References
    public UnknownErrorPanel m_unknownErrorPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public UIPanel m_messagePanel;
    public UIDragPanelContents m_dragPanelContents;
    public UIScrollBar m_scrollBar;
    public UIPanel m_inputPanel;
    public Transform m_inputPanelBackground;
    public UIInput m_chatInput;
    public UIButton m_sendButton;
    public Transform m_chatTimePrefab;
    public Transform m_chatNamePrefab;
    public Transform m_chatMessagePrefab;
    public UILabel m_gameChatHeading;
    public UILabel m_noMessagesLabel;
    public float m_leftSideMessageMargin = 4.0f;
    public float m_rightSideMessageMargin = 4.0f;
    public float m_leftSideNameMargin = 4.0f;
    public float m_rightSideNameMargin = 6.0f;
    public float m_firstChatPadding = 6.0f;
    /// <summary>
    /// Messages more than this far apart (21,600,000 ms) get a new time header above them.
    /// </summary>
    public long m_timeGroupingMillis = 6L * 60 * 60 * 1000;   // 6 hours.

    // Members
    private string m_gameId;
    public string GameId
    {
        get
        {
            return m_gameId;
        }
        set
        {
            m_gameId = value;
        }
    }

    /// <summary>
    /// Unsent drafts keyed by game id. They belong only to the user in m_enteredTextUserId and are
    /// dropped when the logged-in user differs.
    /// </summary>
    private Dictionary<string, string> m_enteredText;
    private string m_enteredTextUserId;
    /// <summary>
    /// Every widget in display order, used for stacking; m_messageWidgets holds only messages, so
    /// its count is the index of the first message not yet shown.
    /// </summary>
    private List<ChatWidget> m_chatWidgets;
    private List<ChatMessageWidget> m_messageWidgets;
    private UIDraggablePanel m_draggablePanel;
    private int m_chatMessageLineWidth;
    private float m_headerPanelHeight;
    private float m_messagePanelHeight;
    private float m_chatHeadingBottomEdge;

    private WKGameData GetGameData()
    {
        return (WKGameData)SocialCoreManager.GetInstance().GetGameData()[m_gameId];
    }

    protected override void OnPanelInitialized()
    {
        m_enteredText = new Dictionary<string, string>();
        m_enteredTextUserId = SocialCoreManager.GetInstance().GetLoggedInUserId();
        m_chatWidgets = new List<ChatWidget>();
        m_messageWidgets = new List<ChatMessageWidget>();
        m_draggablePanel = m_messagePanel.GetComponent<UIDraggablePanel>();
        // Messages wrap at three quarters of the screen width, e.g. 360 on a 480-wide screen.
        m_chatMessageLineWidth = Mathf.RoundToInt(FCGUI.ScreenWidth * 0.75f);

        float screenDelta = FCGUI.ScreenWidth - FCGUI.BaseScreenWidth;
        // The input only grows when the screen is wider than the base width by more than one unit;
        // 540 against 480 widens it by 60.
        if (screenDelta > 1.0f)
        {
            m_chatInput.GetComponent<ChatInputField>().Expand(screenDelta);
        }

        // The way topLeftSquare works, these are overridden when the panel transitions.
        m_headerPanelHeight = HeaderPanel.Sizes.Small;
        Bounds inputBackgroundBounds = NGUIMath.CalculateRelativeWidgetBounds(m_inputPanelBackground.transform);
        float inputPanelBackgroundHeight = inputBackgroundBounds.size.y;

        m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(
            m_headerPanelHeight,
            inputPanelBackgroundHeight);
        m_messagePanel.GetComponent<ClipPositioning>().UpdatePosition(
            m_headerPanelHeight,
            inputPanelBackgroundHeight);
        // The visible message area lies between header and input bar, e.g. 800 - (60 + 50) = 690.
        m_messagePanelHeight = FCGUI.ScreenHeight - (m_headerPanelHeight + inputPanelBackgroundHeight);

        float headingHeight = NGUIMath.CalculateRelativeWidgetBounds(m_gameChatHeading.transform).size.y;
        // The first widget is placed below this edge, less m_firstChatPadding.
        m_chatHeadingBottomEdge = m_gameChatHeading.transform.localPosition.y - headingHeight;
    }

    protected override void OnPanelActivated()
    {
        // Populate the panel.
        WKGameData gameData = GetGameData();
        PopulatePanel(gameData);
        // The drag contents are pointed at the message panel after the widgets exist, so dragging
        // scrolls the newly built list.
        m_dragPanelContents.draggablePanel = m_draggablePanel;

        // Restore the entered text.
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        string loggedInUserId = socialCore.GetLoggedInUserId();
        // Drafts saved under a different user are discarded before any restore.
        if (!m_enteredTextUserId.Equals(loggedInUserId))
        {
            // Logout or the user changed in some other way: clear the enteredText.
            m_enteredText.Clear();
            m_enteredTextUserId = loggedInUserId;
        }

        if (m_enteredText.ContainsKey(m_gameId))
        {
            m_chatInput.text = m_enteredText[m_gameId];
        }
        else
        {
            m_chatInput.text = string.Empty;
        }

        // Register callbacks.
        if (null != socialCore)
        {
            socialCore.RegisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
        }
    }

    protected override void OnPanelDeactivated()
    {
        // Any spring scroll still running is stopped so it does not keep moving the panel after
        // the chat is left.
        SpringPanel springPanel = m_messagePanel.GetComponent<SpringPanel>();
        if (null != springPanel)
        {
            springPanel.enabled = false;
        }

        // A whitespace-only draft counts as empty and removes the saved entry.
        if (!m_chatInput.text.Trim().Equals(string.Empty))
        {
            m_enteredText[m_gameId] = m_chatInput.text;
        }
        else
        {
            m_enteredText.Remove(m_gameId);
        }

        // All widgets are destroyed because each activation rebuilds the list from the game data.
        int chatWidgetCount = m_chatWidgets.Count;
        for (int i = 0; i < chatWidgetCount; ++i)
        {
            GameObject gameObject = m_chatWidgets[i].gameObject;
            Destroy(gameObject);
        }
        m_chatWidgets.Clear();
        m_messageWidgets.Clear();

        // Unregister callbacks.
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        if (null != socialCore)
        {
            socialCore.UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
        }
    }

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
        m_titleText.SetText("chat");
    }

    protected override void OnTransitionFinished()
    {
    }

    /// <summary>
    /// Returns the top of a new widget: just under the heading for the first one, or the last
    /// widget's bottom minus the gap that widget asks for before the new type. For example, a
    /// bottom of -98 and spacing of 6 give -104.
    /// </summary>
    private float GetWidgetPositionY(ChatWidget widget)
    {
        ChatWidget lastWidget = GetLastChatWidget();
        if (null == lastWidget)
        {
            return m_chatHeadingBottomEdge - m_firstChatPadding;
        }

        return lastWidget.GetBottomEdge() - lastWidget.GetSpacing(widget);
    }

    private ChatWidget GetLastChatWidget()
    {
        int chatCount = m_chatWidgets.Count;
        if (chatCount == 0)
        {
            return null;
        }

        return m_chatWidgets[chatCount - 1];
    }

    private ChatMessageWidget GetLastMessageWidget()
    {
        int messageWidgetCount = m_messageWidgets.Count;
        if (messageWidgetCount == 0)
        {
            return null;
        }

        return m_messageWidgets[messageWidgetCount - 1];
    }

    private ChatMessageWidget AddChatMessage(string playerId, string name, bool isLocalPlayer, long timeStamp, string message)
    {
        // The first message gets a time and a name header. A later message gets a time header only
        // when it is more than m_timeGroupingMillis after the previous message (exactly six hours
        // adds none), and a name header only when the sender changes. Headers are added before the
        // bubble so it stacks beneath them.
        ChatMessageWidget lastMessageWidget = GetLastMessageWidget();
        if (null == lastMessageWidget)
        {
            AddTimeWidget(timeStamp);
            AddNameWidget(playerId, name, isLocalPlayer);
        }
        else
        {
            long elapsedMillis = timeStamp - lastMessageWidget.m_timeStamp;
            if (elapsedMillis > m_timeGroupingMillis)
            {
                AddTimeWidget(timeStamp);
            }

            if (!lastMessageWidget.m_playerId.Equals(playerId))
            {
                AddNameWidget(playerId, name, isLocalPlayer);
            }
        }

        Transform messageTransform = Instantiate(m_chatMessagePrefab, Vector3.zero,
            Quaternion.identity) as Transform;
        messageTransform.parent = m_messagePanel.transform;
        messageTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        ChatMessageWidget messageWidget = messageTransform.GetComponent<ChatMessageWidget>();

        Vector3 position = messageTransform.localPosition;
        // Local messages hang from the left margin and others from the right, matching the pivots
        // Initialize sets.
        position.x = isLocalPlayer ? FCGUI.ScreenLeft + m_leftSideMessageMargin : FCGUI.ScreenRight - m_rightSideMessageMargin;
        position.y = GetWidgetPositionY(messageWidget);
        messageTransform.localPosition = position;
        // The position is set before Initialize, and both are needed before the next GetBottomEdge
        // call reads top position and height.
        messageWidget.Initialize(playerId, isLocalPlayer, timeStamp, message, m_chatMessageLineWidth);
        m_chatWidgets.Add(messageWidget);
        m_messageWidgets.Add(messageWidget);

        return messageWidget;
    }

    private ChatNameWidget AddNameWidget(string playerId, string name, bool isLocalPlayer)
    {
        Transform nameTransform = Instantiate(m_chatNamePrefab, Vector3.zero, Quaternion.identity) as Transform;
        nameTransform.parent = m_messagePanel.transform;
        nameTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        ChatNameWidget nameWidget = nameTransform.GetComponent<ChatNameWidget>();

        Vector3 position = nameTransform.localPosition;
        position.x = isLocalPlayer ? FCGUI.ScreenLeft + m_leftSideNameMargin : FCGUI.ScreenRight - m_rightSideNameMargin;
        position.y = GetWidgetPositionY(nameWidget);
        nameTransform.localPosition = position;
        // The local player's name comes from the logged-in username, not from the game data.
        string displayName = isLocalPlayer ? SocialCoreManager.GetInstance().GetLoggedInUsername() : name;
        nameWidget.Initialize(playerId, displayName, isLocalPlayer, m_chatMessageLineWidth);
        m_chatWidgets.Add(nameWidget);

        return nameWidget;
    }

    private ChatTimeWidget AddTimeWidget(long timeStampMillis)
    {
        Transform timeTransform = Instantiate(m_chatTimePrefab, Vector3.zero, Quaternion.identity) as Transform;
        timeTransform.parent = m_messagePanel.transform;
        timeTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        ChatTimeWidget timeWidget = timeTransform.GetComponent<ChatTimeWidget>();

        Vector3 position = timeTransform.localPosition;
        // Time headers sit at x 0 rather than on either side.
        position.x = 0.0f;
        position.y = GetWidgetPositionY(timeWidget);
        timeTransform.localPosition = position;
        timeWidget.Initialize(timeStampMillis);
        m_chatWidgets.Add(timeWidget);

        return timeWidget;
    }

    /// <summary>
    /// Failed updates and updates that found nothing leave the list untouched.
    /// </summary>
    private void OnGameDataUpdateFinished(SocialCoreStatus status, bool foundUpdates)
    {
        FCUtility.Log("Game data update finished!");

        if (status != SocialCoreStatus.Success)
        {
            return;
        }

        if (!foundUpdates)
        {
            return;
        }

        UpdateMessages(GetGameData());
    }

    public void PopulatePanel(WKGameData gameData)
    {
        // Scroll resets instantly to the top before rebuilding, so the bottom position is computed
        // from a known start.
        SetScrollPosition(0.0f, true);

        List<SocialCoreGameData.ChatMessage> messages = gameData.m_messages;
        // The "no messages" label shows only for an empty list.
        m_noMessagesLabel.gameObject.SetActiveRecursively(messages.Count == 0);
        for (int i = 0, count = messages.Count; i < count; ++i)
        {
            SocialCoreGameData.ChatMessage message = messages[i];
            bool isLocalPlayer = message.m_playerId.Equals(gameData.m_playerId);
            AddChatMessage(
                message.m_playerId,
                gameData.GetDisplayName(message.m_playerId),
                isLocalPlayer,
                message.m_time,
                message.m_message);
        }

        UpdateScrollPosition(true);
        UpdateLastSeenMessageCount();
    }

    /// <summary>
    /// Treats the message list as append-only: with 5 widgets and 8 messages it adds indices 5, 6
    /// and 7. When nothing is new it returns without scrolling or updating the seen count.
    /// </summary>
    public void UpdateMessages(WKGameData gameData)
    {
        List<SocialCoreGameData.ChatMessage> messages = gameData.m_messages;
        int numMessages = messages.Count;
        int numWidgets = m_messageWidgets.Count;

        m_noMessagesLabel.gameObject.SetActiveRecursively(messages.Count == 0);

        if (numWidgets >= numMessages)
        {
            return;
        }

        for (int i = numWidgets; i < numMessages; ++i)
        {
            SocialCoreGameData.ChatMessage message = messages[i];
            bool isLocalPlayer = message.m_playerId.Equals(gameData.m_playerId);
            AddChatMessage(
                message.m_playerId,
                gameData.GetDisplayName(message.m_playerId),
                isLocalPlayer,
                message.m_time,
                message.m_message);
        }

        UpdateScrollPosition(false);
        UpdateLastSeenMessageCount();
    }

    /// <summary>
    /// panelOffset is how far the panel has scrolled from its top rest position. If the last bottom
    /// edge, shifted by that offset, still lies inside the visible height, the current offset is
    /// kept. Otherwise it scrolls so the last bottom meets the view's bottom: a bottom of -900 with
    /// a 690 height gives 210.
    /// </summary>
    private float GetBottomScrollPosition()
    {
        ChatWidget lastWidget = GetLastChatWidget();
        if (null == lastWidget)
        {
            return 0.0f;
        }

        float panelOffset = m_draggablePanel.transform.localPosition.y - (FCGUI.ScreenTop - m_headerPanelHeight);
        float lastWidgetBottomEdge = lastWidget.GetBottomEdge();
        if (Mathf.Abs(panelOffset + lastWidgetBottomEdge) < m_messagePanelHeight)
        {
            return panelOffset;
        }
        return Mathf.Abs(lastWidgetBottomEdge) - m_messagePanelHeight;
    }

    private void SetScrollPosition(float position, bool instant)
    {
        Vector3 localPosition = m_draggablePanel.transform.localPosition;
        // Position 0 is the rest position just below the header; larger values move the content
        // up.
        localPosition.y = FCGUI.ScreenTop - m_headerPanelHeight + position;
        if (instant)
        {
            Vector3 currentLocalPosition = m_draggablePanel.transform.localPosition;
            Vector3 deltaLocalPosition = localPosition - currentLocalPosition;
            // The instant path moves by the difference from the current position, and MoveRelative
            // is given that delta.
            m_draggablePanel.MoveRelative(deltaLocalPosition);
        }
        else
        {
            // The non-instant path springs toward the target with strength 13.
            SpringPanel.Begin(m_messagePanel.gameObject, localPosition, 13.0f);
        }
    }

    private void UpdateScrollPosition(bool instant)
    {
        SetScrollPosition(GetBottomScrollPosition(), instant);
    }

    private void UpdateLastSeenMessageCount()
    {
        SocialCoreManager socialCore = SocialCoreManager.GetInstance();
        // The seen count equals the number of message widgets currently shown.
        socialCore.SetLastSeenMessageCount(m_gameId, m_messageWidgets.Count);
        socialCore.WriteSavedMessageCounts();
    }

    public void OnSubmitChatInput()
    {
    }

    public void OnSendButtonClicked()
    {
        // Remove leading and trailing spaces.
        string message = m_chatInput.text.Trim();

        // For now, we are only sending chats that are not empty.
        if (message.Equals(string.Empty))
        {
            return;
        }

        // Input stays blocked until OnSendGameChatResponse clears the spinner and modal.
        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);

        SocialCoreManager.GetInstance().SendGameChat(m_gameId, message, OnSendGameChatResponse);
    }

    /// <summary>
    /// Inactive games and invalid requests both go to the unknown error panel with a false flag,
    /// while other unlisted statuses use the default call. On success the input is cleared and new
    /// messages from the current game data are appended.
    /// </summary>
    private void OnSendGameChatResponse(SocialCoreStatus status, GameUpdate gameUpdate)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);

        FCUtility.Log("onSendGameChatResponse.status = " + status);
        if (status == SocialCoreStatus.RequestTimedOut ||
            status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
        }
        else if (status == SocialCoreStatus.InvalidAuthToken)
        {
            m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
        }
        else if (status == SocialCoreStatus.GameIsInactive)
        {
            FCUtility.Log("Game is inactive!");
            m_transitionManager.TransitionForward(m_unknownErrorPanel, false);
        }
        else if (status == SocialCoreStatus.InvalidRequest)
        {
            m_transitionManager.TransitionForward(m_unknownErrorPanel, false);
        }
        else if (status == SocialCoreStatus.Success)
        {
            FCUtility.Log("Success!");
            m_chatInput.text = string.Empty;
            UpdateMessages(GetGameData());
        }
        else
        {
            m_transitionManager.TransitionForward(m_unknownErrorPanel);
        }
    }
}
