using UnityEngine;

/// <summary>
/// Writes a label's text in one character at a time, as if typed. AnimateLabel takes the label's
/// current text as the text to write; StopAnimating puts the whole text back at once. NGUI colour
/// tags ("[29803E]", "[-]") are written whole, so a tag never shows half typed.
/// </summary>
public class LabelAnimator : MonoBehaviour
{
	#region Member Data

	/// <summary>
	/// The label written in.
	/// </summary>
	public UILabel m_label;

	/// <summary>
	/// Characters written per second.
	/// </summary>
	public float m_charactersPerSecond = 30f;

	/// <summary>
	/// Seconds the label stays empty before the first character is written.
	/// </summary>
	public float m_startDelay = 0f;

	private bool m_isAnimating;
	private string m_fullText;
	private int m_visibleCharCount;
	private int m_writtenCharCount;
	private float m_elapsedTime;

	#endregion

	#region Public Methods

	/// <summary>
	/// Clears the label and starts writing its current text back in. A running animation starts over.
	/// </summary>
	public void AnimateLabel()
	{
		if (null == m_label)
		{
			return;
		}

		if (m_isAnimating)
		{
			StopAnimating();
		}

		m_fullText = (null == m_label.text) ? string.Empty : m_label.text;
		m_visibleCharCount = CountVisibleChars(m_fullText);
		m_writtenCharCount = 0;
		m_elapsedTime = 0f;

		if (0 == m_visibleCharCount)
		{
			return;
		}

		m_isAnimating = true;
		m_label.text = GetTextPrefix(m_fullText, 0);
	}

	/// <summary>
	/// Ends the animation and shows the whole text.
	/// </summary>
	public void StopAnimating()
	{
		if (!m_isAnimating)
		{
			return;
		}

		m_isAnimating = false;
		if (null != m_label)
		{
			m_label.text = m_fullText;
		}
	}

	public bool IsAnimating()
	{
		return m_isAnimating;
	}

	/// <summary>
	/// True once the running animation has written at least one character.
	/// </summary>
	public bool IsFirstCharWritten()
	{
		return m_writtenCharCount > 0;
	}

	#endregion

	#region MonoBehaviour Methods

	private void Update()
	{
		if (!m_isAnimating)
		{
			return;
		}

		m_elapsedTime += Time.deltaTime;

		float writingTime = m_elapsedTime - m_startDelay;
		if (writingTime <= 0f)
		{
			return;
		}

		// The first character is written as soon as the delay is over.
		int charCount = 1 + (int)(writingTime * m_charactersPerSecond);
		if (charCount >= m_visibleCharCount)
		{
			m_writtenCharCount = m_visibleCharCount;
			StopAnimating();
			return;
		}

		if (charCount != m_writtenCharCount)
		{
			m_writtenCharCount = charCount;
			m_label.text = GetTextPrefix(m_fullText, charCount);
		}
	}

	private void OnDisable()
	{
		// A hidden label is never left half written.
		StopAnimating();
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Length of the colour tag starting at index, or 0 when there is none there.
	/// </summary>
	private static int GetColorTagLength(string text, int index)
	{
		if ('[' != text[index])
		{
			return 0;
		}

		if (index + 2 < text.Length && '-' == text[index + 1] && ']' == text[index + 2])
		{
			return 3;
		}

		if (index + 7 < text.Length && ']' == text[index + 7])
		{
			for (int i = index + 1; i < index + 7; ++i)
			{
				if (!System.Uri.IsHexDigit(text[i]))
				{
					return 0;
				}
			}
			return 8;
		}

		return 0;
	}

	private static int CountVisibleChars(string text)
	{
		int count = 0;
		int i = 0;
		while (i < text.Length)
		{
			int tagLength = GetColorTagLength(text, i);
			if (tagLength > 0)
			{
				i += tagLength;
				continue;
			}
			++count;
			++i;
		}
		return count;
	}

	/// <summary>
	/// The text up to and including its charCount-th visible character, with every colour tag met on
	/// the way.
	/// </summary>
	private static string GetTextPrefix(string text, int charCount)
	{
		int count = 0;
		int i = 0;
		while (i < text.Length)
		{
			int tagLength = GetColorTagLength(text, i);
			if (tagLength > 0)
			{
				i += tagLength;
				continue;
			}
			if (count == charCount)
			{
				break;
			}
			++count;
			++i;
		}
		return text.Substring(0, i);
	}

	#endregion
}
