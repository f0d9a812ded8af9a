/*
 * One category row in a round: it shows the category and the player's answer, checks the answer
 * against the required letters when the input loses focus, tweens its background to a valid or
 * invalid color, shakes for a wrong non-blank answer, and shows the score for a valid one.
 * Initialize must run first; it sets the letters, the round and the collider, and it grows the row
 * when the category text wraps to more lines. FreezeWidget locks the row to its last validated
 * answer. The press, drag and select handlers stop a drag, for example a list scroll, from opening
 * the input.
 */
using System.Collections;
using UnityEngine;

public class CategoryWidget : CategoryWidgetBase
{
    private string m_requiredLetters;
    private string m_bonusLetters;
    private int m_roundIndex;
    private BoxCollider m_collider;

    private bool m_draggedDuringSelect;
    private bool m_isFrozen;
    private string m_lastValidatedString;

    private bool m_isRumbling;

    public Color m_invalidAnswerColor;
    public Color m_validAnswerColor;

    public float m_colorTweenDuration;

    public UILabel m_numberLabel;
    public UILabel m_scoreLabel;
    public UILabel m_categoryLabel;
    public UIInput m_answerInput;
    public UILabel m_answerInputLabel;
    public UISlicedSprite m_answerInputSprite;
    public UISlicedSprite m_backgroundSprite;
    public UISlicedSprite m_sideBarSprite;

    public void Initialize(
        int number,
        string category,
        string requiredLetters,
        string bonusLetters,
        int roundIndex,
        GameObject forwardEventsTarget)
    {
        // Both letter sets are stored in lower case before they are used for validation and
        // scoring.
        m_requiredLetters = requiredLetters.ToLower();
        m_bonusLetters = bonusLetters.ToLower();
        m_roundIndex = roundIndex;
        m_collider = this.GetComponent<BoxCollider>();

        m_isFrozen = false;
        m_lastValidatedString = string.Empty;
        m_isRumbling = false;

        // The label height is measured before the text is set, so any growth caused by wrapping
        // can be found afterwards.
        var originalYSize = FCGUI.GetWidgetSize(m_categoryLabel).y;

        m_numberLabel.text = number.ToString();
        m_categoryLabel.text = category;
        m_backgroundSprite.color = m_invalidAnswerColor;
        m_scoreLabel.gameObject.SetActiveRecursively(false);

        var forwardEvents = this.GetComponent<UIForwardEvents>();

        if (null != forwardEvents)
        {
            forwardEvents.target = forwardEventsTarget;
        }

        var layoutItem = this.GetComponent<LayoutItem>();
        layoutItem.m_layoutHeight = FCGUI.GetWidgetSize(m_backgroundSprite).y;

        // For example, a label that grows from 30 to 60 gives a diff of 30. The layout height
        // gains 30, the background and side bar grow by 30, the number label moves down 15 and the
        // answer parts move down 30. Growth under 1 unit is ignored.
        var categoryLabelYDiff = FCGUI.GetWidgetSize(m_categoryLabel).y - originalYSize;

        if (categoryLabelYDiff < 1.0f)
        {
            return;
        }

        layoutItem.m_layoutHeight += categoryLabelYDiff;

        Expand(categoryLabelYDiff);
    }

    /// <summary>
    /// Calling it more than once does nothing. Unvalidated edits are thrown away by putting back
    /// the last validated text, and NGUI's selection is cleared if it still points at this input.
    /// </summary>
    public void FreezeWidget()
    {
        if (m_isFrozen)
        {
            return;
        }

        m_isFrozen = true;
        m_answerInput.enabled = false;
        m_answerInputLabel.text = m_lastValidatedString;

        if (UICamera.selectedObject == m_answerInput.gameObject)
        {
            UICamera.selectedObject = null;
        }

        m_answerInput.selected = false;
    }

    public bool IsAnswerValid()
    {
        return FCUtility.IsAnswerValid(m_answerInputLabel.text, m_requiredLetters);
    }

