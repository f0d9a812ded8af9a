/*
 * Checks FCUtility against fixed inputs with expected results: answer validation, per-letter and
 * per-round scoring with challenges and rejections, the time bonus, and JSON escaping read back
 * through JsonFx.
 */
using Xunit;

// The game's own answer, scoring and escaping rules (FCUtility), as WKGameData, ScorePanel and the
// answer panels call them.
public class FCUtilityTests
{
	[Theory]
	[InlineData("Rose", "rs", true)]
	[InlineData("ROSE", "rs", true)]
	[InlineData("Ràs", "ar", true)]
	[InlineData("Tulip", "rs", false)]
	[InlineData("  ", "rs", false)]
	[InlineData(null, "rs", false)]
	public void AnAnswerIsValidWhenItHoldsEveryRequiredLetter(string answer, string required, bool valid)
	{
		// "ROSE" shows that case is ignored. "Ràs" passing for "ar" shows that à counts as a.
		// Blank and null answers are never valid.
		Assert.Equal(valid, FCUtility.IsAnswerValid(answer, required));
	}

	[Fact]
	public void LettersScoreByRoundMultipliersAndInvalidAnswersScoreNothing()
	{
		// "rose": r, s required; e bonus; o plain.
		Assert.Equal(1 + 1 + 1 + 2, FCUtility.CalculateScore(0, "Rose", "RS", "E"));
		// Round 1 raises only the bonus letter, to 4. In round 2 required letters score 2 and the
		// bonus letter 6, so "Rose" is 2+1+2+6 = 11.
		Assert.Equal(1 + 1 + 1 + 4, FCUtility.CalculateScore(1, "Rose", "RS", "E"));
		Assert.Equal(2 + 1 + 2 + 6, FCUtility.CalculateScore(2, "Rose", "RS", "E"));
		// "Tulip" lacks r and s, so it scores nothing in any round.
		Assert.Equal(0, FCUtility.CalculateScore(2, "Tulip", "RS", "E"));
	}

	[Fact]
	public void ARoundScoreDropsChallengedAnswersUnlessRejected()
	{
		string[] answers = { "rose", "rs", "" };
		int all = FCUtility.CalculateScore(0, answers, null, null, "rs", "e");
		// At round 0 "rose" scores 1+1+1+2 = 5 and "rs" scores 1+1 = 2. The empty answer is
		// invalid and adds 0.
		Assert.Equal(5 + 2, all);
		// Index 0 in the challenged list removes "rose", which leaves 2.
		Assert.Equal(2, FCUtility.CalculateScore(0, answers, new[] { 0 }, null, "rs", "e"));
		// The same index in the rejected list cancels the challenge, so "rose" counts again.
		Assert.Equal(all, FCUtility.CalculateScore(0, answers, new[] { 0 }, new[] { 0 }, "rs", "e"));
		Assert.Equal(0, FCUtility.CalculateScore(0, null, null, null, "rs", "e"));
	}

	[Fact]
	public void TheTimeBonusIsAPointForEachTenSecondsLeft()
	{
		Assert.Equal(0, FCUtility.CalculateTimeBonus(-3f));
		Assert.Equal(0, FCUtility.CalculateTimeBonus(9.9f));
		// 9.9 seconds gives 0, so partial tens are dropped. 120 seconds gives 12.
		Assert.Equal(12, FCUtility.CalculateTimeBonus(120f));
	}

	[Fact]
	public void EscapedTextReadsBackAsTheSameJsonString()
	{
		string text = "say \"hi\"\\ now\n\tok\u0001";
		string json = "{\"m_answers\":[\"" + FCUtility.EscapeJson(text) + "\"]}";
		// The text covers a quote, a backslash, a newline, a tab and a control character, and must
		// read back unchanged through the JSON reader.
		var parsed = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKAnswerAction>(json);
		Assert.Equal(text, parsed.m_answers[0]);
		Assert.Equal("", FCUtility.EscapeJson(null));
	}
}
