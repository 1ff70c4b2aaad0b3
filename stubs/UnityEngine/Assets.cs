// Stand-in for the Unity engine: text, sprites, sound, assets loaded by name, saved prefs and the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Material
    {
        public Color color = new Color(1, 1, 1);
    }

    public class GUIText : Component
    {
        public string text = "";
        public Material material = new Material();
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// Prints the clip's name and plays nothing, unlike Unity, which plays the sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>Resources/path.txt as a TextAsset, Resources/path.prefab as an empty prefab, else null.</summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".txt")) return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
            if (File.Exists(file + ".prefab")) return Host.Prefab(new GameObject(path));
            return null;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this run, unlike Unity, which keeps PlayerPrefs on disk
        /// across sessions.
        /// </summary>
        internal static Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key) { return values.GetValueOrDefault(key); }
        public static void SetInt(string key, int value) { values[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
