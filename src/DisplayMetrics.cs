/*
 * Computes the screen's density metrics once, on the first read of any of its static properties,
 * and caches them in static fields. On Android the dpi comes from the system display metrics; on
 * other platforms it stays at the base value.
 */
using UnityEngine;

public class DisplayMetrics : MonoBehaviour
{
  /// <summary>
  /// Stays 1 when the measured dpi is 0.
  /// </summary>
  static float s_dpiScale = 1f;

  // The base dpi described in the Android developer guide
  const float s_baseDpi = 160f;

  static bool s_isInitialized;
  static bool s_isTablet;

  static float s_screenWidthInches;
  static float s_screenHeightInches;
  static float s_screenWidthDp;
  static float s_screenHeightDp;

  public static float DpiScale
  {
    get
    {
      if (!s_isInitialized)
      {
        Initialize();
      }

      return s_dpiScale;
    }
  }

  public static float ScreenWidthInches
  {
    get
    {
      if (!s_isInitialized)
      {
        Initialize();
      }

      return s_screenWidthInches;
    }
  }

  public static float ScreenHeightInches
  {
    get
    {
      if (!s_isInitialized)
      {
        Initialize();
      }

      return s_screenHeightInches;
    }
  }

  public static float ScreenWidthDp
  {
    get
    {
      if (!s_isInitialized)
      {
        Initialize();
      }

      return s_screenWidthDp;
    }
  }

  public static float ScreenHeightDp
  {
    get
    {
      if (!s_isInitialized)
      {
        Initialize();
      }

      return s_screenHeightDp;
    }
  }
  
  public static bool IsTablet
  {
    get
    {
      if (!s_isInitialized)
      {
        Initialize();
      }

      return s_isTablet;
    }
  }

  // Pulls the current screen's dpi
  private static void Initialize()
  {
    // Falls back to 160 dpi off Android, where the lookup below does not run. The lookup reads
    // densityDpi through Unity's Java bridge.
    float dpi = s_baseDpi;

    if (Application.platform == RuntimePlatform.Android)
    using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
      using (AndroidJavaClass displayMetricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
      {
        using (AndroidJavaObject displayMetrics = new AndroidJavaObject("android.util.DisplayMetrics"))
        {
          using (AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
          {
            using (AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager"))
            {
              using (AndroidJavaObject defaultDisplay = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
              {
                // getMetrics fills the displayMetrics object that is passed in. Each using block
                // releases its Java reference on exit.
                defaultDisplay.Call("getMetrics", displayMetrics);

                dpi = displayMetrics.Get<int>("densityDpi");
              }
            }
          }
        }
      }
    }

    // Density-independent size is pixels divided by dpi/160. For example, 1080 px at 480 dpi gives
    // 360 dp.
    s_screenWidthDp = Screen.width / (dpi / s_baseDpi);
    s_screenHeightDp = Screen.height / (dpi / s_baseDpi);

    if (dpi != 0f)
    {
      // For example, 480 dpi gives a scale of 160/480, about 0.333.
      s_dpiScale = s_baseDpi / dpi;
    }

    // For example, 1080 px at 480 dpi is 2.25 inches.
    s_screenWidthInches = Screen.width / dpi;
    s_screenHeightInches = Screen.height / dpi;

    s_isTablet = IsDeviceTablet();

    // The flag is set only after every field is filled, so later reads skip the lookup.
    s_isInitialized = true;
  }
  
  private static bool IsDeviceTablet()
  {
    // A device whose screen is wider than 6 inches is considered a tablet.
    if (s_screenWidthInches > 6)
    {
      return true;
    }

    return false;
  }
}
