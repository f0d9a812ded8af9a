using UnityEngine;

/// <summary>
/// the widget at the top of the screen that shows the scores and user names for each player, and the round we're on
/// </summary>
public class ScoreHeaderWidget : MonoBehaviour
{
	#region Public Properties

	// the minimum width of the scores' background sprite
	public int m_minimumScoreWidth;

	public UILabel m_roundLabel;
	public UILabel m_yourNameLabel;
	public UILabel m_theirNameLabel;
	public UILabel m_yourScoreLabel;
	public UILabel m_theirScoreLabel;
	public UISlicedSprite m_scoreBackgroundSprite;
	public UISlicedSprite m_yourNameBackgroundSprite;
	public UISlicedSprite m_theirNameBackgroundSprite;

	#endregion

	#region Private Properties

	// for some reason the scores read 0 if you access the local transform directly, so we must cache the sizes in
	// separate variables on the first initialization.
	private float m_cachedYourScoreWidth;
	private float m_cachedTheirScoreWidth;
	private bool m_firstInitialization = true;

	#endregion

	#region Core Component Methods

	/// <summary>Initializes the score widget - assumes the scores will not change after this method has been called.</summary>
	public void Initialize(int roundIndex, WKGameData gameData, WKGameRound gameRound)
	{
		// Only the first call measures the labels before any score text is written by this method.
		if (m_firstInitialization)
		{
			m_cachedYourScoreWidth = FCGUI.GetWidgetSize(m_yourScoreLabel).x;
			m_cachedTheirScoreWidth = FCGUI.GetWidgetSize(m_theirScoreLabel).x;
			m_firstInitialization = false;
		}

		// we need to keep track of the "extra space" - the space separating the two widgets - because we move the score widget background
		// to the side if it's expanded so its size remains fixed
		float oldExtraWidth = Mathf.Max(m_cachedYourScoreWidth, m_cachedTheirScoreWidth);

		// Populate the round label.
		m_roundLabel.text = "Round " + (roundIndex + 1);

		// Populate the name labels with the names of the players.
		m_yourNameLabel.text = SocialCoreManager.GetInstance().GetLoggedInUsername();
		m_theirNameLabel.text = gameData.GetTheirDisplayName();

		// Populate the score labels for their scores, positioning them next to the name label.
		// we also need to expand the background sprite and move most contents to make the number of digits in the score fit
		// calculate your score if you're on the review panel - otherwise use your saved score
		string yourScoreString = "" + (gameRound.m_yourScore == -1 ?
			FCUtility.CalculateScore(roundIndex, gameRound.m_yourAnswers, null, null, gameRound.m_requiredLetters,
				gameRound.m_bonusLetters) + gameRound.m_yourTimeBonus : gameRound.m_yourScore);

		// if the other player hasn't taken their turn, we have to check if there's a challenges array
		string theirScoreString;
		// -1 marks a round with no saved score for that player.
		if (gameRound.m_theirScore == -1)
		{
			// if the current user hasn't taken their turn (m_yourScore is -1), then we should show ?? for the other score
			// if you've taken your turn but there's no challenge array yet, then it hasn't loaded yet, so we should show ??
			// once the challenge array is there, we can calculate their score
			// in the review status, we should show ?? only between the time they've taken their turn and the array is populated,
			// inclusive, else ??
			theirScoreString = gameRound.m_yourChallenges != null ?
				"" + (FCUtility.CalculateScore(roundIndex, gameRound.m_theirAnswers, gameRound.m_yourChallenges,
					null, gameRound.m_requiredLetters, gameRound.m_bonusLetters) + gameRound.m_theirTimeBonus) : "??";
		}
		else // use the saved score
		{
			theirScoreString = "" + gameRound.m_theirScore;
		}

		m_yourScoreLabel.text = yourScoreString;
		m_theirScoreLabel.text = theirScoreString;
		m_cachedYourScoreWidth = FCGUI.GetWidgetSize(m_yourScoreLabel).x;
		m_cachedTheirScoreWidth = FCGUI.GetWidgetSize(m_theirScoreLabel).x;

		// we need to calculate the width of the number in the low digit score to verify that the score widget is the correct size
		float newExtraWidth = Mathf.Max(m_cachedYourScoreWidth, m_cachedTheirScoreWidth) - oldExtraWidth;

		// use the minimum widget if the new extra widget isn't large enough
		if (m_scoreBackgroundSprite.transform.localScale.x + newExtraWidth < m_minimumScoreWidth)
		{
			// Clamp the growth so the background reaches the minimum, e.g. scale 60, growth 10,
			// minimum 80 gives growth 20.
			newExtraWidth = m_minimumScoreWidth - m_scoreBackgroundSprite.transform.localScale.x;
		}

		// if the score background sprite is expanding or shrinking, we need to move it AND the text AND the name background sprites
		if (Mathf.Abs(newExtraWidth) > 1.0f)
		{
			// The score background grows by exactly what each name background loses, so the row's
			// total width stays fixed.
			FCGUI.ExpandWidgetHorizontally(m_scoreBackgroundSprite, newExtraWidth, false);
			FCGUI.ExpandWidgetHorizontally(m_yourNameBackgroundSprite, -newExtraWidth, false);
			FCGUI.ExpandWidgetHorizontally(m_theirNameBackgroundSprite, -newExtraWidth, false);

			// Labels shift by half the growth, e.g. 10 pixels wider moves each 5 pixels, matching
			// the background's new centre.
			float moveOffset = newExtraWidth / 2.0f;

			FCGUI.MoveWidget(m_yourNameLabel, moveOffset, 0.0f, false);
			FCGUI.MoveWidget(m_theirNameLabel, moveOffset, 0.0f, false);
			FCGUI.MoveWidget(m_yourScoreLabel, moveOffset, 0.0f, false);
			FCGUI.MoveWidget(m_theirScoreLabel, moveOffset, 0.0f, false);

			// Name wrap width shrinks by the rounded growth (widens when negative), since
			// lineWidth is an integer.
			int wrapNumber = Mathf.RoundToInt(newExtraWidth);
			m_yourNameLabel.lineWidth -= wrapNumber;
			m_theirNameLabel.lineWidth -= wrapNumber;
		}

		// Truncation must come after the lineWidth change so names are cut to the adjusted width.
		FCUtility.TruncateLabel(m_yourNameLabel);
		FCUtility.TruncateLabel(m_theirNameLabel);
	}

	#endregion
}
