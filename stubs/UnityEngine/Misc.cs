// Stand-in for the Unity engine: time, application, debug log, prefs, resources, audio, attributes, events and scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Game time, advanced by EngineLoop.Frame.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            smoothDeltaTime = frameCount == 0 ? dt : smoothDeltaTime + (dt - smoothDeltaTime) * 0.2f;
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = smoothDeltaTime = 0f;
            frameCount = 0;
        }
    }

    /// <summary>The running application: always playing here.</summary>
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
    }

    /// <summary>Writes log lines to the console.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>Preferences kept in memory for the run (cleared by EngineLoop.Reset).</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    /// <summary>
    /// Assets by path: what the host registered with EngineLoop.RegisterResource. Load&lt;T&gt; gives the host's placeholder
    /// for anything else: a blank T named after the path, for a sound one second of silence.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out var asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            T asset = Load(path) as T;
            if (asset == null)
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                asset = typeof(T) == typeof(AudioClip) ? (T)(Object)AudioClip.Create(name, 44100, 1, 44100, false)
                    : (T)Activator.CreateInstance(typeof(T), true);
                asset.name = name;
            }
            return asset;
        }
    }

    /// <summary>A sound of a length in seconds (no samples are kept).</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                length = frequency > 0 ? lengthSamples / (float)frequency : 0f
            };
        }
    }

    /// <summary>Plays a clip: isPlaying until Stop, or until the clip's length has passed when not looping.</summary>
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float playTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playTime = 0f;
            playing = clip != null;
        }

        public void Stop()
        {
            playing = false;
            playTime = 0f;
        }

        internal override void EngineEnable(bool on)
        {
            if (!on)
            {
                Stop();
            }
        }

        internal override void EngineTick(float deltaTime)
        {
            if (!playing)
            {
                return;
            }
            playTime += deltaTime;
            if (playTime >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    playTime = Mathf.Repeat(playTime, clip.length);
                }
                else
                {
                    Stop();
                }
            }
        }
    }

    /// <summary>Marks a field (or class) as saved with the scene and copied by Instantiate.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }

    /// <summary>AddComponent first adds the required component types when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners added at run time; Instantiate gives a copy none of them.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> listeners;

        private List<Delegate> List
        {
            get { return listeners ?? (listeners = new List<Delegate>()); }
        }

        protected void Add(Delegate call)
        {
            if (call != null)
            {
                List.Add(call);
            }
        }

        protected void Remove(Delegate call)
        {
            int i = List.FindLastIndex(d => d.Equals(call));
            if (i >= 0)
            {
                List.RemoveAt(i);
            }
        }

        /// <summary>The listeners at the time of the call, so they may unsubscribe while being called.</summary>
        protected Delegate[] Snapshot()
        {
            return List.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Snapshot())
            {
                call(arg0, arg1);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene, known by name.</summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loads the scenes the host registered with EngineLoop.RegisterScene.</summary>
    public static class SceneManager
    {
        /// <summary>Replaces the scene when the current frame ends; asked for between frames, as the next frame begins.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.RequestScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = EngineLoop.activeScene };
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Keeps the UnityEngine.UI namespace that some files import; nothing in it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}
