using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the widget responsible for displaying score results.
/// </summary>
public class ScoreWidget : CategoryWidgetBase
{
    private TransitionPanel m_parentPanel;
    private List<Transform> m_affectedTransforms;

    public UILabel m_numberLabel;
    public UILabel m_categoryLabel;
    public UILabel m_youLabel;
    public UILabel m_themLabel;
    public UILabel m_youAnswerLabel;
    public UILabel m_themAnswerLabel;
    public UILabel m_youChallengeLabel;
    public UILabel m_themChallengeLabel;
    public UIInput m_challengeInput;
    public Transform m_challengeInputBackgroundSprite;
    public UISlicedSprite m_categoryBackgroundSprite;
    public UISlicedSprite m_youBackgroundSprite;
    public UISlicedSprite m_themBackgroundSprite;
    public UISlicedSprite m_youDividerSprite;
    public UISlicedSprite m_themDividerSprite;
    public UISlicedSprite m_backgroundSprite;
    public UISlicedSprite m_sideBarSprite;
    public UISlicedSprite m_youChallengeBackgroundSprite;
    public UISlicedSprite m_themChallengeBackgroundSprite;
    public ChallengeButton m_challengeButton;
    public ChallengeLines m_challengeLines;
    public ScoreTab m_youScoreTab;
    public ScoreTab m_themScoreTab;
    public UISprite m_shareIconSprite;

    // The state of the widget.
    public bool m_isChallenged;

    // The message after challenge.
    public string m_challengeMessage;

