// Stand-in for the Facebook service behind the Prime31 Facebook plugin (Facebook is not here): who exists,
// who is friends with whom, and who is signed in on this device. FacebookAndroid, FacebookManager and
// Facebook answer from it.
//
// The users file is named by FacebookStandIn.UsersFile, or else by the environment variable
// FACEBOOK_STANDIN_FILE (a path, relative to the working folder if not absolute). It holds:
//
//   {
//     "users": [
//       { "id": "1001", "name": "Ann Example", "friends": ["1002", "1003"] },
//       { "id": "1002", "name": "Bob Example", "email": "bob@example.com" },
//       { "id": "1003", "name": "Cy Example", "installed": false,
//         "picture": "http://127.0.0.1:9/cy.png", "is_silhouette": false }
//     ]
//   }
//
//   id          required; the Facebook id (a string)
//   name        the display name
//   friends     ids of friends; a friendship listed on either side counts for both
//   installed   whether the user has the game (default true); friend lists mark only those who have it
//   email       optional; answered when asked for
//   picture     profile picture URL (default https://graph.facebook.com/<id>/picture)
//   is_silhouette  whether the picture is Facebook's blank one (default true; the game downloads only
//               pictures that are not)
//
// The user signed in on the device is FacebookStandIn.UserId, or else the environment variable
// FACEBOOK_STANDIN_USER (an id from the file). With neither set, a login fails as cancelled. A session's
// access token is "fbtoken-<id>". With FacebookStandIn.LoginUnanswered set, the login dialog is left open:
// a login or reauthorization gets no answer.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

public static class FacebookStandIn
{
	public const string UsersFileVariable = "FACEBOOK_STANDIN_FILE";
	public const string UserVariable = "FACEBOOK_STANDIN_USER";
	public const string TokenPrefix = "fbtoken-";

	// Set by the host or a test; null falls back to the environment variable.
	public static string UsersFile { get; set; }
	public static string UserId { get; set; }
	public static bool LoginUnanswered { get; set; }

	internal class User
	{
		public string id;
		public string name;
		public string email;
		public bool installed = true;
		public string picture;
		public bool isSilhouette = true;
		public List<string> friends = new List<string>();
	}

	internal static string DeviceUserId
	{
		get
		{
			string id = UserId ?? Environment.GetEnvironmentVariable(UserVariable);
			return string.IsNullOrEmpty(id) ? null : id;
		}
	}

	// The file is read on every call, so a test may change it between requests.
	internal static Dictionary<string, User> LoadUsers()
	{
		Dictionary<string, User> users = new Dictionary<string, User>();
		string path = UsersFile ?? Environment.GetEnvironmentVariable(UsersFileVariable);
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return users;
		}
		JObject root = JObject.Parse(File.ReadAllText(path));
		JArray list = root["users"] as JArray;
		if (list == null)
		{
			return users;
		}
		foreach (JToken entry in list)
		{
			User user = new User();
			user.id = (string)entry["id"];
			if (string.IsNullOrEmpty(user.id))
			{
				continue;
			}
			user.name = (string)entry["name"] ?? user.id;
			user.email = (string)entry["email"];
			user.installed = (bool?)entry["installed"] ?? true;
			user.picture = (string)entry["picture"] ?? "https://graph.facebook.com/" + user.id + "/picture";
			user.isSilhouette = (bool?)entry["is_silhouette"] ?? true;
			JArray friends = entry["friends"] as JArray;
			if (friends != null)
			{
				foreach (JToken friend in friends)
				{
					user.friends.Add((string)friend);
				}
			}
			users[user.id] = user;
		}
		// Friendship goes both ways.
		foreach (User user in users.Values)
		{
			foreach (string friendId in user.friends.ToArray())
			{
				User friend;
				if (users.TryGetValue(friendId, out friend) && !friend.friends.Contains(user.id))
				{
					friend.friends.Add(user.id);
				}
			}
		}
		return users;
	}
}
