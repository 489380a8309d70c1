// Plain stand-ins for the game maker's service wrappers SoldeFen.GPGSManager (Play Games
// leaderboard and cloud save) and SoldeFen.AdMob (rewarded video ads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SoldeFen
{
    public class GPGSManager
    {
        static GPGSManager instance;
        public static GPGSManager Instance => instance ??= new GPGSManager();

        /// <summary>Host-facing: the last score posted to the leaderboard (-1 before any).</summary>
        public int LastScore { get; private set; } = -1;

        /// <summary>Host-facing: the file that holds the cloud copy, key -> stored value.</summary>
        public static string CloudPath => Path.Combine(Application.persistentDataPath, "cloud.json");

        public void PostScore(int score)
        {
            LastScore = score;
            Console.WriteLine("[leaderboard] score " + score);
        }

        /// <summary>Copies each key's stored (encrypted) PlayerPrefs value into the cloud copy;
        /// keys not given keep their cloud value, keys with no stored value are skipped.</summary>
        public void SaveGame(string[] keys)
        {
            var cloud = LoadCloud();
            foreach (var key in keys ?? new string[0])
            {
                var value = PlayerPrefs.GetString(key);
                if (!string.IsNullOrEmpty(value)) cloud[key] = value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(CloudPath));
            File.WriteAllText(CloudPath, JsonSerializer.Serialize(cloud));
        }

        /// <summary>Host-facing: the cloud copy (empty when nothing was saved yet).</summary>
        public Dictionary<string, string> LoadCloud()
        {
            if (!File.Exists(CloudPath)) return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(CloudPath))
                   ?? new Dictionary<string, string>();
        }
    }

    public class AdMob
    {
        static AdMob instance;
        public static AdMob Instance => instance ??= new AdMob();

        /// <summary>Reports a watched video at once: done(true).</summary>
        public void ShowVideo(Action<bool> done)
        {
            Console.WriteLine("[ad] video watched");
            done?.Invoke(true);
        }
    }
}
