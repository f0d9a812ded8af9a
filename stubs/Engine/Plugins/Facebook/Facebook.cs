// Stand-in for the Prime31 Facebook plugin's Facebook class (Facebook is not here): graphRequest and
// postImage, answered a frame later from the FacebookStandIn users file for the signed-in user. Answers
// come as the older plugin gives them to FCFacebookManager and its panels: (error, result) with result a
// Hashtable/ArrayList tree. Paths answered: "me", "<id>", "me/friends", each with an optional
// "?fields=..." (id, name, email, installed, picture[.width(N).height(N)]).
using System;
using System.Collections;
using System.Collections.Generic;

public class Facebook
{
	private static readonly Facebook s_instance = new Facebook();
	private int m_postCount;

	public static Facebook instance
	{
		get { return s_instance; }
	}

	public void graphRequest(string graphPath, Action<string, object> completionHandler)
	{
		string error;
		object result = Answer(graphPath, out error);
		Reply(completionHandler, error, result);
	}

	// Needs a session that was granted publish_actions; answers the new post's id.
	public void postImage(byte[] image, string message, Action<string, object> completionHandler)
	{
		string userId = FacebookAndroid.SessionUserId;
		if (userId == null || !FacebookAndroid.HasPermission("publish_actions"))
		{
			Reply(completionHandler, "(#200) Requires extended permission: publish_actions", null);
			return;
		}
		m_postCount++;
		Hashtable result = new Hashtable();
		result["id"] = userId + "_" + m_postCount;
		Reply(completionHandler, null, result);
	}

	private static void Reply(Action<string, object> completionHandler, string error, object result)
	{
		if (completionHandler == null)
		{
			return;
		}
		PluginEvents.Post(delegate { completionHandler(error, result); });
	}

	private static object Answer(string graphPath, out string error)
	{
		error = null;
		string sessionUserId = FacebookAndroid.SessionUserId;
		if (sessionUserId == null)
		{
			error = "An active access token must be used to query information about the current user.";
			return null;
		}

		string path = graphPath ?? string.Empty;
		List<string> fields = null;
		int query = path.IndexOf('?');
		if (query >= 0)
		{
			fields = ReadFields(path.Substring(query + 1));
			path = path.Substring(0, query);
		}
		string[] parts = path.Trim('/').Split('/');
		string nodeId = parts[0] == "me" ? sessionUserId : parts[0];

		Dictionary<string, FacebookStandIn.User> users = FacebookStandIn.LoadUsers();
		FacebookStandIn.User user;
		if (!users.TryGetValue(nodeId, out user))
		{
			error = "(#803) Some of the aliases you requested do not exist: " + parts[0];
			return null;
		}
		if (parts.Length == 1)
		{
			return Describe(user, fields);
		}
		if (parts.Length == 2 && parts[1] == "friends")
		{
			ArrayList data = new ArrayList();
			foreach (string friendId in user.friends)
			{
				FacebookStandIn.User friend;
				if (friendId != user.id && users.TryGetValue(friendId, out friend))
				{
					data.Add(Describe(friend, fields));
				}
			}
			Hashtable result = new Hashtable();
			result["data"] = data;
			return result;
		}
		error = "(#100) Unknown path components: /" + string.Join("/", parts, 1, parts.Length - 1);
		return null;
	}

	// "fields=name,picture.width(96).height(96)" gives name, picture.
	private static List<string> ReadFields(string query)
	{
		foreach (string pair in query.Split('&'))
		{
			if (!pair.StartsWith("fields="))
			{
				continue;
			}
			List<string> fields = new List<string>();
			foreach (string field in Uri.UnescapeDataString(pair.Substring(7)).Split(','))
			{
				int modifier = field.IndexOf('.');
				fields.Add((modifier >= 0 ? field.Substring(0, modifier) : field).Trim());
			}
			return fields;
		}
		return null;
	}

	// Without fields: id and name. "installed" is present only for users who have the game, as Facebook does.
	private static Hashtable Describe(FacebookStandIn.User user, List<string> fields)
	{
		Hashtable result = new Hashtable();
		result["id"] = user.id;
		if (fields == null || fields.Contains("name"))
		{
			result["name"] = user.name;
		}
		if (fields == null)
		{
			return result;
		}
		if (fields.Contains("email") && user.email != null)
		{
			result["email"] = user.email;
		}
		if (fields.Contains("installed") && user.installed)
		{
			result["installed"] = true;
		}
		if (fields.Contains("picture"))
		{
			Hashtable data = new Hashtable();
			data["url"] = user.picture;
			data["is_silhouette"] = user.isSilhouette;
			Hashtable picture = new Hashtable();
			picture["data"] = data;
			result["picture"] = picture;
		}
		return result;
	}
}
