// Stand-in for the Unity engine: sprites, animator, colliders, audio, camera, UI image, scenes,
// player prefs and the other small services the scripts call. Outputs are printed, one line each.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public bool enabled = true;
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string lastTrigger;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => lastTrigger = name;
        internal override Component Clone() => new Animator();
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public void Play() => PlayOneShot(clip);
        public void Stop() { }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && Engine.Live(gameObject)) Engine.Print("sound: " + clip.name);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize;
        public static Camera main => Engine.Find<Camera>().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera"));
    }

    public static class PlayerPrefs
    {
        static readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>();
        public static void SetString(string key, string value) => values[key] = value;
        /// <summary>
        /// Values stay in memory and Save only prints them, unlike Unity, which stores them for
        /// later runs.
        /// </summary>
        public static void Save() => Engine.Print("prefs saved: " + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)));
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("log: " + message);
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Print("application quit");
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>The load happens at the end of the frame; the host registered each scene's builder.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        /// <summary>
        /// The mode is ignored, so an additive load replaces the whole scene, unlike Unity, which
        /// keeps the scenes already open.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName);
    }
}
