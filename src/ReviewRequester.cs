using UnityEngine;

/// <summary>
/// 
/// Asks for app review after the app has been opened a configurable number of times
/// Only works on android; does nothing on iOS.
/// 
/// </summary>
public class ReviewRequester : MonoBehaviour
{
	private const int NUM_LAUNCHES_BEFORE_REVIEW_REQUEST = 8;
	private const int HOURS_UNTIL_FIRST_REVIEW_PROMPT = 72;
	private const int HOURS_BETWEEN_REVIEW_PROMPTS = 5 * 24; // 5 days between prompts

	private const string REVIEW_REQUEST_TITLE = "Please rate us!";
	private const string REVIEW_REQUEST_MESSAGE = "Thanks for playing Categorical! If you're enjoying the game, please leave us a 5-star app review! We appreciate your support!";

	private const string REVIEW_REQUEST_IOS_ITUNES_URL = "http://itunes.apple.com/us/app/categorical/id000000000?mt=8";
	private const string REVIEW_REQUEST_IOS_ITUNES_URL_FREE = "http://itunes.apple.com/us/app/categorical-free/id000000001?mt=8";

	public static void AskForReview()
	{
#if UNITY_ANDROID
		EtceteraAndroid.askForReview(NUM_LAUNCHES_BEFORE_REVIEW_REQUEST, HOURS_UNTIL_FIRST_REVIEW_PROMPT,
			HOURS_BETWEEN_REVIEW_PROMPTS, REVIEW_REQUEST_TITLE, REVIEW_REQUEST_MESSAGE, false);
#endif
	}
}
