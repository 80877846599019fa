// Stand-in for the Unity engine: legacy Animation with clips and states, Animator, AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's legacy animation. Curves keep their keys sorted by time and blend them with
    /// Hermite tangents. A clip ties curves to child paths and writes them when sampled. Animation
    /// advances its playing state on each engine tick, then samples that state's clip. Animator
    /// only stores what it is told to play.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Loop = 2,
        ClampForever = 8
    }

    /// <summary>A key of an AnimationCurve.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>A curve through keys, interpolated with Hermite tangents and clamped outside its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return keyList.ToArray(); }
            set
            {
                keyList = new List<Keyframe>(value ?? new Keyframe[0]);
                keyList.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return keyList.Count; } }

        public float Evaluate(float time)
        {
            if (keyList.Count == 0)
            {
                return 0f;
            }
            if (time <= keyList[0].time)
            {
                return keyList[0].value;
            }
            for (int i = 1; i < keyList.Count; i++)
            {
                Keyframe a = keyList[i - 1], b = keyList[i];
                if (time <= b.time)
                {
                    float dt = b.time - a.time;
                    if (dt <= 0f)
                    {
                        return b.value;
                    }
                    float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                        + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
                }
            }
            return keyList[keyList.Count - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }

    /// <summary>
    /// A clip of a length; its curves (set with SetCurve) drive transform properties, or switch behaviours on and off,
    /// on the animated object or a child path.
    /// </summary>
    public class AnimationClip : Object
    {
        private readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>
        /// Animates a Transform property ("localPosition.x", "localScale.y", "localEulerAngles.z", Unity's "m_LocalPosition.x"
        /// forms too), or the "m_Enabled" of a Behaviour type (on above 0.5), of the object at relativePath ("" = the animated
        /// object); the clip lasts at least to the last key.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // Unity's SetCurve animates properties of any component type. This stub keeps only
            // Transform axis properties and a Behaviour's m_Enabled. For anything else it logs a
            // warning and drops the curve, and the clip's length is not extended.
            if (type != typeof(Transform) && !(propertyName == "m_Enabled" && typeof(Behaviour).IsAssignableFrom(type)))
            {
                Debug.LogWarning("AnimationClip.SetCurve: only Transform properties and m_Enabled are animated, not " + type.Name);
                return;
            }
            var property = propertyName.StartsWith("m_") ? char.ToLowerInvariant(propertyName[2]) + propertyName.Substring(3) : propertyName;
            property = property.Replace("localEulerAnglesRaw", "localEulerAngles");
            curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == property);
            curves.Add((relativePath, type, property, curve));
            var keys = curve.keys;
            if (keys.Length > 0)
            {
                length = Mathf.Max(length, keys[keys.Length - 1].time);
            }
        }

        /// <summary>Applies the clip's curves at time to the hierarchy under root.</summary>
        public void SampleAnimation(GameObject root, float time)
        {
            foreach (var (path, type, property, curve) in curves)
            {
                var target = path == "" ? root.transform : root.transform.Find(path);
                if (target == null)
                {
                    continue;
                }
                float v = curve.Evaluate(time);
                if (property == "enabled")
                {
                    if (target.gameObject.GetComponent(type) is Behaviour behaviour)
                    {
                        behaviour.enabled = v > 0.5f;
                    }
                    continue;
                }
                int dot = property.LastIndexOf('.');
                string member = property.Substring(0, dot), axis = property.Substring(dot + 1);
                switch (member)
                {
                    case "localPosition":
                        target.localPosition = WithAxis(target.localPosition, axis, v);
                        break;
                    case "localScale":
                        target.localScale = WithAxis(target.localScale, axis, v);
                        break;
                    case "localEulerAngles":
                        target.localEulerAngles = WithAxis(target.localEulerAngles, axis, v);
                        break;
                }
            }
        }

        private static Vector3 WithAxis(Vector3 v, string axis, float value)
        {
            switch (axis)
            {
                case "x": v.x = value; break;
                case "y": v.y = value; break;
                case "z": v.z = value; break;
            }
            return v;
        }
    }

    /// <summary>The playback state of one clip in an Animation.</summary>
    [Serializable]
    public class AnimationState
    {
        [SerializeField] internal AnimationClip stateClip;
        [SerializeField] internal string stateName;
        internal bool playing;
        internal bool moved;
        private float stateTime;

        public float length { get { return stateClip != null ? stateClip.length : 0f; } }

        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }

        public float time
        {
            get { return stateTime; }
            set
            {
                stateTime = value;
                moved = true;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? stateTime / length : 0f; }
            set { time = value * length; }
        }

        internal void Advance(float deltaTime)
        {
            stateTime += deltaTime * speed;
        }
    }

    /// <summary>
    /// Plays named clips one at a time; a playing state's time advances with the frames and its curves move the object.
    /// </summary>
    public class Animation : Behaviour
    {
        private AnimationClip defaultClip;
        private List<AnimationState> states = new List<AnimationState>();

        /// <summary>Plays the default clip whenever the component becomes enabled.</summary>
        public bool playAutomatically { get; set; } = true;

        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && this[value.name] == null)
                {
                    AddClip(value, value.name);
                }
            }
        }

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.stateName == name); }
        }

        public bool isPlaying { get { return states.Exists(s => s.playing); } }

        public bool IsPlaying(string name)
        {
            var state = this[name];
            return state != null && state.playing;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.stateName == newName);
            states.Add(new AnimationState { stateClip = clip, stateName = newName });
        }

        public bool Play()
        {
            return defaultClip != null && Play(defaultClip.name);
        }

        /// <summary>Plays the named state from its current time and stops the others.</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null || !isActiveAndEnabled)
            {
                return false;
            }
            foreach (var other in states)
            {
                if (other != state && other.playing)
                {
                    other.playing = false;
                    other.time = 0f;
                }
            }
            state.playing = true;
            return true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (var state in states)
            {
                state.playing = false;
                state.time = 0f;
                state.moved = false;
            }
        }

        /// <summary>Applies the playing states, and the ones whose time was just set, at their current time.</summary>
        public void Sample()
        {
            foreach (var state in states)
            {
                if ((state.playing || state.moved) && state.stateClip != null)
                {
                    state.stateClip.SampleAnimation(gameObject, state.time);
                }
                state.moved = false;
            }
        }

        internal override void EngineEnable(bool on)
        {
            if (on && playAutomatically && !isPlaying)
            {
                Play();
            }
        }

        internal override void EngineTick(float deltaTime)
        {
            foreach (var state in states.ToArray())
            {
                if (!state.playing || state.stateClip == null)
                {
                    continue;
                }
                state.Advance(deltaTime);
                var mode = state.wrapMode != WrapMode.Default ? state.wrapMode : state.stateClip.wrapMode;
                float length = state.length;
                if (state.time >= length)
                {
                    if (mode == WrapMode.Loop && length > 0f)
                    {
                        state.time = Mathf.Repeat(state.time, length);
                    }
                    else if (mode == WrapMode.ClampForever)
                    {
                        state.time = length;
                    }
                    else
                    {
                        state.stateClip.SampleAnimation(gameObject, length);
                        state.playing = false;
                        state.time = 0f;
                        state.moved = false;
                        continue;
                    }
                }
                state.stateClip.SampleAnimation(gameObject, state.time);
                state.moved = false;
            }
        }
    }

    /// <summary>The state an Animator is in.</summary>
    public struct AnimatorStateInfo
    {
        internal string stateName;

        public bool IsName(string name)
        {
            return stateName == name;
        }
    }

    /// <summary>Records the state it plays and the speed it plays at.</summary>
    public class Animator : Behaviour
    {
        private string stateName;

        public float speed { get; set; } = 1f;

        /// <summary>
        /// Unity's Animator plays the named state of its controller and moves the object. Here the
        /// name is only stored, nothing animates, and speed has no effect.
        /// </summary>
        public void Play(string stateName)
        {
            this.stateName = stateName;
        }

        /// <summary>
        /// layerIndex is ignored, so every layer reports the one stored name. IsName matches only
        /// that exact string, whereas Unity also accepts the layer-qualified full path.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = stateName };
        }
    }
}
