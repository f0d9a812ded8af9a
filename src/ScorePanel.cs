/*
 * Shows a game round's per-category results in a scrollable panel and lets the player share one
 * category as an image. On activation, PopulatePanel looks up the round by GameId and RoundIndex,
 * so both must be set first. It chooses the finalized or unfinalized header and rebuilds one score
 * widget per category. It then stacks the header, the optional sharing widget, the widget layout
 * and the time bonus widget from the screen top downward, with two empty sprites placed above and
 * below that content. OnPanelInitialized has to run before activation because PopulatePanel moves
 * the sprites it creates. Clicking a category name starts an asynchronous screenshot, and
 * m_screenshotInProgress blocks overlapping shares until the callback clears it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScorePanel : TransitionPanel {
    private string m_gameId;
    private int m_roundIndex;

    private ScoreHeaderWidget m_headerWidget;
    private string m_requiredLetters;
    private string m_bonusLetters;
    /// <summary>
    /// Set when a share starts and cleared in OnScreenshotFinished and on activation, so a second
    /// click is ignored while a screenshot is pending.
    /// </summary>
    private bool m_screenshotInProgress;
    /// <summary>
    /// Created on the first population, then emptied and refilled each time the panel is populated.
    /// </summary>
    private List<ScoreWidget> m_scoreWidgets;
    private UIDraggablePanel m_draggablePanel;
    /// <summary>
    /// Created once in OnPanelInitialized and repositioned on every population: the top one at the
    /// screen top, the bottom one below the time bonus widget.
    /// </summary>
    private Transform m_emptySpriteTop;
    private Transform m_emptySpriteBottom;

    public UIPanel m_uiPanel;
    public UIDragPanelContents m_dragPanelContents;

    public UIScrollBar m_scrollBar;
    public ScreenshotCreator m_screenshotCreator;
    public ShareImagePanel m_shareImagePanel;
    public Transform m_scoreWidgetPrefab;

    public LetterTileWidget m_requiredTiles;
    public LetterTileWidget m_bonusTiles;

    public ScoreHeaderWidget m_finalizedHeaderWidget;
    public ScoreHeaderWidget m_unfinalizedHeaderWidget;
    public Transform m_sharingWidget;
    public Transform m_timeBonusWidget;
    public UILabel m_yourNameTimeBonusLabel;
    public UILabel m_theirNameTimeBonusLabel;
    public UILabel m_yourTimeBonusLabel;
    public UILabel m_theirTimeBonusLabel;

    public VerticalLayout m_layout;
    public Transform m_emptySpritePrefab;

    /// <summary>
    /// The top padding pushes the header down from the screen top; the bottom padding puts the
    /// bottom sprite further below the time bonus widget.
    /// </summary>
    public float m_scrollTopPadding = 20.0f;
    public float m_scrollBottomPadding = 20.0f;

    public string GameId {
        get {
            return m_gameId;
        }

        set {
            m_gameId = value;
        }
    }

    public int RoundIndex {
        get {
            return m_roundIndex;
        }

        set {
            m_roundIndex = value;
        }
    }

    /// <summary>
    /// The first round uses the medium height and later rounds use the taller size. The same value
    /// sizes the header panel, offsets the scroll bar and positions the header widget, so these
    /// stay aligned.
    /// </summary>
    private float GetHeaderSize() {
        return m_roundIndex == 0 ? HeaderPanel.Sizes.Medium : HeaderPanel.Sizes.MediumWithMultipliers;
    }

    /// <summary>
    /// A round counts as finalized only when neither score is -1. For example, yourScore 120 with
    /// theirScore -1 selects the unfinalized header. The widget chosen here becomes m_headerWidget
    /// for the rest of PopulatePanel.
    /// </summary>
    private void ChooseHeaderWidget(WKGameRound gameRound) {
        if (gameRound.m_yourScore != -1 && gameRound.m_theirScore != -1) {
            m_headerWidget = m_finalizedHeaderWidget;
            m_finalizedHeaderWidget.gameObject.SetActiveRecursively(true);
            m_unfinalizedHeaderWidget.gameObject.SetActiveRecursively(false);
        } else {
            m_headerWidget = m_unfinalizedHeaderWidget;
            m_unfinalizedHeaderWidget.gameObject.SetActiveRecursively(true);
            m_finalizedHeaderWidget.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// The two sprite instances are parented to the UI panel and reused across activations rather
    /// than rebuilt.
    /// </summary>
    protected override void OnPanelInitialized() {
        m_draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();

        m_emptySpriteTop = Instantiate(
                m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
        m_emptySpriteBottom = Instantiate(
                m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;

        m_emptySpriteTop.parent = m_uiPanel.transform;
        m_emptySpriteBottom.parent = m_uiPanel.transform;
    }

    protected override void OnPanelActivated() {
        m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(GetHeaderSize(), 0.0f);

        PopulatePanel();

        m_dragPanelContents.draggablePanel = m_draggablePanel;
        // Resetting the flag keeps a share left pending by an earlier activation from blocking
        // clicks now.
        m_screenshotInProgress = false;
    }

    protected override void OnPanelDeactivated() {
        // Disable the SpringPanel component. If it is enabled this can cause
        // weird NGUI bugs where the panel is initially anchored in its final
        // dragged position. Even setting it to the expected position in
        // OnPanelActivated won't work because this component is enabled after
        // the call to OnPanelActivated.
        SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
        if (null != springPanel) {
            springPanel.enabled = false;
        }
    }

    protected override void OnTransitionStarting() {
        m_headerPanel.SetPanelHeight(GetHeaderSize());
    }

    /// <summary>
    /// Rebuilds all content from the stored game data, then positions elements top to bottom. Each
    /// lower element's position is taken from the measured bounds and padding of the one above it,
    /// so the order of steps matters.
    /// </summary>
    private void PopulatePanel() {
        WKGameData gameData = SocialCoreManager.GetInstance().GetGameData()[
                m_gameId] as WKGameData;
        WKGameRound gameRound = gameData.GetGameRound(m_roundIndex);

        // A round with no opponent score and no challenges from you is treated as not yet answered
        // by the opponent. Their score stays 0, their answers stay empty and their time bonus
        // shows "??".
        bool isChallenge = (
                -1 == gameRound.m_theirScore &&
                null == gameRound.m_yourChallenges);

        m_requiredTiles.Initialize(gameRound.m_requiredLetters, m_roundIndex == 2, false);
        m_bonusTiles.Initialize(
                gameRound.m_bonusLetters, m_roundIndex == 1, m_roundIndex == 2);

        // Kept for ShareAnswer, which passes these letters to the screenshot.
        m_requiredLetters = gameRound.m_requiredLetters;
        m_bonusLetters = gameRound.m_bonusLetters;

        if (null == m_scoreWidgets) {
            m_scoreWidgets = new List<ScoreWidget>();
        }

        ResetScrollPosition(m_uiPanel);

        Transform layoutTransform = m_layout.transform;

        // Destroy the score widgets that will be recycled.
        foreach (Transform child in layoutTransform) {
            GameObject.Destroy(child.gameObject);
        }

        // GameObject.Destroy takes effect later in the frame, so the layout and widget lists are
        // cleared explicitly to drop the old widgets right away.
        m_layout.ClearItems();
        m_scoreWidgets.Clear();

        ChooseHeaderWidget(gameRound);
        m_headerWidget.Initialize(m_roundIndex, gameData, gameRound);
        // The time bonus name labels copy the header's labels, so the header must be initialized
        // before this.
        m_yourNameTimeBonusLabel.text = m_headerWidget.m_yourNameLabel.text;
        m_theirNameTimeBonusLabel.text = m_headerWidget.m_theirNameLabel.text;

        string yourTimeBonus = "+" + gameRound.m_yourTimeBonus;
        string theirTimeBonus = isChallenge ? "??" : "+" + gameRound.m_theirTimeBonus;

        // A zero bonus drops the plus sign. For example, a bonus of 0 gives "+0", which becomes
        // "0", while 15 stays "+15".
        if (yourTimeBonus.Equals("+0")) {
            yourTimeBonus = "0";
        }

        if (theirTimeBonus.Equals("+0")) {
            theirTimeBonus = "0";
        }

        m_yourTimeBonusLabel.text = yourTimeBonus;
        m_theirTimeBonusLabel.text = theirTimeBonus;

        m_emptySpriteTop.localPosition = new Vector3(0.0f, FCGUI.ScreenTop, 0.0f);
        m_emptySpriteTop.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // One widget per category. The answer arrays are read with the same index, so they must be
        // at least as long as the category array (their answers only when the round is not a
        // challenge).
        for (int i = 0, cntI = gameRound.m_categories.Length; i < cntI; ++i) {
            Transform widgetTransform = Instantiate(
                    m_scoreWidgetPrefab, Vector3.zero, Quaternion.identity) as Transform;
            widgetTransform.parent = layoutTransform;
            widgetTransform.localPosition = Vector3.zero;
            widgetTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            ScoreWidget widget = widgetTransform.GetComponent<ScoreWidget>();
            int theirChallengeIndex = GetChallengeIndex(
                    i, gameRound.m_theirChallenges);
            int yourChallengeRejectionIndex = GetChallengeRejectionIndex(
                    i, gameRound.m_yourChallengeRejections);
            int yourChallengeIndex = GetChallengeIndex(i, gameRound.m_yourChallenges);
            int theirChallengeRejectionIndex = GetChallengeRejectionIndex(
                    i, gameRound.m_theirChallengeRejections);

            int yourScore;
            // Your score becomes -1, marking the answer as challenged, when the opponent
            // challenged answer i and you have no rejection for it. Otherwise the score is
            // calculated normally.
            if (theirChallengeIndex != -1 && yourChallengeRejectionIndex == -1) {
                yourScore = -1; // challenged
            } else {
                yourScore = FCUtility.CalculateScore(
                        m_roundIndex, gameRound.m_yourAnswers[i],
                        gameRound.m_requiredLetters, gameRound.m_bonusLetters);
            }

            int theirScore = 0;
            // The same rule applies in the other direction, and it is skipped entirely while the
            // opponent has not answered.
            if (!isChallenge) {
                if (yourChallengeIndex != -1 && theirChallengeRejectionIndex == -1) {
                    theirScore = -1; // challenged
                } else {
                    theirScore = FCUtility.CalculateScore(
                            m_roundIndex, gameRound.m_theirAnswers[i],
                            gameRound.m_requiredLetters, gameRound.m_bonusLetters);
                }
            }

            // The index returned by GetChallengeIndex is a position in the challenge list, and it
            // also selects the matching entry in the parallel message array.
            string theirChallengeMessage = (theirChallengeIndex == -1) ?
                    null : GetChallengeMessage(
                            theirChallengeIndex, gameRound.m_theirChallengeMessages);

            string yourChallengeMessage = (yourChallengeIndex == -1) ?
                    null : GetChallengeMessage(
                            yourChallengeIndex, gameRound.m_yourChallengeMessages);

            if (null != theirChallengeMessage) {
                // Adds an NGUI color-tagged prefix. A response line is appended only when the
                // challenged player has a rejection for this answer.
                theirChallengeMessage = "[CC0000]challenge: [-]" + theirChallengeMessage;

                if (yourChallengeRejectionIndex != -1) {
                    theirChallengeMessage +=
                            "\n[-][005BBD]response: [-]" + GetChallengeRejectionMessage(
                                    yourChallengeRejectionIndex,
                                    gameRound.m_yourChallengeResponseMessages);
                }
            }

            if (null != yourChallengeMessage) {
                yourChallengeMessage = "[005BBD]challenge: [-]" + yourChallengeMessage;

                if (theirChallengeRejectionIndex != -1) {
                    yourChallengeMessage += "\n[-][CC0000]response: [-]"
                            + GetChallengeRejectionMessage(
                                    theirChallengeRejectionIndex,
                                    gameRound.m_theirChallengeResponseMessages);
                }
            }

            // Answers that fail validation against the required letters are shown as empty.
            string yourAnswer = FCUtility.IsAnswerValid(
                    gameRound.m_yourAnswers[i], gameRound.m_requiredLetters) ?
                            gameRound.m_yourAnswers[i] : string.Empty;
            string theirAnswer = string.Empty;
            if (!isChallenge) {
                theirAnswer = FCUtility.IsAnswerValid(
                        gameRound.m_theirAnswers[i], gameRound.m_requiredLetters) ?
                                gameRound.m_theirAnswers[i] : string.Empty;
            }

            // Categories are numbered from 1 for display.
            widget.Initialize(
                    this, i + 1, gameRound.m_categories[i], yourAnswer, theirAnswer,
                    theirChallengeMessage, yourChallengeMessage,
                    m_dragPanelContents.gameObject, false, yourScore, theirScore);
            m_layout.AddItem(widget.GetComponent<LayoutItem>());
            m_scoreWidgets.Add(widget);
        }

        // Example: with ScreenTop 400, a header size of 100 and top padding 20, the header sits at
        // y 280.
        float headerPos = FCGUI.ScreenTop - GetHeaderSize() - m_scrollTopPadding;
        m_headerWidget.transform.localPosition =
                new Vector3(0.0f, headerPos, 0.0f);

        Bounds headerBounds = NGUIMath.CalculateRelativeWidgetBounds(m_headerWidget.transform);

        // When sharing is available, the sharing widget goes below the header and the layout below
        // it. Otherwise the sharing widget is hidden and the layout starts directly below the
        // header. Each gap is the measured bounds height plus that item's bottom padding.
        if (FCSharingManager.IsSharingAvailable()) {
            float sharingPos = headerPos - headerBounds.size.y -
                    m_headerWidget.GetComponent<LayoutItem>().m_paddingBottom;
            m_sharingWidget.localPosition = new Vector3(0.0f, sharingPos, 0.0f);

            Bounds sharingBounds = NGUIMath.CalculateRelativeWidgetBounds(m_sharingWidget);

            layoutTransform.localPosition = new Vector3(0.0f, sharingPos -
                    sharingBounds.size.y - m_sharingWidget.GetComponent<LayoutItem>().m_paddingBottom, 0.0f);
        } else {
            m_sharingWidget.gameObject.SetActiveRecursively(false);
            layoutTransform.localPosition = new Vector3(0.0f, headerPos -
                    headerBounds.size.y - m_headerWidget.GetComponent<LayoutItem>().m_paddingBottom, 0.0f);
        }

        // Must run before the layout items' positions are read below.
        m_layout.UpdateLayout();

        // Reposition the time bonus widget based on the final size of the layout.
        float nextLayoutItemStartY = layoutTransform.localPosition.y;
        // With no categories, the time bonus widget starts at the layout's own origin.
        LayoutItem lastLayoutItem = m_layout.m_layoutObjects.Count == 0 ?
                null : m_layout.m_layoutObjects[m_layout.m_layoutObjects.Count - 1];

        if (null != lastLayoutItem) {
            // The bottom of the last item is the layout y plus the item's local y minus its
            // height. For example, 100 + (-300) - 50 gives -250.
            nextLayoutItemStartY += lastLayoutItem.transform.localPosition.y - lastLayoutItem.m_layoutHeight;
        }

        m_timeBonusWidget.localPosition = new Vector3(
                0.0f, nextLayoutItemStartY - m_timeBonusWidget.GetComponent<LayoutItem>().m_paddingTop, 0.0f);

        Bounds timeBonusBounds = NGUIMath.CalculateRelativeWidgetBounds(m_timeBonusWidget);

        float yDelta = m_timeBonusWidget.localPosition.y - timeBonusBounds.size.y;
        // The bottom sprite sits one padding below the bottom of the time bonus widget.
        m_emptySpriteBottom.localPosition = new Vector3(0.0f, yDelta - m_scrollBottomPadding, 0.0f);
        m_emptySpriteBottom.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Returns the position of answerIndex in the challenges array, or -1 when it is absent or the
    /// array is null or empty. The first match wins. For example, challenges {3, 0} with
    /// answerIndex 0 returns 1.
    /// </summary>
    private int GetChallengeIndex(int answerIndex, int[] challenges) {
        if (null == challenges || 0 == challenges.Length) {
            return -1;
        }

        for (int i = 0, cntI = challenges.Length; i < cntI; ++i) {
            if (challenges[i] == answerIndex) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same lookup as GetChallengeIndex, applied to the rejection arrays.
    /// </summary>
    private int GetChallengeRejectionIndex(int answerIndex, int[] challengeRejections) {
        if (null == challengeRejections || 0 == challengeRejections.Length) {
            return -1;
        }

        for (int i = 0, cntI = challengeRejections.Length; i < cntI; ++i) {
            if (challengeRejections[i] == answerIndex) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns fallback text when the array is null or empty, the entry is null, or the trimmed
    /// entry is blank. Otherwise it returns the trimmed message.
    /// </summary>
    private string GetChallengeMessage(int challengeIndex, string[] challengeMessages) {
        if (null == challengeMessages || 0 == challengeMessages.Length) {
            return "(no reason given)";
        }

        string message = challengeMessages[challengeIndex];
        if (null == message) {
            return "(no reason given)";
        }

        message = message.Trim();
        if (message.Equals(string.Empty)) {
            return "(no reason given)";
        }

        return message;
    }

    /// <summary>
    /// Same fallbacks as GetChallengeMessage, applied to rejection responses.
    /// </summary>
    private string GetChallengeRejectionMessage(int rejectionIndex, string[] rejectionMessages) {
        if (null == rejectionMessages || 0 == rejectionMessages.Length) {
            return "(no reason given)";
        }

        string message = rejectionMessages[rejectionIndex];
        if (null == message) {
            return "(no reason given)";
        }

        message = message.Trim();
        if (message.Equals(string.Empty)) {
            return "(no reason given)";
        }

        return message;
    }

    public void OnCategoryNameClicked(ScoreWidget widget) {
        ShareAnswer(widget);
    }

    /// <summary>
    /// Builds a randomly named .jpg path in the images directory, makes sure the directory exists
    /// and cleans old temporary files. It then shows a modal spinner and starts the screenshot,
    /// which reports back through OnScreenshotFinished.
    /// </summary>
    private void ShareAnswer(ScoreWidget widget) {
        if (m_screenshotInProgress) {
            return;
        }

        m_screenshotInProgress = true;

        string randomName = FCSharingManager.GenerateEntryName();
        string screenshotName = randomName + ".jpg";

        var imagesDir = FCSharingManager.GetImagesDirectory();
        string screenshotPath = Path.Combine(
                imagesDir, screenshotName);

        Directory.CreateDirectory(imagesDir);

        FCSharingManager.CleanUpTempFiles(imagesDir);

        FCGUI.SetModalEnabled(true, false);
        FCGUI.SetSpinnerEnabled(true);

        m_screenshotCreator.TakeScreenshot(m_roundIndex, m_requiredLetters, m_bonusLetters,
                widget, -1.0f, 0.5f, ScreenshotCreator.ImageFormat.JPEG,
                screenshotPath, OnScreenshotFinished);
    }

    private void OnScreenshotFinished(byte[] pngBytes, string screenshotPath) {
        // The modal, spinner and in-progress flag are released before the result is checked, so
        // the UI unlocks even when the save failed.
        FCGUI.SetModalEnabled(false, false);
        FCGUI.SetSpinnerEnabled(false);
        m_screenshotInProgress = false;

        // A null path means the screenshot could not be saved, so the player sees an alert instead
        // of the share intent.
        if (null == screenshotPath) {
            FCUtility.ShowAlert("Unable to share",
                    "Image sharing failed because Categorical couldn't save a " +
                    "screenshot to temporary storage.", "Ok");
            return;
        }

        FCSharingManager.ShareByIntent("com.dalribex.categorical.free.images",
                screenshotPath, "image/jpeg");
    }
}
