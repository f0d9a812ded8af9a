// Stand-in for the Prime31 Etcetera plugin's EtceteraAndroid (there is no device dialog here): the alert
// and the review prompt are printed to the console as one line each. The callers wait for no answer.
// Alerts are also kept in Shown, for the player's screen (show) to list.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public static readonly List<string> Shown = new List<string>();

	public static void showAlert(string title, string message, string positiveButton)
	{
		string alert = OneLine(title) + ": " + OneLine(message) + " [" + OneLine(positiveButton) + "]";
		Shown.Add(alert);
		Console.Out.WriteLine("[alert] " + alert);
	}

	// The real plugin counts launches and hours before it prompts; the stand-in prints every request.
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts,
		string title, string message, bool isAmazonAppStore)
	{
		Console.Out.WriteLine("[review] " + OneLine(title) + ": " + OneLine(message));
	}

	private static string OneLine(string text)
	{
		return (text ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
	}
}