    /// <summary>
    /// Get the widget ready with all the texts.
    /// </summary>
    /// <param name="parentPanel"></param>
    /// <param name="number"></param>
    /// <param name="category"></param>
    /// <param name="yourAnswer"></param>
    /// <param name="theirAnswer"></param>
    /// <param name="yourChallenge"></param>
    /// <param name="theirChallenge"></param>
    /// <param name="forwardEventsTarget"></param>
    /// <param name="isReviewMode"></param>
    /// <param name="yourScore"></param>
    /// <param name="theirScore"></param>
    public void Initialize(TransitionPanel parentPanel, int number, string category,
        string yourAnswer, string theirAnswer, string yourChallenge, string theirChallenge,
        GameObject forwardEventsTarget, bool isReviewMode, int yourScore, int theirScore)
    {
        // Clearing the list makes a reused widget rebuild its affected transforms on the next
        // challenge click instead of moving stale ones.
        this.m_parentPanel = parentPanel;
        m_affectedTransforms = null;

        // Don't allow sharing if sharing is unavailable.
        if (false == FCSharingManager.IsSharingAvailable())
        {
            this.m_categoryBackgroundSprite.collider.enabled = false;
            this.m_shareIconSprite.enabled = false;
        }

        // Get the size of all components before they are changed.
        float originalCategoryLabelSize = FCGUI.GetWidgetSize(this.m_categoryLabel).y;
        float originalYourAnswerLabelSize = FCGUI.GetWidgetSize(this.m_youAnswerLabel).y;
        float originalTheirAnswerLabelSize = FCGUI.GetWidgetSize(this.m_themAnswerLabel).y;

        this.m_numberLabel.text = number.ToString();
        this.m_categoryLabel.text = category;
        this.m_youAnswerLabel.text = yourAnswer;
        this.m_themAnswerLabel.text = theirAnswer;
        m_challengeMessage = string.Empty;

        // Assign the correct parent targets to each component.
        UIForwardEvents forwardEvents = this.m_challengeButton.GetComponent<UIForwardEvents>();
        if (null != forwardEvents)
        {
            forwardEvents.target = forwardEventsTarget;
        }
        forwardEvents = this.m_challengeInputBackgroundSprite.GetComponent<UIForwardEvents>();
        if (null != forwardEvents)
        {
            forwardEvents.target = forwardEventsTarget;
        }
        forwardEvents = this.m_categoryBackgroundSprite.GetComponent<UIForwardEvents>();
        if (null != forwardEvents)
        {
            forwardEvents.target = forwardEventsTarget;
        }

        // You time and Their time labels have a fixed height so we just make them pixel perfect.
        m_youLabel.MakePixelPerfect();
        m_themLabel.MakePixelPerfect();

        // Set the scores.
        if (false == isReviewMode)
        {
            SetScores(yourScore, theirScore);
        }

        // Expand category label.
        LayoutItem layoutItem = GetComponent<LayoutItem>();
        // The row height starts at the unexpanded background height, and each expansion below adds
        // exactly what it grows the background by. This keeps the layout spacing equal to the
        // drawn height.
        layoutItem.m_layoutHeight = FCGUI.GetWidgetSize(m_backgroundSprite).y;

        float expandedCategoryLabelSize =
            FCGUI.GetWidgetSize(m_categoryLabel).y - originalCategoryLabelSize;
        // Only growth over one unit is applied, so rounding noise is ignored and text shorter than
        // the original never shrinks the row. For example, a label going from 20 to 60 high grows
        // the row by 40.
        if (expandedCategoryLabelSize > 1)
        {
            ExpandCategory(expandedCategoryLabelSize);
            layoutItem.m_layoutHeight += expandedCategoryLabelSize;
        }

        float expandedYourAnswerLabelSize =
            FCGUI.GetWidgetSize(m_youAnswerLabel).y - originalYourAnswerLabelSize;
        if (expandedYourAnswerLabelSize > 1)
        {
            ExpandYouAnswer(expandedYourAnswerLabelSize);
            layoutItem.m_layoutHeight += expandedYourAnswerLabelSize;
        }

        // The challenge lines get both the old and the new height, because they are resized to the
        // grown answer here rather than moved by ExpandThemAnswer.
        float newTheirAnswerLabelSize = FCGUI.GetWidgetSize(m_themAnswerLabel).y;
        float expandedTheirAnswerLabelSize = newTheirAnswerLabelSize - originalTheirAnswerLabelSize;
        if (expandedTheirAnswerLabelSize > 1)
        {
            ExpandThemAnswer(expandedTheirAnswerLabelSize);
            layoutItem.m_layoutHeight += expandedTheirAnswerLabelSize;

            // Expand Challenge Lines
            m_challengeLines.Expand(originalTheirAnswerLabelSize, newTheirAnswerLabelSize);
        }

        // Disable the challenge lines
        this.m_challengeLines.gameObject.SetActiveRecursively(false);

        // Decide whether the challenge or input button is needed.
        if (false == isReviewMode || string.IsNullOrEmpty(theirAnswer)
            || yourAnswer.ToLower().Equals(theirAnswer.ToLower()))
        {
            // In score mode, there is no challenge button.
            this.m_challengeButton.gameObject.SetActiveRecursively(false);
        }
        else
        {
            // In review mode, there is a challenge button.
            this.m_challengeButton.gameObject.SetActiveRecursively(true);
        }

        // Decide whether we need the challenge answer backgrounds in score mode or not.
        if (isReviewMode)
        {
            // In review mode, we don't show the score markers.
            this.m_youScoreTab.gameObject.SetActiveRecursively(false);
            // SetScores is skipped in review mode, so the tabs are hidden directly here.
            this.m_themScoreTab.gameObject.SetActiveRecursively(false);

            // "You" challenge boxes are not needed in review mode.
            this.m_youChallengeBackgroundSprite.gameObject.SetActiveRecursively(false);
            this.m_themChallengeBackgroundSprite.gameObject.SetActiveRecursively(false);
            this.m_youChallengeLabel.gameObject.SetActiveRecursively(false);
            this.m_themChallengeLabel.gameObject.SetActiveRecursively(false);
        }
        else
        {
            // Assign your challenge.
            if (null != yourChallenge)
            {
                // Make room for the challenge box.
                ExpandYouBackground(36f);
                // The fixed 36 must match the amount passed to ExpandYouBackground just above, or
                // the layout spacing and the drawn height drift apart.
                layoutItem.m_layoutHeight += 36f;
                m_youChallengeLabel.gameObject.SetActiveRecursively(true);
                m_youChallengeBackgroundSprite.gameObject.SetActiveRecursively(true);

                // get re-adjust the size of everything based on the number of lines.
                float originalYourChallengeLabelSize = FCGUI.GetWidgetSize(m_youChallengeLabel).y;

                m_youChallengeLabel.text = yourChallenge;
                float expandedYourChallengeLabelSize =
                    FCGUI.GetWidgetSize(m_youChallengeLabel).y - originalYourChallengeLabelSize;
                if (expandedYourChallengeLabelSize > 1)
                {
                    ExpandYouChallengeMessage(expandedYourChallengeLabelSize);
                    layoutItem.m_layoutHeight += expandedYourChallengeLabelSize;
                }
            }
            else
            {
                m_youChallengeLabel.gameObject.SetActiveRecursively(false);
                m_youChallengeBackgroundSprite.gameObject.SetActiveRecursively(false);
            }

            // Assign their challenge.
            if (null != theirChallenge)
            {
                // Make room for the challenge box.
                ExpandThemBackground(36f);
                // The fixed 36 must match the amount passed to ExpandThemBackground just above.
                layoutItem.m_layoutHeight += 36f;
                m_themChallengeLabel.gameObject.SetActiveRecursively(true);
                m_themChallengeBackgroundSprite.gameObject.SetActiveRecursively(true);

                // get re-adjust the size of everything based on the number of lines.
                float originalTheirChallengeLabelSize = FCGUI.GetWidgetSize(m_themChallengeLabel).y;

                m_themChallengeLabel.text = theirChallenge;
                float expandedTheirChallengeLabelSize =
                    FCGUI.GetWidgetSize(m_themChallengeLabel).y - originalTheirChallengeLabelSize;
                if (expandedTheirChallengeLabelSize > 1)
                {
                    ExpandThemChallengeMessage(expandedTheirChallengeLabelSize);
                    layoutItem.m_layoutHeight += expandedTheirChallengeLabelSize;
                }
            }
            else
            {
                m_themChallengeLabel.gameObject.SetActiveRecursively(false);
                m_themChallengeBackgroundSprite.gameObject.SetActiveRecursively(false);
            }
        }

        // At first, the widget is not challenged.
        m_challengeInput.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Set all relevant score texts.
    /// </summary>
    /// <param name="yourScore"></param>
    /// <param name="theirScore"></param>
    public void SetScores(int yourScore, int theirScore)
    {
        // Get old score widths.
        float yourOldScoreWidth = FCGUI.GetWidgetSize(m_youScoreTab.m_scoreLabel).x;
        // Widths are read before the new text is set, so each tab widens only by how much the
        // score text grew.
        float themOldScoreWidth = FCGUI.GetWidgetSize(m_themScoreTab.m_scoreLabel).x;

        m_youScoreTab.m_scoreLabel.text = "+" + yourScore;
        m_themScoreTab.m_scoreLabel.text = "+" + theirScore;

        // Get the new score widths and calculate the points to expand.
        float yourNewScoreWidth = Mathf.Max(0f, FCGUI.GetWidgetSize(m_youScoreTab.m_scoreLabel).x - yourOldScoreWidth);
        float themNewScoreWidth = Mathf.Max(0f, FCGUI.GetWidgetSize(m_themScoreTab.m_scoreLabel).x - themOldScoreWidth);
        // Expand if it's bigger than one
        if (yourNewScoreWidth > 1 && yourScore != -1)
        {
            ExpandWidgetHorizontally(m_youScoreTab.m_backgroundSprite, yourNewScoreWidth);
            // The answer line width shrinks by the same rounded amount, so the answer wraps before
            // reaching the wider tab. For example, a score text growing from 20 to 44 wide widens
            // the tab by 24 and narrows the answer by 24.
            m_youAnswerLabel.lineWidth -= (int)Mathf.Round(yourNewScoreWidth);
        }
        if (themNewScoreWidth > 1 && theirScore != -1)
        {
            ExpandWidgetHorizontally(m_themScoreTab.m_backgroundSprite, themNewScoreWidth);
            m_themAnswerLabel.lineWidth -= (int)Mathf.Round(themNewScoreWidth);
        }

        // Get rid of score tabs and icons if they are zeros.
        m_youScoreTab.gameObject.SetActiveRecursively(yourScore != 0);
        m_themScoreTab.gameObject.SetActiveRecursively(theirScore != 0);
        // Positive
        if (yourScore > 0)
        {
            m_youScoreTab.m_challengeIcon.gameObject.SetActiveRecursively(false);
        }
        // Negative
        else if (yourScore < 0)
        {
            m_youScoreTab.m_scoreLabel.gameObject.SetActiveRecursively(false);
        }
        // Get rid of score tabs and icons if they are zeros.
        // Positive
        if (theirScore > 0)
        {
            m_themScoreTab.m_challengeIcon.gameObject.SetActiveRecursively(false);
        }
        // Negative
        else if (theirScore < 0)
        {
            m_themScoreTab.m_scoreLabel.gameObject.SetActiveRecursively(false);
        }
    }

    #region Widget Expansion
    /// <summary>
    /// Expand the category label and move everything else.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandCategory(float expansionSize)
    {
        // Expand current sprite
        ExpandWidget(m_backgroundSprite, expansionSize);
        // Expand category background
        ExpandWidget(m_categoryBackgroundSprite, expansionSize);
        // Side bar sprite
        ExpandWidget(m_sideBarSprite, expansionSize);

        // Move number label
        MoveWidget(m_numberLabel, expansionSize / 2);

        // Move the youUnderLine by that expansion
        MoveWidget(m_youDividerSprite, expansionSize);

        // Move everything up
        MoveWidget(m_youBackgroundSprite, expansionSize);

        MoveWidget(m_youLabel, expansionSize);
        MoveWidget(m_youAnswerLabel, expansionSize);
        MoveWidget(m_youChallengeLabel, expansionSize);
        MoveWidget(m_youChallengeBackgroundSprite, expansionSize);

        // Move score tab as well.
        MoveTransform(m_youScoreTab.transform, expansionSize);

        // Move the themUnderLine by that expansion
        MoveWidget(m_themDividerSprite, expansionSize);

        // Move everything else up
        MoveWidget(m_themBackgroundSprite, expansionSize);

        MoveWidget(m_themLabel, expansionSize);
        MoveWidget(m_themAnswerLabel, expansionSize);
        MoveWidget(m_themChallengeLabel, expansionSize);
        MoveWidget(m_themChallengeBackgroundSprite, expansionSize);

        MoveTransform(m_challengeButton.transform, expansionSize);
        MoveTransform(m_challengeLines.transform, expansionSize);
        MoveTransform(m_challengeInput.transform, expansionSize);

        // Move score tab as well.
        MoveTransform(m_themScoreTab.transform, expansionSize);
    }

    /// <summary>
    /// Expand you answer label and move everything else.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandYouAnswer(float expansionSize)
    {
        // Expand current sprite
        ExpandWidget(m_backgroundSprite, expansionSize);
        ExpandWidget(m_sideBarSprite, expansionSize);

        ExpandWidget(m_youBackgroundSprite, expansionSize);
        MoveWidget(m_youChallengeLabel, expansionSize);
        MoveWidget(m_youChallengeBackgroundSprite, expansionSize);

        // Move everything up
        MoveWidget(m_youLabel, expansionSize / 2);
        MoveTransform(m_youScoreTab.transform, expansionSize / 2);

        // Move the themUnderLine by that expansion
        MoveWidget(m_themDividerSprite, expansionSize);

        MoveWidget(m_themBackgroundSprite, expansionSize);
        MoveWidget(m_themLabel, expansionSize);
        MoveWidget(m_themAnswerLabel, expansionSize);
        MoveWidget(m_themChallengeLabel, expansionSize);
        MoveWidget(m_themChallengeBackgroundSprite, expansionSize);

        MoveTransform(m_challengeButton.transform, expansionSize);
        MoveTransform(m_challengeLines.transform, expansionSize);
        MoveTransform(m_challengeInput.transform, expansionSize);

        // Move score tab as well.
        MoveTransform(m_themScoreTab.transform, expansionSize);
    }

    /// <summary>
    /// Expand them answer label and move everything else.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandThemAnswer(float expansionSize)
    {
        // Expand current sprite
        ExpandWidget(m_backgroundSprite, expansionSize);
        ExpandWidget(m_sideBarSprite, expansionSize);

        ExpandWidget(m_themBackgroundSprite, expansionSize);

        // The them label moves by half to stay centred in the grown them section.
        MoveWidget(m_themLabel, expansionSize / 2);

        MoveWidget(m_themChallengeLabel, expansionSize);
        MoveWidget(m_themChallengeBackgroundSprite, expansionSize);
        // The challenge lines are not moved here, because Initialize resizes them to the new
        // answer height instead.
        MoveTransform(m_challengeInput.transform, expansionSize);

        // Challenge button will also have to move because of the separation line within 
        // the user answers.
        MoveTransform(m_challengeButton.transform, expansionSize / 2);
        MoveTransform(m_themScoreTab.transform, expansionSize / 2);
    }

    /// <summary>
    /// Expand the you widget and move everything down.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandYouBackground(float expansionSize)
    {
        ExpandWidget(m_backgroundSprite, expansionSize);
        ExpandWidget(m_sideBarSprite, expansionSize);
        ExpandWidget(m_youBackgroundSprite, expansionSize);
        
        // Move the themUnderLine by that expansion
        MoveWidget(m_themDividerSprite, expansionSize);

        // Move everything else up
        MoveWidget(m_themBackgroundSprite, expansionSize);

        MoveWidget(m_themLabel, expansionSize);
        MoveWidget(m_themAnswerLabel, expansionSize);
        MoveWidget(m_themChallengeLabel, expansionSize);
        MoveWidget(m_themChallengeBackgroundSprite, expansionSize);
        
        MoveTransform(m_challengeButton.transform, expansionSize);
        MoveTransform(m_challengeLines.transform, expansionSize);
        MoveTransform(m_challengeInput.transform, expansionSize);

        // Move score tab as well.
        MoveTransform(m_themScoreTab.transform, expansionSize);
    }

    /// <summary>
    /// Expand the them widget and move everything down.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandThemBackground(float expansionSize)
    {
        // Unlike ExpandYouBackground, nothing is moved: only the backgrounds lengthen.
        ExpandWidget(m_backgroundSprite, expansionSize);
        ExpandWidget(m_sideBarSprite, expansionSize);
        ExpandWidget(m_themBackgroundSprite, expansionSize);
    }

    /// <summary>
    /// Expand the you challenge message and move everything down.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandYouChallengeMessage(float expansionSize)
    {
        ExpandWidget(m_backgroundSprite, expansionSize);
        ExpandWidget(m_sideBarSprite, expansionSize);
        ExpandWidget(m_youBackgroundSprite, expansionSize);
        ExpandWidget(m_youChallengeBackgroundSprite, expansionSize);

        // Move the themUnderLine by that expansion
        MoveWidget(m_themDividerSprite, expansionSize);

        // Move everything else up
        MoveWidget(m_themBackgroundSprite, expansionSize);

        MoveWidget(m_themLabel, expansionSize);
        MoveWidget(m_themAnswerLabel, expansionSize);
        MoveWidget(m_themChallengeLabel, expansionSize);
        MoveWidget(m_themChallengeBackgroundSprite, expansionSize);

        MoveTransform(m_challengeButton.transform, expansionSize);
        MoveTransform(m_challengeLines.transform, expansionSize);
        MoveTransform(m_challengeInput.transform, expansionSize);

        // Move score tab as well.
        MoveTransform(m_themScoreTab.transform, expansionSize);
    }

    /// <summary>
    /// Expand the them challenge lable and move everything else.
    /// </summary>
    /// <param name="expansionSize"></param>
    private void ExpandThemChallengeMessage(float expansionSize)
    {
        // Only backgrounds grow here; nothing is moved.
        ExpandWidget(m_backgroundSprite, expansionSize);
        ExpandWidget(m_sideBarSprite, expansionSize);
        ExpandWidget(m_themBackgroundSprite, expansionSize);
        ExpandWidget(m_themChallengeBackgroundSprite, expansionSize);
    }
    #endregion

    #region Challenge Expansion
    /// <summary>
    /// Expand widget to accommodate "challenge" mode. Moves widgets that are affected
    /// by the expansion immediately. 
    /// Note: after challenge mode is exited, those affected widgets would return to their 
    /// original positions, wherever the player left them.
    /// </summary>
    /// <param name="durationSeconds"></param>
    /// <param name="yExpansion"></param>
    /// <param name="affectedTransforms"></param>
    public void AnimateChallengeExpansion(float durationSeconds, float yExpansion, List<Transform> affectedTransforms)
    {
        // affectedTransforms must not be null, and its null entries are skipped. A negative
        // yExpansion shrinks the row back.
        StartCoroutine(
            AnimateChallengeExpansionCoroutine(durationSeconds, yExpansion, affectedTransforms));
    }
    private IEnumerator AnimateChallengeExpansionCoroutine(
        float durationSeconds, float yExpansion, List<Transform> affectedTransforms)
    {
        // Velocity spreads the change evenly over the duration. For example, 34 over 0.15 seconds
        // is about 227 per second, roughly 3.8 per frame at 60 frames per second. With zero
        // duration the loop is skipped and the whole amount is applied after it.
        float endTime = Time.time + durationSeconds;
        float velocity = yExpansion / durationSeconds;
        float expansionRemaining = yExpansion;

        // Growing and shrinking clamp the per-frame step from opposite sides.
        bool isGrowing = yExpansion > 0;

        // Disable challenge input box and lines when un-challenging.
        if (false == m_isChallenged)
        {
            m_challengeInput.gameObject.SetActiveRecursively(false);
            m_challengeLines.gameObject.SetActiveRecursively(false);
            m_challengeButton.SetIconActive(false);
        }

        yield return 0;
        while (Time.time < endTime)
        {
            float frameDelta = (Time.deltaTime * velocity);
            if (isGrowing)
            {
                // Both values are positive here, so the step is capped at what remains to avoid
                // overshooting.
                frameDelta = (frameDelta > expansionRemaining ? expansionRemaining : frameDelta);
            }
            else
            {
                // When shrinking, both values are negative, so the cap works from below.
                frameDelta = (frameDelta < expansionRemaining ? expansionRemaining : frameDelta);
            }

            expansionRemaining -= frameDelta;

            ExpandWidget(m_backgroundSprite, frameDelta);
            ExpandWidget(m_sideBarSprite, frameDelta);
            ExpandWidget(m_themBackgroundSprite, frameDelta);

            // The them label moves half the step to stay centred in the them section as it grows.
            MoveWidget(m_themLabel, frameDelta / 2);

            MoveTransformList(affectedTransforms, frameDelta);
            yield return 0;
        }

        // Ensure we've moved the exact amount by fast-forwarding through the remainder.
        ExpandWidget(m_backgroundSprite, expansionRemaining);
        ExpandWidget(m_sideBarSprite, expansionRemaining);
        ExpandWidget(m_themBackgroundSprite, expansionRemaining);

        MoveWidget(m_themLabel, expansionRemaining / 2);
        
        MoveTransformList(affectedTransforms, expansionRemaining);

        // We actually want to enable challenge input box after expansion is over.
        if (m_isChallenged)
        {
            m_challengeInput.gameObject.SetActiveRecursively(true);
            m_challengeLines.gameObject.SetActiveRecursively(true);
            m_challengeButton.SetIconActive(true);
        }
    }

    private void MoveTransformList(List<Transform> transforms, float yMovement)
    {
        var i = 0;
        // The count is read once, so the list must not change while it is being walked.
        var count = transforms.Count;
        while (i < count)
        {
            Transform currTransform = transforms[i];
            // Entries can be null or destroyed; those are skipped rather than failing the whole
            // move.
            if (null == currTransform)
            {
                ++i;
                continue;
            }

            MoveTransform(currTransform, yMovement);
            ++i;
        }
    }
    #endregion

    #region Event Callbacks
    /// <summary>
    /// Called from ChallengeButton game object.
    /// </summary>
    public void OnChallengeButtonClicked()
    {
        // The state is toggled before the animation starts, because the coroutine reads it to
        // decide what to hide or show.
        this.m_isChallenged = !this.m_isChallenged;

        if (null == m_affectedTransforms)
        {
            m_affectedTransforms = new List<Transform>();
        }
        else
        {
            m_affectedTransforms.Clear();
        }

        ReviewPanel reviewPanel = m_parentPanel.GetComponent<ReviewPanel>();
        if (null != reviewPanel)
        {
            // Move panel elements - including submit button and other categories below current one.
            m_affectedTransforms.Add(reviewPanel.m_emptySpriteBottom);
            m_affectedTransforms.Add(reviewPanel.m_submitButton);

            // Only layout items after this widget are pushed down. If this widget is not in the
            // layout, nothing from the layout is added. Without a ReviewPanel, the list stays
            // empty and only this row resizes.
            List<LayoutItem> layoutItems = reviewPanel.m_layout.GetLayoutItems();
            var categoryWidgetCount = layoutItems.Count;

            // Find all widgets further along than this one.
            bool isPastCurrentWidget = false;

            Transform currWidgetTransform = transform;

            var i = 0;
            while (i < categoryWidgetCount)
            {
                LayoutItem currWidget = layoutItems[i];
                if (isPastCurrentWidget)
                {
                    m_affectedTransforms.Add(currWidget.transform);
                }
                else if (currWidget.transform == currWidgetTransform)
                {
                    isPastCurrentWidget = true;
                }

                ++i;
            }
        }
        
        // The sign picks growing or shrinking, so the same 34 is opened and closed symmetrically.
        AnimateChallengeExpansion(0.15f, (m_isChallenged ? 34 : -34), m_affectedTransforms);
    }

    /// <summary>
    /// Delegated to the category name label.
    /// </summary>
    public void OnCategoryNameClicked()
    {
        // ScorePanel is checked first. If neither panel is present, the click is ignored.
        ScorePanel scorePanel = m_parentPanel.GetComponent<ScorePanel>();
        if (null != scorePanel)
        {
            scorePanel.OnCategoryNameClicked(this);
            return;
        }
        
        ReviewPanel reviewPanel = m_parentPanel.GetComponent<ReviewPanel>();
        if (null != reviewPanel)
        {
            reviewPanel.OnCategoryNameClicked(this);
            return;
        }
    }
    #endregion

    /// <summary>
    /// Returns the challenge message this thing currently has.
    /// </summary>
    /// <returns></returns>
    public string GetChallengeMessage()
    {
        // This returns the live input text, not m_challengeMessage.
        return this.m_challengeInput.text;
    }
}
