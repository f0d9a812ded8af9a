using UnityEngine;

/// <summary>
/// The GUI's global state and measures: the modal input block, the progress spinner and black screen,
/// the screen's edges and sizes in UI units, and widget size and move helpers.
/// 
/// The UI is laid out for BASE_SCREEN_WIDTH x BASE_SCREEN_HEIGHT units, centred on the root; the
/// screen is scaled to fit its narrower side, as ResolutionSetup does, so a wider screen shows more
/// units across (for 480x800 pixels the UI is 320 x 533 units).
/// </summary>
public static class FCGUI
{
	#region Constants

	public const float BASE_SCREEN_WIDTH = 320.0f;
	public const float BASE_SCREEN_HEIGHT = 480.0f;

	#endregion

	#region State

	private static bool s_modalEnabled = false;
	private static bool s_spinnerEnabled = false;
	private static bool s_blackScreenEnabled = false;

	/// <summary>
	/// Blocks input, the back key included, while true. The second argument is taken for the callers'
	/// form and changes nothing.
	/// </summary>
	public static void SetModalEnabled(bool enabled, bool fade = false)
	{
		s_modalEnabled = enabled;
	}

	public static bool GetModalEnabled()
	{
		return s_modalEnabled;
	}

	public static void SetSpinnerEnabled(bool enabled)
	{
		s_spinnerEnabled = enabled;
	}

	public static bool GetSpinnerEnabled()
	{
		return s_spinnerEnabled;
	}

	public static void SetBlackScreenEnabled(bool enabled)
	{
		s_blackScreenEnabled = enabled;
	}

	#endregion

	#region Screen Measures

	/// <summary>
	/// Pixels per UI unit.
	/// </summary>
	public static float ScaleFactor
	{
		get { return Mathf.Min((float)Screen.width / BASE_SCREEN_WIDTH, (float)Screen.height / BASE_SCREEN_HEIGHT); }
	}

	public static float BaseScreenWidth
	{
		get { return BASE_SCREEN_WIDTH; }
	}

	public static float ScreenWidth
	{
		get { return Screen.width / ScaleFactor; }
	}

	public static float ScreenHeight
	{
		get { return Screen.height / ScaleFactor; }
	}

	public static float ScreenTop
	{
		get { return ScreenHeight / 2.0f; }
	}

	public static float ScreenBottom
	{
		get { return -ScreenHeight / 2.0f; }
	}

	public static float ScreenLeft
	{
		get { return -ScreenWidth / 2.0f; }
	}

	public static float ScreenRight
	{
		get { return ScreenWidth / 2.0f; }
	}

	#endregion

	#region Widgets

	/// <summary>
	/// The drawn size of a widget: its relative size times its scale.
	/// </summary>
	public static Vector2 GetWidgetSize(UIWidget widget)
	{
		Vector2 relativeSize = widget.relativeSize;
		Vector3 scale = widget.transform.localScale;
		return new Vector2(relativeSize.x * scale.x, relativeSize.y * scale.y);
	}

	public static void ExpandWidgetHorizontally(UIWidget widget, float xExpansion, bool makePixelPerfect = false)
	{
		Vector3 scale = widget.transform.localScale;
		scale.x += xExpansion;
		widget.transform.localScale = scale;

		if (makePixelPerfect)
		{
			widget.MakePixelPerfect();
		}
	}

	public static void ExpandBoxColliderHorizontally(BoxCollider boxCollider, float xExpansion)
	{
		Vector3 size = boxCollider.size;
		size.x += xExpansion;
		boxCollider.size = size;
	}

	public static void MoveWidget(UIWidget widget, float xMovement, float yMovement, bool makePixelPerfect = false)
	{
		Vector3 position = widget.transform.localPosition;
		position.x += xMovement;
		position.y += yMovement;
		widget.transform.localPosition = position;

		if (makePixelPerfect)
		{
			widget.MakePixelPerfect();
		}
	}

	#endregion
}
