// Stand-in for the Unity player (Unity is not here): loads the game's scene (SceneBuilder), runs its frames
// and takes typed commands in place of touches and the screen:
//   show               the active panel, the buttons a tap reaches, then its active labels and the enabled
//                      inputs, numbered, checked boxes, game lists, marks (sprites that show a state),
//                      pulsing objects, the alerts the last command raised, the ads on screen (the banner
//                      while it shows, an interstitial the last command showed) and the spinner state
//   type N TEXT        TEXT into input N (as show numbers them), then deselect it as a tap elsewhere would
//   tap METHOD [N]     the message a button sends: to the active panel, or to the N-th object under it
//                      that has METHOD (not when its button is hidden or not enabled; OnClick comes after a
//                      press and release)
//   wait SECONDS       let the game run
//   pause / resume     the application goes to the background and back
//   push [PAYLOAD]     a push notification arrives
//   quit
// After each command the frames run until the screen settles (no request, transition or spinner).
// Game time runs at real speed while a request is in flight (the scripts time requests with Time.time).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public class PlayerSession
{
	private const float FRAME = 1f / 30f;
	private const float SETTLE_LIMIT = 60f;

	// Objects that show a state without text, shown by name while active (and their widget enabled): the game
	// list's unread-chat bubble, a category pack's checkmark and lock.
	private static readonly HashSet<string> s_marks = new HashSet<string> { "m_chatBubbleSprite", "m_checkmark", "m_lock" };

	private readonly SceneBuilder m_scene = new SceneBuilder();
	private readonly List<UIInput> m_shownInputs = new List<UIInput>();
	private int m_interstitialsBefore;

	public bool Quit { get; private set; }

	public PlayerSession(string serverRoot, string dataPath)
	{
		if (!string.IsNullOrEmpty(dataPath))
		{
			EngineHost.DataPath = dataPath;
		}
		EngineHost.Quiet = Environment.GetEnvironmentVariable("PLAYER_LOG") == null;
		m_scene.Build(serverRoot);
		Settle(0.5f);
	}

	public TransitionPanel ActivePanel
	{
		get { return m_scene.TransitionManager.ActivePanel; }
	}

	/// <summary>
	/// Runs one typed command and returns what it prints.
	/// </summary>
	public string Run(string line)
	{
		string[] words = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return "";
		}
		if (words[0] != "show")
		{
			EtceteraAndroid.Shown.Clear();
			m_interstitialsBefore = MoPubAndroid.InterstitialsShown;
		}
		switch (words[0])
		{
			case "show":
				return Show();
			case "type":
				return Type(words);
			case "tap":
				return Tap(words);
			case "wait":
				Advance(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				Settle(0f);
				return "";
			case "push":
				// A push notification arriving: the plugin hands its payload to the game's push listener.
				PushManager.GetInstance().gameObject.SendMessage("OnPushNotificationsReceived", words.Length > 1 ? line.Trim().Substring(5) : "");
				Settle(0.5f);
				return "";
			case "pause":
				EngineHost.Pause(true);
				return "";
			case "resume":
				EngineHost.Pause(false);
				Settle(0.5f);
				return "";
			case "quit":
				Quit = true;
				PlayerPrefs.Save();
				return "";
			default:
				return "unknown command: " + words[0] + "\n";
		}
	}

	private string Show()
	{
		StringBuilder text = new StringBuilder();
		TransitionPanel panel = ActivePanel;
		text.Append("panel: ").Append(panel == null ? "(none)" : panel.GetType().Name).Append('\n');
		m_shownInputs.Clear();
		if (panel != null)
		{
			IEnumerable<string> buttons = panel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.Name.StartsWith("On") && m.Name.EndsWith("Clicked") && m.GetParameters().Length == 0).Select(m => m.Name).Distinct()
				.Where(m => Refusal(panel.gameObject, m, false) == null);
			text.Append("  buttons: ").Append(string.Join(" ", buttons)).Append('\n');
			int number = 0;
			foreach (Component widget in Under(panel.transform).SelectMany(t => t.GetComponents<Component>()))
			{
				UIInput input = widget as UIInput;
				UILabel label = widget as UILabel;
				if (input != null && input.enabled)
				{
					m_shownInputs.Add(input);
					text.Append("  input ").Append(m_shownInputs.Count).Append(' ').Append(input.name).Append(": ").Append(input.text.Length == 0 && !string.IsNullOrEmpty(input.defaultText) ? "(" + input.defaultText + ")" : input.text).Append('\n');
				}
				else if (label != null && label.enabled && !string.IsNullOrEmpty(label.text) && !IsInputLabel(label))
				{
					text.Append("  label ").Append(++number).Append(' ').Append(label.name).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
				}
				else if (widget is UISprite && widget.name.EndsWith("CheckSprite"))
				{
					text.Append("  checked ").Append(widget.name).Append('\n');
				}
				else if (widget is GameList)
				{
					text.Append("  list ").Append(widget.name).Append('\n');
				}
				else if (widget is Transform && s_marks.Contains(widget.name) && (widget.GetComponent<UIWidget>() == null || widget.GetComponent<UIWidget>().enabled))
				{
					text.Append("  mark ").Append(widget.name).Append(" (").Append(Owner(widget.transform).name).Append(")\n");
				}
				else if (widget is Pulsator && ((Pulsator)widget).IsPulsating())
				{
					text.Append("  pulsing ").Append(widget.transform.parent.name).Append('\n');
				}
			}
		}
		foreach (string alert in EtceteraAndroid.Shown)
		{
			text.Append("  alert: ").Append(alert).Append('\n');
		}
		if (AdMobAndroid.IsBannerShowing)
		{
			text.Append("  ad: banner\n");
		}
		if (MoPubAndroid.InterstitialsShown > m_interstitialsBefore)
		{
			text.Append("  ad: interstitial\n");
		}
		if (FCGUI.GetSpinnerEnabled())
		{
			text.Append("  (spinner)\n");
		}
		return text.ToString();
	}

	// The nearest object above with one of the game's scripts: the row a mark belongs to.
	private static Transform Owner(Transform mark)
	{
		Transform up = mark.parent;
		while (up.parent != null && !up.GetComponents<MonoBehaviour>().Any(c => c.GetType().Assembly == typeof(TransitionPanel).Assembly))
		{
			up = up.parent;
		}
		return up;
	}

	private bool IsInputLabel(UILabel label)
	{
		return m_shownInputs.Any(input => input.label == label);
	}

	private string Type(string[] words)
	{
		Show();
		int index = int.Parse(words[1]) - 1;
		if (index < 0 || index >= m_shownInputs.Count)
		{
			return "no input " + words[1] + "\n";
		}
		UIInput input = m_shownInputs[index];
		input.selected = true;
		input.text = words.Length > 2 ? words[2] : "";
		input.selected = false;
		Settle(0.2f);
		return "";
	}

	private string Tap(string[] words)
	{
		TransitionPanel panel = ActivePanel;
		if (panel == null)
		{
			return "no panel\n";
		}
		string method = words[1];
		GameObject target = panel.gameObject;
		if (words.Length > 2)
		{
			int index = int.Parse(words[2]) - 1;
			List<GameObject> candidates = Under(panel.transform).Select(t => t.gameObject).Where(go => HasMethod(go, method)).ToList();
			if (index < 0 || index >= candidates.Count)
			{
				return "no object " + words[2] + " with " + method + " (" + candidates.Count + " found)\n";
			}
			target = candidates[index];
		}
		else if (!HasMethod(target, method))
		{
			return panel.GetType().Name + " has no " + method + "\n";
		}
		string refusal = Refusal(target, method, words.Length > 2);
		if (refusal != null)
		{
			return refusal;
		}
		if (method == "OnClick")
		{
			// NGUI sends a touch as press, release, then click.
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}
		target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		Settle(0.5f);
		return "";
	}

	// Why a tap on METHOD of the target gets no touch (null: it gets one). NGUI gets no touch on a button that is
	// hidden (not active in the scene) or not enabled: the m_nameButton field of the script with
	// OnNameButtonClicked, else a row's own object.
	private static string Refusal(GameObject target, string method, bool row)
	{
		Component script = target.GetComponents<Component>().First(c => HasMethod(c, method));
		FieldInfo field = method.StartsWith("On") && method.EndsWith("Clicked") && method.Length > 9
			? script.GetType().GetField("m_" + char.ToLower(method[2]) + method.Substring(3, method.Length - 10)) : null;
		Component button = field != null ? field.GetValue(script) as Component : row ? target.transform : null;
		if (button != null && !button.gameObject.activeInHierarchy)
		{
			return method + ": the button is hidden\n";
		}
		UIButton uiButton = button != null ? button.GetComponent<UIButton>() : null;
		if (uiButton != null && !uiButton.isEnabled)
		{
			return method + ": the button is not enabled\n";
		}
		return null;
	}

	private static bool HasMethod(GameObject go, string method)
	{
		return go.GetComponents<Component>().Any(c => HasMethod(c, method));
	}

	private static bool HasMethod(Component c, string method)
	{
		return c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null;
	}

	private static IEnumerable<Transform> Under(Transform root)
	{
		if (!root.gameObject.active)
		{
			yield break;
		}
		yield return root;
		for (int i = 0; i < root.childCount; ++i)
		{
			foreach (Transform t in Under(root.GetChild(i)))
			{
				yield return t;
			}
		}
	}

	/// <summary>
	/// Runs frames for the given game time.
	/// </summary>
	public void Advance(float seconds)
	{
		float end = Time.time + seconds;
		while (Time.time < end && !Quit)
		{
			Step();
		}
	}

	/// <summary>
	/// Runs at least minimum seconds of frames, then until no request, transition or spinner is pending.
	/// </summary>
	public void Settle(float minimum)
	{
		float start = Time.time;
		while (Time.time - start < SETTLE_LIMIT)
		{
			bool busy = EngineHost.RequestsInFlight > 0 || FCGUI.GetSpinnerEnabled() || FCGUI.GetModalEnabled();
			if (!busy && Time.time - start >= minimum)
			{
				// Two more frames let callbacks that wait a frame run.
				Step();
				Step();
				if (EngineHost.RequestsInFlight == 0 && !FCGUI.GetSpinnerEnabled() && !FCGUI.GetModalEnabled())
				{
					return;
				}
			}
			Step();
		}
	}

	private void Step()
	{
		if (EngineHost.RequestsInFlight > 0)
		{
			// Real time while a request is in flight.
			Stopwatch watch = Stopwatch.StartNew();
			Thread.Sleep(5);
			EngineHost.Frame((float)watch.Elapsed.TotalSeconds);
		}
		else
		{
			EngineHost.Frame(FRAME);
		}
	}
}
