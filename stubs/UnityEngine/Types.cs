// A plain stand-in for the Unity engine, not Unity itself (see Object.cs). This file holds the
// values, the components that only keep state, sound, saved preferences and the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3(0f, 0f, 0f);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>
        /// Compares exactly, unlike Unity, whose == treats vectors less than about 1e-5 apart as
        /// equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && this == v;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// This struct holds no components, unlike Unity's identity, the rotation (0, 0, 0, 1).
        /// </summary>
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// A whole number from min up to max, leaving max out.
        /// </summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Writes to standard error rather than to Unity's console.
            Console.Error.WriteLine("log: " + message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // Prints the address instead of opening it in a browser, as Unity does.
            Console.WriteLine("opened URL: " + url);
        }
    }

    /// <summary>
    /// Keeps its values in a file in the working folder, so they last between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string path = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        public static int GetInt(string key, int defaultValue)
        {
            return Values().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            // Each SetInt rewrites the whole file at once, unlike Unity, which writes to disk on
            // PlayerPrefs.Save or when the application quits.
            Values()[key] = value;
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(path, lines);
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, int>();
            File.Delete(path);
        }

        private static Dictionary<string, int> Values()
        {
            if (values == null)
            {
                values = new Dictionary<string, int>();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] pair = line.Split('=');
                        values[pair[0]] = int.Parse(pair[1]);
                    }
                }
            }
            return values;
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Play reports the clip, where a player would hear it, and plays for the clip's length.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        private float _endsAt = -1f;

        public bool isPlaying { get { return Time.time < _endsAt; } }

        public void Play()
        {
            Console.WriteLine("sound: " + clip.name);
            _endsAt = Time.time + clip.length;
        }
    }

    public class AnimationClip : Object
    {
    }

    public class Animation : Component
    {
        private readonly List<string> clips = new List<string>();

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.Add(newName);
        }

        /// <summary>
        /// Takes a clip's name; one the component does not hold is not played.
        /// </summary>
        public bool Play(string animation)
        {
            if (clips.Contains(animation)) return true;
            Debug.Log("no animation clip named " + animation);
            return false;
        }
    }
}
