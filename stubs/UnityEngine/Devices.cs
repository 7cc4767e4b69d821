// A stand-in for the engine, which is not rebuilt: devices and services keep what the host and
// the scripts give them, and answer nothing canned.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { Escape, R }

    /// <summary>Keys, buttons and mouse buttons by name (Escape, R, Jump, Duck, Mouse0, Mouse2).</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        static HashSet<string> pressed = new HashSet<string>(), released = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>A press or release arrives in the next frame.</summary>
        public static void SetButton(string name, bool isDown)
        {
            if (isDown && held.Add(name)) pressed.Add(name);
            if (!isDown && held.Remove(name)) released.Add(name);
        }

        public static void SetAxis(string name, float value) { axes[name] = value; }

        internal static void BeginFrame()
        {
            down = pressed;
            up = released;
            pressed = new HashSet<string>();
            released = new HashSet<string>();
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("Mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("Mouse" + button); }
        public static float GetAxisRaw(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool fullScreen;
        public static Resolution[] resolutions = new Resolution[0];

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>Kept in the file that the host names, written on each change.</summary>
    public static class PlayerPrefs
    {
        static string file;
        static readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>();

        public static void Open(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        static void Set(string key, string value)
        {
            values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "=" + kv.Value);
            if (file != null) File.WriteAllLines(file, lines);
        }
    }

    /// <summary>Samples and a frequency; the host makes blank ones, or writes a tone into them.</summary>
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        internal float[] data;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency, data = new float[lengthSamples] };
        }

        public void SetData(float[] data, int offsetSamples) { Array.Copy(data, 0, this.data, offsetSamples, data.Length); }
    }

    /// <summary>
    /// Playing moves timeSamples on with game time, backwards below pitch 0; at the clip's end, or
    /// stopped, it goes back to the clip's start. Volume stays within 0..1.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume { get; set => field = Mathf.Clamp01(value); } = 1f;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        double position;
        AudioClip oneShot;
        float oneShotVolume;

        public int timeSamples
        {
            get { return (int)position; }
            set { position = value; }
        }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; position = 0; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { this.oneShot = oneShot; oneShotVolume = volumeScale; }

        internal void Advance(float dt)
        {
            if (!isPlaying) return;
            position += pitch * clip.frequency * dt;
            if (position < 0 || position >= clip.samples) Stop();
        }

        /// <summary>The samples last played, times volume.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            for (int i = 0; i < samples.Length; i++)
            {
                int at = timeSamples - samples.Length + i;
                samples[i] = isPlaying && at >= 0 ? clip.data[at] * volume : 0f;
            }
        }
    }

    /// <summary>A clip plays no curves: it has a length, and the events that it sends at its end.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public string[] events = new string[0];
    }

    public class Animator : Behaviour
    {
        /// <summary>The clip that plays when the scene loads.</summary>
        public AnimationClip entry;
        /// <summary>The clip that each trigger plays, by the trigger's name.</summary>
        public Dictionary<string, AnimationClip> triggers = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        float playTime;
        bool entered;

        public void SetTrigger(string name)
        {
            Engine.print("trigger " + name);
            entered = true;
            triggers.TryGetValue(name, out playing);
            playTime = 0;
        }

        internal void Advance(float dt)
        {
            if (!entered) { entered = true; playing = entry; }
            if (playing == null) return;
            playTime += dt;
            if (playTime < playing.length - 1e-4f) return;
            AnimationClip ended = playing;
            playing = null;
            foreach (string message in ended.events) gameObject.SendMessage(message);
        }
    }
}
