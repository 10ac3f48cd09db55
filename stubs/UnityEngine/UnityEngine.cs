// Stand-in for the Unity engine, not the engine: only the members the game scripts use, so that they
// build and run outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public class ScriptableObject
    {
    }

    public class Sprite
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        /// <summary>
        /// max is excluded; an empty range (max <= min) gives min.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }

        /// <summary>
        /// Both ends are included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(s_random.Next(int.MaxValue) / (double)(int.MaxValue - 1));
        }
    }

    /// <summary>
    /// Kept as key=value lines in a text file in the working folder, so that a value outlives the process.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FILE = "PlayerPrefs.txt";

        public static int GetInt(string key, int defaultValue)
        {
            return Load().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(FILE, prefs.Select(p => p.Key + "=" + p.Value));
        }

        private static Dictionary<string, int> Load()
        {
            Dictionary<string, int> prefs = new Dictionary<string, int>();
            if (File.Exists(FILE))
            {
                foreach (string line in File.ReadAllLines(FILE))
                {
                    int split = line.LastIndexOf('=');
                    prefs[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
                }
            }
            return prefs;
        }
    }
}
