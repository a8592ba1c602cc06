using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// String settings, kept as key=value lines in one file in the persistent data folder.
/// </summary>
public class VSFConfig
{
	static Dictionary<string, string> config;
	static string loadedFrom;

	static string ConfigFile => Path.Combine(Application.persistentDataPath, "config.ini");

	// Read on first use, and again once the data folder has changed.
	static void Load()
	{
		if (loadedFrom == ConfigFile) return;
		loadedFrom = ConfigFile;
		config = new Dictionary<string, string>();
		if (!File.Exists(loadedFrom)) return;
		foreach (string line in File.ReadAllLines(loadedFrom))
		{
			int split = line.IndexOf('=');
			if (split > 0) config[line.Substring(0, split)] = line.Substring(split + 1);
		}
	}

	public static string GetConfig(string key, string defaultValue)
	{
		Load();
		return config.TryGetValue(key, out string value) ? value : defaultValue;
	}

	public static void SetConfig(string key, string value)
	{
		Load();
		config[key] = value;
		File.WriteAllLines(loadedFrom, config.Select(pair => pair.Key + "=" + pair.Value));
	}
}
