/*
 * Shows one challenged answer: the category, the player's answer with its score, the opponent's
 * challenge message, accept and reject buttons, and a response input. Initialize fills in the
 * labels, then grows the background and shifts the widgets below by however much each label grew.
 * It adds that growth to the LayoutItem height so the panel's layout spaces the rows correctly.
 * Choosing a button through SetSelectedButton switches the highlight and, except for a first
 * Accept, animates the row by 46 units over 0.15 seconds. That animation also moves every layout
 * item below it plus the panel's submit button and bottom spacer. ChallengePanel reads
 * m_selectedButton, m_categoryNumber and GetChallengeResponseMessage when submitting.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChallengeWidget : CategoryWidgetBase
{
	/// <summary>
	/// None until the player picks; ChallengePanel refuses to submit while any widget is still
	/// None.
	/// </summary>
	public enum ButtonSelection
	{
		None,
		Accept,
		Reject
	}

	/// <summary>
	/// Wrapped in NGUI color tags, with [-] restoring the previous color for the message that
	/// follows.
	/// </summary>
	private const string CHALLENGE_PREFIX_TEXT = "[CC0000]challenge: [-]";

	// private vars
	private TransitionPanel m_parentPanel;

	///<summary>
	/// The list of transforms affected by the expansion which must be saved for the duration of the animation expansion
	///</summary>
	private List<Transform> m_affectedTransforms;

	public Color m_selectedButtonColor;
	public UILabel m_numberLabel;
	public UILabel m_categoryLabel;
	public UILabel m_youLabel;
	public UILabel m_themLabel;
	public UILabel m_answerLabel;
	public UILabel m_challengeLabel;
	public UIInput m_challengeResponseInput;
	public Transform m_challengeResponseBackgroundSprite;
	public UISlicedSprite m_categoryBackgroundSprite;
	public UISlicedSprite m_youBackgroundSprite;
	public UISlicedSprite m_buttonsBackgroundSprite;
	public UISlicedSprite m_youDividerSprite;
	public UISlicedSprite m_buttonsDividerSprite;
	public UISlicedSprite m_buttonsVerticalDividerSprite;
	public UISlicedSprite m_backgroundSprite;
	public UISlicedSprite m_sideBarSprite;
	public UISlicedSprite m_challengeBackgroundSprite;
	public UIButton m_acceptButton;
	public UIButton m_rejectButton;
	public UISlicedSprite m_acceptButtonHighlight;
	public UISlicedSprite m_rejectButtonHighlight;
	public ChallengeLines m_challengeLines;
	public ScoreTab m_youScoreTab;
	/// <summary>
	/// Read directly by ChallengePanel when validating and serializing the responses.
	/// </summary>
	public ButtonSelection m_selectedButton;
	/// <summary>
	/// The category index within the round, not the displayed row number; it is what gets sent as a
	/// rejected index.
	/// </summary>
	public int m_categoryNumber;

	/// <summary>
	/// Label heights are measured before and after the text is set, and each growth moves the
	/// widgets below it and adds to the LayoutItem height.
	/// </summary>
	public void Initialize(TransitionPanel parentPanel, int displayNumber, int categoryNumber, string category, string yourAnswer, string theirChallenge,
							GameObject forwardEventsTarget, int yourScore)
	{
		m_parentPanel = parentPanel;
		// Rebuilt on each animated selection change.
		m_affectedTransforms = null;

		m_selectedButton = ButtonSelection.None;
		m_categoryNumber = categoryNumber;

		// save the initial y size of category and answer labels so we can calculate the delta after
		float categoryInitPixelHeight = FCGUI.GetWidgetSize(m_categoryLabel).y;
		float answerInitPixelHeight = FCGUI.GetWidgetSize(m_answerLabel).y;

		// set the texts
		m_numberLabel.text = displayNumber.ToString();
		m_categoryLabel.text = category;
		m_answerLabel.text = yourAnswer;

		// Points the forward targets of the input background and both buttons at the drag contents
		// object passed in by the panel.
		UIForwardEvents forwardEvents = m_challengeResponseBackgroundSprite.GetComponent<UIForwardEvents>();
		if(null != forwardEvents)
		{
			forwardEvents.target = forwardEventsTarget;
		}

		forwardEvents = m_acceptButton.GetComponent<UIForwardEvents>();
		if(null != forwardEvents)
		{
			forwardEvents.target = forwardEventsTarget;
		}

		forwardEvents = m_rejectButton.GetComponent<UIForwardEvents>();
		if(null != forwardEvents)
		{
			forwardEvents.target = forwardEventsTarget;
		}

		m_youLabel.MakePixelPerfect();
		m_themLabel.MakePixelPerfect();

		// SetScore can reduce the answer label's line width, so it must run before the answer
		// height is measured below; a wide score can make the answer wrap.
		SetScore(yourScore);

		LayoutItem item = GetComponent<LayoutItem>();

		// save the layout item height
		item.m_layoutHeight = FCGUI.GetWidgetSize(m_backgroundSprite).y;

		// calculate the dynamic child heights and add them to the original size
		float categoryExpansionSize = FCGUI.GetWidgetSize(m_categoryLabel).y - categoryInitPixelHeight;
		// Growth of 1 pixel or less is ignored.
		if(categoryExpansionSize > 1f)
		{
			ExpandCategory(categoryExpansionSize);
			item.m_layoutHeight += categoryExpansionSize;
		}

		float answerImmediateHeight = FCGUI.GetWidgetSize(m_answerLabel).y;
		float answerExpansionSize = answerImmediateHeight - answerInitPixelHeight;

		// there's been an issue where some answers cause the panel to expand minutely(~1px) which causes the layout
		// to be off so we'll assume that being larger than 1px is a fairly good approximation for a one turn expansion
		// of our label.  AFAIK the category label doesn't need this check because the text clips vertically instead
		// of expanding sideways.
		if(answerExpansionSize > 1f)
		{
			ExpandAnswer(answerExpansionSize);
			item.m_layoutHeight += answerExpansionSize;

			// Passes the answer's old and new heights to the challenge lines.
			m_challengeLines.Expand(answerInitPixelHeight, answerImmediateHeight);
		}

		m_challengeLines.gameObject.SetActiveRecursively(false);

		// disable the challenge lines and re-enable them once the user has clicked on accept
		string challengeMessage = CHALLENGE_PREFIX_TEXT;
		// A null challenge shows a fallback reason after the prefix.
		challengeMessage += (theirChallenge == null ? "no reason given" : theirChallenge);

		// save the response height so we know how much to update our heights
		float challengeResponseInitPixelHeight = FCGUI.GetWidgetSize(m_challengeLabel).y;

		m_challengeLabel.text = challengeMessage;
		float challengeResponseExpansionSize = FCGUI.GetWidgetSize(m_challengeLabel).y - challengeResponseInitPixelHeight;
		if(challengeResponseExpansionSize > 1f)
		{
			ExpandChallengeMessage(challengeResponseExpansionSize);
			item.m_layoutHeight += challengeResponseExpansionSize;
		}

		// disable the text input and buttons while we're showing the reason for accepting
		m_challengeResponseInput.gameObject.SetActiveRecursively(false);
		m_youScoreTab.gameObject.SetActiveRecursively(false);

		// deactivate the highlight sprites
		m_acceptButtonHighlight.enabled = false;
		m_rejectButtonHighlight.enabled = false;
	}

	/// <summary>
	/// Measures the score label's width before and after setting the text. A negative change is
	/// clamped to 0, so nothing ever shrinks. When the growth exceeds 1 and the score is not -1,
	/// the tab background widens by that amount, while the challenge lines and the answer width
	/// shrink by it. For example, a change from 30 to 42 reduces lineWidth by 12 and moves the
	/// challenge icon by -6.
	/// </summary>
	public void SetScore(int yourScore)
	{
		float scoreSizeBefore = FCGUI.GetWidgetSize(m_youScoreTab.m_scoreLabel).x;
		m_youScoreTab.m_scoreLabel.text = "+" + yourScore;

		float scoreExpansionSize = Mathf.Max(0f, FCGUI.GetWidgetSize(m_youScoreTab.m_scoreLabel).x - scoreSizeBefore);
		if(scoreExpansionSize > 1f && yourScore != -1)
		{
			ExpandWidgetHorizontally(m_youScoreTab.m_backgroundSprite, scoreExpansionSize, false); // we don't want to expand the font size because it may have already been modified
			m_challengeLines.ExpandHorizontally(-scoreExpansionSize);
			m_youScoreTab.MoveChallengeIcon(-scoreExpansionSize / 2f);

			m_answerLabel.lineWidth -= (int)Mathf.Round(scoreExpansionSize);
		}
	}

	/// <summary>
	/// Always activates the tab, then shows either the score label (true) or the challenge icon
	/// (false), never both.
	/// </summary>
	public void SetScoreEnabled(bool enabled)
	{
		m_youScoreTab.gameObject.SetActiveRecursively(true);
		m_youScoreTab.m_scoreLabel.gameObject.SetActiveRecursively(enabled);
		m_youScoreTab.m_challengeIcon.gameObject.SetActiveRecursively(!enabled);
	}

	/// <summary>
	/// The background, side bar and category background grow by the full amount, the number label
	/// moves by half of it, and every widget below the category moves by the full amount.
	/// </summary>
	private void ExpandCategory(float expansionSize)
	{
		ExpandWidget(m_backgroundSprite, expansionSize, false);
		ExpandWidget(m_categoryBackgroundSprite, expansionSize, false);
		ExpandWidget(m_sideBarSprite, expansionSize, false);
		MoveWidget(m_numberLabel, expansionSize / 2f, false);

		MoveWidget(m_youDividerSprite, expansionSize, false);
		MoveWidget(m_youBackgroundSprite, expansionSize, false);
		MoveWidget(m_youLabel, expansionSize, false);
		MoveWidget(m_answerLabel, expansionSize, false);
		MoveTransform(m_challengeLines.transform, expansionSize, false);
		MoveTransform(m_youScoreTab.transform, expansionSize, false);

		MoveWidget(m_themLabel, expansionSize, false);
		MoveWidget(m_challengeLabel, expansionSize, false);
		MoveWidget(m_challengeBackgroundSprite, expansionSize, false);
		MoveTransform(m_challengeResponseInput.transform, expansionSize, false);

		MoveWidget(m_buttonsDividerSprite, expansionSize, false);
		MoveWidget(m_buttonsBackgroundSprite, expansionSize, false);
		MoveWidget(m_buttonsVerticalDividerSprite, expansionSize, false);

		MoveTransform(m_acceptButton.transform, expansionSize, false);
		MoveTransform(m_rejectButton.transform, expansionSize, false);
	}

	/// <summary>
	/// Only widgets at or below the answer are touched; the answer's own label and the score tab
	/// move by half the growth.
	/// </summary>
	private void ExpandAnswer(float expansionSize)
	{
		ExpandWidget(m_backgroundSprite, expansionSize, false);
		ExpandWidget(m_sideBarSprite, expansionSize, false);
		ExpandWidget(m_youBackgroundSprite, expansionSize, false);
		MoveWidget(m_youLabel, expansionSize / 2f, false);
		MoveTransform(m_youScoreTab.transform, expansionSize / 2f, false);

		MoveWidget(m_themLabel, expansionSize, false);

		MoveWidget(m_challengeLabel, expansionSize, false);
		MoveWidget(m_challengeBackgroundSprite, expansionSize, false);
		MoveTransform(m_challengeResponseInput.transform, expansionSize, false);

		MoveWidget(m_buttonsDividerSprite, expansionSize, false);
		MoveWidget(m_buttonsBackgroundSprite, expansionSize, false);
		MoveWidget(m_buttonsVerticalDividerSprite, expansionSize, false);

		MoveTransform(m_acceptButton.transform, expansionSize, false);
		MoveTransform(m_rejectButton.transform, expansionSize, false);
	}

	/// <summary>
	/// The challenge background grows and the them label moves by half; the input, the button row
	/// and the buttons move by the full amount.
	/// </summary>
	private void ExpandChallengeMessage(float expansionSize)
	{
		ExpandWidget(m_backgroundSprite, expansionSize, false);
		ExpandWidget(m_sideBarSprite, expansionSize, false);
		ExpandWidget(m_youBackgroundSprite, expansionSize, false);

		ExpandWidget(m_challengeBackgroundSprite, expansionSize, false);
		MoveWidget(m_themLabel, expansionSize / 2f, false);

		// move and resize challenge response input field
		MoveTransform(m_challengeResponseInput.transform, expansionSize, false);

		MoveWidget(m_buttonsDividerSprite, expansionSize, false);
		MoveWidget(m_buttonsBackgroundSprite, expansionSize, false);
		MoveWidget(m_buttonsVerticalDividerSprite, expansionSize, false);

		MoveTransform(m_acceptButton.transform, expansionSize, false);
		MoveTransform(m_rejectButton.transform, expansionSize, false);
	}

	public void AnimateChallengeExpansion(float durationSeconds, float yExpansion, List<Transform> affectedTransforms)
	{
		StartCoroutine(AnimateChallengeExpansionCoroutine(durationSeconds, yExpansion, affectedTransforms));
	}

	/// <summary>
	/// Velocity is yExpansion divided by durationSeconds, and each frame's step is clamped so the
	/// total never passes the target. The remainder is applied after the loop, so the total
	/// movement always equals yExpansion. For example, 46 over 0.15 seconds is about 306.7 per
	/// second, or roughly 5.1 per frame at 60 frames per second.
	/// </summary>
	private System.Collections.IEnumerator AnimateChallengeExpansionCoroutine(float durationSeconds, float yExpansion, List<Transform> affectedTransforms)
	{
		float endTime = Time.time + durationSeconds;
		float velocity = yExpansion / durationSeconds;
		float expansionRemaining = yExpansion;
		bool isGrowing = yExpansion > 0f;

		// Switching to Accept swaps the input for the challenge lines before the row shrinks;
		// switching to Reject shows the input only after the row has grown.
		if(m_selectedButton == ButtonSelection.Accept)
		{
			m_challengeResponseInput.gameObject.SetActiveRecursively(false);
			m_challengeLines.gameObject.SetActiveRecursively(true);
			SetScoreEnabled(false);
		}

		// Waits one frame before the first step.
		yield return 0;

		while(Time.time < endTime)
		{
			// check if we're going to overshoot the target ysize
			float frameDelta = Time.deltaTime * velocity;

			if(isGrowing)
			{
				frameDelta = (frameDelta > expansionRemaining ? expansionRemaining : frameDelta);
			}
			else
			{
				// With a negative expansion the comparison flips, because both values are
				// negative.
				frameDelta = (frameDelta < expansionRemaining ? expansionRemaining : frameDelta);
			}
			expansionRemaining -= frameDelta;

			// expand non-text widgets
			ExpandWidget(m_backgroundSprite, frameDelta, false);
			ExpandWidget(m_sideBarSprite, frameDelta, false);
			ExpandWidget(m_youBackgroundSprite, frameDelta, false);

			// The button row is moved, not stretched, so that it stays at the bottom of the
			// growing background.
			MoveWidget(m_buttonsBackgroundSprite, frameDelta, false);
			MoveWidget(m_buttonsDividerSprite, frameDelta, false);
			MoveWidget(m_buttonsVerticalDividerSprite, frameDelta, false);

			MoveTransform(m_acceptButton.transform, frameDelta, false);
			MoveTransform(m_rejectButton.transform, frameDelta, false);

			// Everything below this row moves by the same step.
			MoveTransformList(affectedTransforms, frameDelta);

			yield return 0;
		}

		// expand non-text widgets
		ExpandWidget(m_backgroundSprite, expansionRemaining, false);
		ExpandWidget(m_sideBarSprite, expansionRemaining, false);
		ExpandWidget(m_youBackgroundSprite, expansionRemaining, false);

		MoveWidget(m_buttonsBackgroundSprite, expansionRemaining, false);
		MoveWidget(m_buttonsDividerSprite, expansionRemaining, false);
		MoveWidget(m_buttonsVerticalDividerSprite, expansionRemaining, false);

		MoveTransform(m_acceptButton.transform, expansionRemaining, false);
		MoveTransform(m_rejectButton.transform, expansionRemaining, false);

		// Applies the leftover amount so that the end position is exact even when the loop ran
		// short.
		MoveTransformList(affectedTransforms, expansionRemaining);

		if(m_selectedButton == ButtonSelection.Reject)
		{
			m_challengeResponseInput.gameObject.SetActiveRecursively(true);
			m_challengeLines.gameObject.SetActiveRecursively(false);
			SetScoreEnabled(true);
		}
	}

	/// <summary>
	/// Null entries are skipped; Unity's == also treats destroyed objects as null.
	/// </summary>
	private void MoveTransformList(List<Transform> transforms, float yMovement)
	{
		for(int i = 0, count = transforms.Count; i < count; i++)
		{
			if(null == transforms[i])
			{
				continue;
			}

			MoveTransform(transforms[i], yMovement, false);
		}
	}

	public void OnAcceptButtonClicked()
	{
		SetSelectedButton(ButtonSelection.Accept);
	}

	public void OnRejectButtonClicked()
	{
		SetSelectedButton(ButtonSelection.Reject);
	}

	private void SetSelectedButton(ButtonSelection selection)
	{
		// Reselecting the current button does nothing, so repeated clicks cannot animate twice.
		if(m_selectedButton == selection)
		{
			return;
		}

		// save if we've transitioned from no reason to reason
		bool startingReasonTransition = (ButtonSelection.None == m_selectedButton && ButtonSelection.Accept == selection);
		
		m_selectedButton = selection;
		if(m_selectedButton == ButtonSelection.Accept)
		{
			m_acceptButtonHighlight.color = m_selectedButtonColor;
			m_acceptButtonHighlight.enabled = true;
			m_rejectButtonHighlight.enabled = false;
		}
		else if(m_selectedButton == ButtonSelection.Reject)
		{
			m_rejectButtonHighlight.color = m_selectedButtonColor;
			m_rejectButtonHighlight.enabled = true;
			m_acceptButtonHighlight.enabled = false;
		}

		// animate to a new state
		if(startingReasonTransition)
		{
			m_challengeResponseInput.gameObject.SetActiveRecursively(false);
			m_challengeLines.gameObject.SetActiveRecursively(true);
			SetScoreEnabled(false);
		}
		else
		{
			// update the list of bottom items only when the answer is being transitioned
			if(null == m_affectedTransforms)
			{
				m_affectedTransforms = new List<Transform>();
			}
			else
			{
				m_affectedTransforms.Clear();
			}

			// If the parent is not a ChallengePanel, the list stays empty and only this row's own
			// widgets move.
			ChallengePanel challengePanel = m_parentPanel.GetComponent<ChallengePanel>();
			if(null != challengePanel)
			{
				// add the spacer and submit button
				m_affectedTransforms.Add(challengePanel.m_emptySpriteBottom);
				m_affectedTransforms.Add(challengePanel.m_submitButton);

				// add the following list items
				List<LayoutItem> layoutItems = challengePanel.m_layout.GetLayoutItems();

				bool foundChallengeWidget = false;
				Transform thisTransform = this.transform;
				// Collects every layout item that comes after this row in layout order.
				for(int i = 0, count = layoutItems.Count; i < count; i++)
				{
					if(foundChallengeWidget)
					{
						m_affectedTransforms.Add(layoutItems[i].transform);
					}
					else if(layoutItems[i].transform == thisTransform)
					{
						foundChallengeWidget = true;
					}
				}
			}

			// A Reject is 46 units taller than an Accept, so None to Reject or Accept to Reject
			// grows the row and Reject to Accept shrinks it.
			float answerTransitionYSize = (selection == ButtonSelection.Reject ? 46f : -46f);
			AnimateChallengeExpansion(0.15f, answerTransitionYSize, m_affectedTransforms);
		}
	}

	/// <summary>
	/// Trimmed, so a whitespace-only response counts as empty, and ChallengePanel treats an empty
	/// response as a missing reason.
	/// </summary>
	public string GetChallengeResponseMessage()
	{
		return m_challengeResponseInput.text.Trim();
	}
}
