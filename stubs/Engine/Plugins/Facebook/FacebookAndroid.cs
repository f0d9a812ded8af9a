// Stand-in for the Prime31 Facebook plugin's FacebookAndroid (Facebook is not here): the session calls
// FCFacebookManager makes. A login opens a session, a frame later, for the user FacebookStandIn names and
// grants the permissions asked for; with no user named it fails as cancelled. See FacebookStandIn.
using System.Collections.Generic;

public static class FacebookAndroid
{
	private static string s_sessionUserId;
	private static List<string> s_permissions = new List<string>();

	internal static string SessionUserId
	{
		get { return s_sessionUserId; }
	}

	internal static bool HasPermission(string permission)
	{
		return s_sessionUserId != null && s_permissions.Contains(permission);
	}

	public static void init()
	{
	}

	public static void login()
	{
		loginWithReadPermissions(new string[0]);
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		string userId = FacebookStandIn.DeviceUserId;
		if (FacebookStandIn.LoginUnanswered)
		{
			return;
		}
		PluginEvents.Post(delegate
		{
			if (userId == null)
			{
				FacebookManager.RaiseLoginFailed("User cancelled the login");
				return;
			}
			if (!FacebookStandIn.LoadUsers().ContainsKey(userId))
			{
				FacebookManager.RaiseLoginFailed("Unknown Facebook user " + userId);
				return;
			}
			if (s_sessionUserId != userId)
			{
				s_permissions.Clear();
			}
			s_sessionUserId = userId;
			Grant(permissions);
			FacebookManager.RaiseSessionOpened();
		});
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		if (FacebookStandIn.LoginUnanswered)
		{
			return;
		}
		PluginEvents.Post(delegate
		{
			if (s_sessionUserId == null)
			{
				FacebookManager.RaiseReauthorizationFailed("No open session");
				return;
			}
			Grant(permissions);
			FacebookManager.RaiseReauthorizationSucceeded();
		});
	}

	public static void logout()
	{
		s_sessionUserId = null;
		s_permissions.Clear();
	}

	public static bool isSessionValid()
	{
		return s_sessionUserId != null;
	}

	// Empty without a session.
	public static string getAccessToken()
	{
		return s_sessionUserId == null ? string.Empty : FacebookStandIn.TokenPrefix + s_sessionUserId;
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>(s_permissions.ToArray());
	}

	private static void Grant(string[] permissions)
	{
		if (permissions == null)
		{
			return;
		}
		foreach (string permission in permissions)
		{
			if (!s_permissions.Contains(permission))
			{
				s_permissions.Add(permission);
			}
		}
	}
}
