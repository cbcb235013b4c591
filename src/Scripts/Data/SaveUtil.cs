using System.IO;
using Newtonsoft.Json;
using UnityEngine;

// One JSON file per key under Application.persistentDataPath (or a folder inside it).
public static class SaveUtil
{
    // What was saved under the key; when nothing was, defaultValue or a new T, written at once if saveWhenMissing is set.
    public static T LoadData<T>(string key, string folder = null, T defaultValue = null, bool saveWhenMissing = false) where T : class, new()
    {
        string path = GetPath(key, folder);
        if (File.Exists(path))
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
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
        File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    private static string GetPath(string key, string folder)
    {
        string directory = string.IsNullOrEmpty(folder) ? Application.persistentDataPath : Path.Combine(Application.persistentDataPath, folder);
        return Path.Combine(directory, key + ".json");
    }
}
