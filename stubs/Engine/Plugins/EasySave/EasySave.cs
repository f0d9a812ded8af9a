// Stand-in for the Easy Save (v1) plugin's static API, as PersistentData and FCFacebookCache call it:
// named files in the data folder (Application.persistentDataPath) holding a string, a string array or
// an array of textures (PNG bytes). The files are JSON written by this stand-in, not Easy Save's format.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class EasySave
{
	public static bool fileExists(string fileName)
	{
		return File.Exists(PathOf(fileName));
	}

	public static void deleteFile(string fileName)
	{
		string path = PathOf(fileName);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	public static void saveString(string value, string fileName)
	{
		Write(fileName, JsonConvert.SerializeObject(value));
	}

	public static void save(string[] value, string fileName)
	{
		Write(fileName, JsonConvert.SerializeObject(value));
	}

	// Each texture is kept as base64 PNG bytes; a missing texture stays null.
	public static void save(Texture2D[] value, string fileName)
	{
		List<string> encoded = new List<string>();
		foreach (Texture2D texture in value)
		{
			encoded.Add(texture == null ? null : Convert.ToBase64String(texture.EncodeToPNG()));
		}
		Write(fileName, JsonConvert.SerializeObject(encoded));
	}

	// A file written by saveString reads back as one element.
	public static string[] loadStringArray(string fileName)
	{
		string json = File.ReadAllText(PathOf(fileName));
		if (json.TrimStart().StartsWith("["))
		{
			return JsonConvert.DeserializeObject<string[]>(json);
		}
		return new string[] { JsonConvert.DeserializeObject<string>(json) };
	}

	public static Texture2D[] loadTexture2DArray(string fileName)
	{
		string[] encoded = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(PathOf(fileName)));
		Texture2D[] textures = new Texture2D[encoded.Length];
		for (int i = 0; i < encoded.Length; i++)
		{
			if (encoded[i] == null)
			{
				continue;
			}
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(Convert.FromBase64String(encoded[i]));
			textures[i] = texture;
		}
		return textures;
	}

	private static string PathOf(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	private static void Write(string fileName, string contents)
	{
		string path = PathOf(fileName);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, contents);
	}
}
