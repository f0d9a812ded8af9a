using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers: the answer and scoring rules, JSON escaping, label truncation, time text and alerts.
/// 
/// The rules, as the letter tiles show them: an answer is valid when, with accents folded
/// (CharacterNormalizer) and case ignored, it holds every required letter. A valid answer scores one
/// point a letter; a bonus letter scores BONUS_LETTER_POINTS instead. Round 2 doubles bonus letters;
/// round 3 doubles required letters and triples bonus letters (round indices 1 and 2, the tiles'
/// multiplier flags). A challenged answer scores nothing unless its player rejected the challenge.
/// </summary>
public static class FCUtility
{
	#region Constants

	public const int BONUS_LETTER_POINTS = 2;
	public const float TIME_BONUS_SECONDS_PER_POINT = 10.0f;

	#endregion

	#region Logging and Alerts

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void ShowAlert(string title, string message, string buttonText)
	{
		EtceteraAndroid.showAlert(title, message, buttonText);
	}

	#endregion

	#region Answers and Scores

	public static bool IsAnswerValid(string answer, string requiredLetters)
	{
		string normalizedAnswer = NormalizeLetters(answer);
		if (normalizedAnswer.Length == 0)
		{
			return false;
		}

		string normalizedRequired = NormalizeLetters(requiredLetters);
		for (int i = 0; i < normalizedRequired.Length; ++i)
		{
			if (normalizedAnswer.IndexOf(normalizedRequired[i]) == -1)
			{
				return false;
			}
		}
		return true;
	}

	public static int CalculateScore(int roundIndex, string answer, string requiredLetters, string bonusLetters)
	{
		if (!IsAnswerValid(answer, requiredLetters))
		{
			return 0;
		}

		string normalizedAnswer = NormalizeLetters(answer);
		string normalizedRequired = NormalizeLetters(requiredLetters);
		string normalizedBonus = NormalizeLetters(bonusLetters);
		int requiredMultiplier = (roundIndex == 2) ? 2 : 1;
		int bonusMultiplier = (roundIndex == 2) ? 3 : ((roundIndex == 1) ? 2 : 1);

		int score = 0;
		for (int i = 0; i < normalizedAnswer.Length; ++i)
		{
			char letter = normalizedAnswer[i];
			if (normalizedBonus.IndexOf(letter) != -1)
			{
				score += BONUS_LETTER_POINTS * bonusMultiplier;
			}
			else if (normalizedRequired.IndexOf(letter) != -1)
			{
				score += requiredMultiplier;
			}
			else
			{
				score += 1;
			}
		}
		return score;
	}

	/// <summary>
	/// The sum of the answers' scores. challenges and rejections hold category indices and may be null;
	/// a challenged index that is not among the rejections scores 0.
	/// </summary>
	public static int CalculateScore(int roundIndex, string[] answers, int[] challenges, int[] rejections, string requiredLetters, string bonusLetters)
	{
		if (null == answers)
		{
			return 0;
		}

		int score = 0;
		for (int i = 0; i < answers.Length; ++i)
		{
			if (Contains(challenges, i) && !Contains(rejections, i))
			{
				continue;
			}
			score += CalculateScore(roundIndex, answers[i], requiredLetters, bonusLetters);
		}
		return score;
	}

	/// <summary>
	/// One point for every whole TIME_BONUS_SECONDS_PER_POINT seconds left on the timer.
	/// </summary>
	public static int CalculateTimeBonus(float secondsLeft)
	{
		if (secondsLeft <= 0.0f)
		{
			return 0;
		}
		return (int)Mathf.Floor(secondsLeft / TIME_BONUS_SECONDS_PER_POINT);
	}

	private static bool Contains(int[] indices, int index)
	{
		return null != indices && Array.IndexOf(indices, index) != -1;
	}

	/// <summary>
	/// Lowercase letters and digits only, accents folded: "Él Niño!" gives "elnino".
	/// </summary>
	private static string NormalizeLetters(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}

		string normalized = CharacterNormalizer.Normalize(text).ToLowerInvariant();
		StringBuilder letters = new StringBuilder(normalized.Length);
		for (int i = 0; i < normalized.Length; ++i)
		{
			if (char.IsLetterOrDigit(normalized[i]))
			{
				letters.Append(normalized[i]);
			}
		}
		return letters.ToString();
	}

	#endregion

	#region Strings

	/// <summary>
	/// Escapes a string for use between double quotes in JSON. null gives an empty string.
	/// </summary>
	public static string EscapeJson(string text)
	{
		if (null == text)
		{
			return string.Empty;
		}

		StringBuilder escaped = new StringBuilder(text.Length + 8);
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			switch (c)
			{
				case '"': escaped.Append("\\\""); break;
				case '\\': escaped.Append("\\\\"); break;
				case '\n': escaped.Append("\\n"); break;
				case '\r': escaped.Append("\\r"); break;
				case '\t': escaped.Append("\\t"); break;
				case '\b': escaped.Append("\\b"); break;
				case '\f': escaped.Append("\\f"); break;
				default:
					if (c < ' ')
					{
						escaped.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						escaped.Append(c);
					}
					break;
			}
		}
		return escaped.ToString();
	}

	public static string PadStringWithZeroes(string text, int length)
	{
		return text.PadLeft(length, '0');
	}

	public static void TruncateLabel(UILabel label)
	{
		TruncateLabel(label, "...");
	}

	public static void TruncateLabel(UILabel label, string suffix)
	{
		TruncateLabel(label, label.lineWidth, suffix);
	}

	/// <summary>
	/// Shortens the label's text until it fits in maxWidth, ending it with suffix. A maxWidth of 0 or less
	/// leaves the text as it is.
	/// </summary>
	public static void TruncateLabel(UILabel label, float maxWidth, string suffix)
	{
		if (maxWidth <= 0.0f || FCGUI.GetWidgetSize(label).x <= maxWidth)
		{
			return;
		}

		string text = label.text;
		int length = text.Length;
		while (length > 0)
		{
			--length;
			label.text = text.Substring(0, length).TrimEnd() + suffix;
			if (FCGUI.GetWidgetSize(label).x <= maxWidth)
			{
				return;
			}
		}
	}

	/// <summary>
	/// A rough duration for the game list: 90 gives "1 minute", 7200 gives "2 hours".
	/// </summary>
	public static string GetFuzzyTime(long seconds)
	{
		if (seconds < 60)
		{
			return Plural(seconds, "second");
		}
		if (seconds < 3600)
		{
			return Plural(seconds / 60, "minute");
		}
		if (seconds < 86400)
		{
			return Plural(seconds / 3600, "hour");
		}
		if (seconds < 604800)
		{
			return Plural(seconds / 86400, "day");
		}
		return Plural(seconds / 604800, "week");
	}

	private static string Plural(long count, string unit)
	{
		return count + " " + unit + (count == 1 ? "" : "s");
	}

	#endregion

	#region Time

	private static readonly DateTime s_unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long CurrentUnixTimeMillis()
	{
		return (long)(DateTime.UtcNow - s_unixEpoch).TotalMilliseconds;
	}

	public static DateTime UnixTimeToDateTime(long millis)
	{
		return s_unixEpoch.AddMilliseconds(millis);
	}

	#endregion
}
