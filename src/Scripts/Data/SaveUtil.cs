using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

// One JSON file per key under Application.persistentDataPath (or a folder inside it).
public static class SaveUtil
{
    private const string Extension = ".json";

    // What was saved under the key; when nothing was (or it cannot be read), defaultValue or a new T,
    // written at once if saveWhenMissing is set.
    public static T LoadData<T>(string key, string folder = null, T defaultValue = null, bool saveWhenMissing = false) where T : class, new()
    {
        string path = GetPath(key, folder);
        if (File.Exists(path))
        {
            try
            {
                T data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                if (data != null)
                {
                    return data;
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException)
            {
                Debug.LogError("SaveUtil: cannot read " + path + ": " + e.Message);
            }
        }

        T result = defaultValue ?? new T();
        if (saveWhenMissing)
        {
            SaveData(result, key, folder);
        }
        return result;
    }

    public static void SaveData<T>(T data, string key, string folder = null)
    {
        string path = GetPath(key, folder);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string tempPath = path + ".tmp";
        File.WriteAllText(tempPath, JsonConvert.SerializeObject(data, Formatting.Indented));
        if (File.Exists(path))
        {
            File.Replace(tempPath, path, null);
        }
        else
        {
            File.Move(tempPath, path);
        }
    }

    private static string GetPath(string key, string folder)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentException("a save needs a key", nameof(key));
        }
        string directory = string.IsNullOrEmpty(folder)
            ? Application.persistentDataPath
            : Path.Combine(Application.persistentDataPath, folder);
        return Path.Combine(directory, key + Extension);
    }
}
