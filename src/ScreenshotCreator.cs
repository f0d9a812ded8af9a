using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Makes the image a player shares for one answer: a card with the round, the round's letter tiles,
/// the category and both answers, written to an image file. The card is an object of its own in the
/// scene, kept hidden; it is filled in and shown only while the image is taken. The renderer draws
/// it; this class reads the card's rectangle off the screen and saves it.
/// </summary>
public class ScreenshotCreator : MonoBehaviour
{
	#region Types

	public enum ImageFormat
	{
		PNG,
		JPEG
	}

	/// <summary>
	/// imageBytes is the saved file's content and imagePath its path; both are null when the image
	/// could not be saved.
	/// </summary>
	public delegate void ScreenshotFinishedDelegate(byte[] imageBytes, string imagePath);

	#endregion

	#region Member Data

	/// <summary>
	/// The card's root; inactive except while an image is taken.
	/// </summary>
	public GameObject m_card;
	public UILabel m_roundLabel;
	public UILabel m_categoryLabel;
	public UILabel m_yourAnswerLabel;
	public UILabel m_theirAnswerLabel;
	public LetterTileWidget m_requiredTiles;
	public LetterTileWidget m_bonusTiles;

	#endregion

	#region Public Methods

	/// <summary>
	/// Fills the card with the round and the widget's category and answers, waits delay seconds (a
	/// negative or zero delay waits one frame), reads the drawn card at the end of the frame and
	/// writes its image to path. The engine encodes PNG only, so both formats are written as PNG
	/// (image readers go by the content, not the ".jpg" name) and quality, the JPEG quality, is not
	/// used. The callback always comes, on a later frame.
	/// </summary>
	public void TakeScreenshot(int roundIndex, string requiredLetters, string bonusLetters, ScoreWidget widget,
		float delay, float quality, ImageFormat format, string path, ScreenshotFinishedDelegate callback)
	{
		StartCoroutine(TakeScreenshotCoroutine(roundIndex, requiredLetters, bonusLetters, widget, delay, path,
			callback));
	}

	#endregion

	#region Private Methods

	private IEnumerator TakeScreenshotCoroutine(int roundIndex, string requiredLetters, string bonusLetters,
		ScoreWidget widget, float delay, string path, ScreenshotFinishedDelegate callback)
	{
		ComposeCard(roundIndex, requiredLetters, bonusLetters, widget);

		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		else
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();

		byte[] imageBytes = CaptureCard();

		if (null != m_card)
		{
			m_card.SetActiveRecursively(false);
		}

		string savedPath = null;
		if (null != imageBytes && !string.IsNullOrEmpty(path))
		{
			try
			{
				File.WriteAllBytes(path, imageBytes);
				savedPath = path;
			}
			catch (Exception e)
			{
				FCUtility.Log("ScreenshotCreator: unable to write " + path + ": " + e.Message);
			}
		}

		if (null == savedPath)
		{
			imageBytes = null;
		}

		if (null != callback)
		{
			callback(imageBytes, savedPath);
		}
	}

	private void ComposeCard(int roundIndex, string requiredLetters, string bonusLetters, ScoreWidget widget)
	{
		if (null != m_card)
		{
			m_card.SetActiveRecursively(true);
		}

		if (null != m_roundLabel)
		{
			m_roundLabel.text = "Round " + (roundIndex + 1);
		}

		// Same tiles and multiplier marks as the answer, review and score panels show.
		if (null != m_requiredTiles)
		{
			m_requiredTiles.Initialize(requiredLetters, roundIndex == 2, false);
		}
		if (null != m_bonusTiles)
		{
			m_bonusTiles.Initialize(bonusLetters, roundIndex == 1, roundIndex == 2);
		}

		if (null != widget)
		{
			SetText(m_categoryLabel, widget.m_categoryLabel);
			SetText(m_yourAnswerLabel, widget.m_youAnswerLabel);
			SetText(m_theirAnswerLabel, widget.m_themAnswerLabel);
		}
	}

	private static void SetText(UILabel cardLabel, UILabel widgetLabel)
	{
		if (null != cardLabel)
		{
			cardLabel.text = (null == widgetLabel) ? string.Empty : widgetLabel.text;
		}
	}

	/// <summary>
	/// Reads the card's rectangle off the drawn screen: the card's bounds in UI units, whose origin is
	/// the screen's centre, times the pixels per unit.
	/// </summary>
	private byte[] CaptureCard()
	{
		Transform cardTransform = (null != m_card) ? m_card.transform : transform;
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cardTransform);
		Vector3 bottomLeft = cardTransform.localPosition + bounds.min;
		float scale = FCGUI.ScaleFactor;

		int width = Mathf.Max(1, Mathf.RoundToInt(bounds.size.x * scale));
		int height = Mathf.Max(1, Mathf.RoundToInt(bounds.size.y * scale));

		Texture2D texture = new Texture2D(width, height);
		texture.ReadPixels(new Rect(Screen.width / 2.0f + bottomLeft.x * scale,
			Screen.height / 2.0f + bottomLeft.y * scale, width, height), 0, 0);
		texture.Apply();
		byte[] imageBytes = texture.EncodeToPNG();
		Destroy(texture);

		return imageBytes;
	}

	#endregion
}