    public void ValidateAnswer()
    {
        m_lastValidatedString = m_answerInputLabel.text;

        var answerIsValid = IsAnswerValid();

        StartCoroutine(TweenBackgroundColor(
            answerIsValid ? m_validAnswerColor : m_invalidAnswerColor,
            m_colorTweenDuration
        ));

        // A blank or whitespace-only answer is shown as invalid but does not shake the row.
        if (!m_answerInputLabel.text.Trim().Equals(string.Empty) && !answerIsValid)
        {
            RumbleWidget();
        }

        if (answerIsValid)
        {
            m_scoreLabel.text = string.Concat("+", FCUtility.CalculateScore(m_roundIndex, m_answerInputLabel.text, m_requiredLetters, m_bonusLetters));
        }

        m_scoreLabel.gameObject.SetActiveRecursively(answerIsValid);
    }

    public string GetAnswer()
    {
        return m_answerInputLabel.text;
    }

    /// <summary>
    /// If the color already matches, nothing happens. Each step waits one frame before it lerps,
    /// and the last line sets the exact target, including when the duration is 0 or less.
    /// </summary>
    private IEnumerator TweenBackgroundColor(Color targetColor, float duration)
    {
        float elapsedTime = 0.0f;
        Color startColor = m_backgroundSprite.color;

        if (startColor == targetColor)
        {
            yield break;
        }

        while (elapsedTime < duration)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
            m_backgroundSprite.color = Color.Lerp(startColor, targetColor, elapsedTime / duration);
        }

        m_backgroundSprite.color = targetColor;
    }

    /// <summary>
    /// A new rumble is ignored while one is running, so overlapping shakes can't move the saved
    /// middle position.
    /// </summary>
    private void RumbleWidget()
    {
        if (m_isRumbling)
        {
            return;
        }

        m_isRumbling = true;

        StartCoroutine(RumbleWidget(10.0f, 4, 0.12f));
    }

    /// <summary>
    /// The time starts half a cycle in, so PingPong starts at t = 0.5, the middle. For the 0.12 s,
    /// 4-cycle call, elapsed/secondsPerCycle runs from 0.5 to 4.5, sweeping the row ±deltaX and
    /// ending back at 0.5. On the last frame the loop breaks before it lerps and then puts the row
    /// back at the exact middle.
    /// </summary>
    private IEnumerator RumbleWidget(float deltaX, int cycles, float secondsPerCycle)
    {
        var trans = this.transform;

        var middlePos = trans.localPosition;
        var leftPos = middlePos;
        var rightPos = middlePos;

        leftPos.x -= deltaX;
        rightPos.x += deltaX;

        var elapsedTime = (secondsPerCycle / 2.0f);
        var duration = elapsedTime + (secondsPerCycle * cycles);

        while (elapsedTime < duration)
        {
            yield return null;

            elapsedTime += Time.deltaTime;

            if (elapsedTime >= duration)
            {
                break;
            }

            var t = Mathf.PingPong(elapsedTime / secondsPerCycle, 1.0f);
            trans.localPosition = Vector3.Lerp(leftPos, rightPos, t);
        }

        trans.localPosition = middlePos;
        m_isRumbling = false;
    }

    private void Expand(float expansionSize)
    {
        ExpandWidget(m_backgroundSprite, expansionSize, true);
        ExpandWidget(m_sideBarSprite, expansionSize, true);

        MoveWidget(m_numberLabel, expansionSize / 2.0f, true);
        MoveWidget(m_scoreLabel, expansionSize, true);
        MoveWidget(m_answerInputLabel, expansionSize, true);
        MoveWidget(m_answerInputSprite, expansionSize, true);

        ExpandBoxCollider(m_collider, expansionSize);
    }

    /// <summary>
    /// A new press clears the drag flag, so only a drag within the current press counts.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_draggedDuringSelect = false;
        }
    }

    private void OnDrag()
    {
        if (m_draggedDuringSelect)
        {
            return;
        }

        m_draggedDuringSelect = true;
    }

    /// <summary>
    /// A frozen row ignores selection. A selection that follows a drag is cancelled so scrolling
    /// doesn't focus the input, and deselection is always passed on.
    /// </summary>
    private void OnSelect(bool isSelected)
    {
        if (m_isFrozen)
        {
            return;
        }

        if (isSelected)
        {
            if (m_draggedDuringSelect)
            {
                UICamera.selectedObject = null;
            }
            else
            {
                m_answerInput.selected = isSelected;
            }
        }
        else
        {
            m_answerInput.selected = isSelected;
        }
    }
}
