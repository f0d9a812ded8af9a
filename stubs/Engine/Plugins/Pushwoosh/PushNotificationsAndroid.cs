// Stand-in for the Pushwoosh plugin's Android push token (there is no push service here): getPushToken,
// which PushManager calls statically, answers a device token made once per data folder and kept in the
// file pushwoosh-token.txt there (Application.persistentDataPath).
using System;
using System.IO;
using UnityEngine;

public static class PushNotificationsAndroid
{
	public const string TokenFileName = "pushwoosh-token.txt";

	public static string getPushToken()
	{
		string path = Path.Combine(Application.persistentDataPath, TokenFileName);
		if (File.Exists(path))
		{
			string saved = File.ReadAllText(path).Trim();
			if (saved.Length > 0)
			{
				return saved;
			}
		}
		string token = "standin-push-" + Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, token);
		return token;
	}
}
