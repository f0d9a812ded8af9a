// Stand-in for NGUI 2.x's UILabel (NGUI is not here): keeps its text and draws nothing. Its size is worked
// out as a plain font would print it: each visible character half the font size wide, each line one font
// size high, words wrapped at lineWidth (in units, 0 = no wrapping) and colour codes such as [29803E] and
// [-] taking no room. The font size is the label's localScale.y when that was set above 1 (NGUI sizes a
// label by its scale), else DefaultFontSize. relativeSize times localScale gives that printed size.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public const float DefaultFontSize = 20f;
	public const float CharacterWidth = 0.5f;

	[SerializeField] private string mText = string.Empty;
	[SerializeField] private int mLineWidth = 0;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}

	// The text as printed: wrapped at lineWidth with line breaks, colour codes kept.
	public string processedText
	{
		get { return string.Join("\n", Wrap(mText, MaxCharactersPerLine()).ToArray()); }
	}

	public override Vector2 relativeSize
	{
		get
		{
			Vector2 printed = PrintedSize();
			Vector3 scale = cachedTransform.localScale;
			return new Vector2(printed.x / NonZero(scale.x), printed.y / NonZero(scale.y));
		}
	}

	// The size of the text as wrapped (the same as relativeSize here).
	public Vector2 actualRelativeSize
	{
		get { return relativeSize; }
	}

	// Scales the label to its font size, as a pixel-perfect label is.
	public override void MakePixelPerfect()
	{
		float size = FontSize();
		cachedTransform.localScale = new Vector3(size, size, 1f);
		RoundPosition();
	}

	private float FontSize()
	{
		float scale = cachedTransform.localScale.y;
		return scale > 1f ? scale : DefaultFontSize;
	}

	private int MaxCharactersPerLine()
	{
		if (mLineWidth <= 0)
		{
			return 0;
		}
		return Mathf.Max(1, Mathf.FloorToInt(mLineWidth / (CharacterWidth * FontSize())));
	}

	// Printed width and height in units; an empty label is one line high and no wider than nothing.
	private Vector2 PrintedSize()
	{
		List<string> lines = Wrap(mText, MaxCharactersPerLine());
		int widest = 0;
		foreach (string line in lines)
		{
			widest = Mathf.Max(widest, VisibleLength(line));
		}
		float size = FontSize();
		return new Vector2(widest * CharacterWidth * size, lines.Count * size);
	}

	private static float NonZero(float value)
	{
		return Mathf.Abs(value) < 1e-6f ? 1f : value;
	}

	// Greedy word wrap by visible characters; a word longer than a line is broken.
	private static List<string> Wrap(string text, int maxCharacters)
	{
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
		{
			if (maxCharacters <= 0)
			{
				lines.Add(paragraph);
				continue;
			}
			StringBuilder line = new StringBuilder();
			int lineLength = 0;
			foreach (string word in paragraph.Split(' '))
			{
				string rest = word;
				int restLength = VisibleLength(rest);
				if (lineLength > 0 && lineLength + 1 + restLength <= maxCharacters)
				{
					line.Append(' ').Append(rest);
					lineLength += 1 + restLength;
					continue;
				}
				if (lineLength > 0)
				{
					lines.Add(line.ToString());
					line.Length = 0;
					lineLength = 0;
				}
				while (restLength > maxCharacters)
				{
					int cut = IndexAfterVisible(rest, maxCharacters);
					lines.Add(rest.Substring(0, cut));
					rest = rest.Substring(cut);
					restLength = VisibleLength(rest);
				}
				line.Append(rest);
				lineLength = restLength;
			}
			lines.Add(line.ToString());
		}
		return lines;
	}

	private static int VisibleLength(string text)
	{
		int count = 0;
		for (int i = 0; i < text.Length; i++)
		{
			int code = CodeLength(text, i);
			if (code > 0)
			{
				i += code - 1;
			}
			else
			{
				count++;
			}
		}
		return count;
	}

	// The index just past the first n visible characters.
	private static int IndexAfterVisible(string text, int n)
	{
		int count = 0;
		int i = 0;
		while (i < text.Length && count < n)
		{
			int code = CodeLength(text, i);
			if (code > 0)
			{
				i += code;
			}
			else
			{
				i++;
				count++;
			}
		}
		return i;
	}

	// The length of a colour code ([RRGGBB] or [-]) starting at i, else 0.
	private static int CodeLength(string text, int i)
	{
		if (text[i] != '[')
		{
			return 0;
		}
		if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
		{
			return 3;
		}
		if (i + 7 < text.Length && text[i + 7] == ']')
		{
			for (int j = i + 1; j < i + 7; j++)
			{
				if (!System.Uri.IsHexDigit(text[j]))
				{
					return 0;
				}
			}
			return 8;
		}
		return 0;
	}
}
