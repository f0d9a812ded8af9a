using System.Collections;
using UnityEngine;

/// <summary>
/// Web player build helpers. The web player cannot share an image, so tapping an answer there only
/// flashes the black screen.
/// </summary>
public class FCWebPlayerUtil : MonoBehaviour
{
	/// <summary>
	/// Covers the screen with the black screen for fadeDuration + holdDuration seconds. The cover is
	/// run by an object of its own, which removes itself afterwards.
	/// </summary>
	public static void BeginBlackScreenFade(float fadeDuration, float holdDuration)
	{
		GameObject runner = new GameObject("FCWebPlayerUtil");
		FCWebPlayerUtil util = runner.AddComponent<FCWebPlayerUtil>();
		util.StartCoroutine(util.BlackScreenCoroutine(fadeDuration + holdDuration));
	}

	private IEnumerator BlackScreenCoroutine(float duration)
	{
		FCGUI.SetBlackScreenEnabled(true);
		yield return new WaitForSeconds(duration);
		FCGUI.SetBlackScreenEnabled(false);
		Destroy(gameObject);
	}
}
