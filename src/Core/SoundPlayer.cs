using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Core.Dependency
{
    /// <summary>
    /// Plays named sounds, each on its own AudioSource under this object, and hands out an id per
    /// sound so it can be stopped later. Clips come from Resources "Sounds/<name>"; a missing clip
    /// is replaced by a silent one of one second.
    /// </summary>
    public class SoundPlayer : MonoBehaviour
    {
        private class Sound
        {
            public string Name;
            public AudioSource Source;
            /// <summary>
            /// Volume lost per second while fading out; 0 while not fading.
            /// </summary>
            public float FadeSpeed;
        }

        /// <summary>
        /// The sounds that loop until the game stops them.
        /// </summary>
        private static readonly HashSet<string> loopingSounds = new HashSet<string>
        {
            "Ship_Wheel", "SwimmingPool_ShakeMachine", "Spa_HotTub_Drain", "StartScene_Loop", "CoffeeMachine",
            "SwimmingPool_Fountain"
        };

        private readonly Dictionary<int, Sound> sounds = new Dictionary<int, Sound>();
        private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        private readonly List<int> finished = new List<int>();
        private int lastId;

        public int Play(string name)
        {
            return Play(name, null, false);
        }

        public int Play(string name, Transform target)
        {
            return Play(name, target, false);
        }

        internal int Play(string name, Transform target, bool loop)
        {
            GameObject soundObject = new GameObject("Sound_" + name);
            soundObject.transform.SetParent(transform);
            soundObject.transform.position = target != null ? target.position : transform.position;

            AudioSource source = soundObject.AddComponent<AudioSource>();
            source.clip = GetClip(name);
            source.loop = loop || loopingSounds.Contains(name);
            source.Play();

            lastId++;
            sounds[lastId] = new Sound { Name = name, Source = source };
            return lastId;
        }

        /// <summary>
        /// Stops the sound with this id, at once or, for a positive fade, by lowering its volume
        /// to zero over that many seconds. Unknown or finished ids are ignored.
        /// </summary>
        public void Stop(int id, float fade = 0)
        {
            Sound sound;
            if (!sounds.TryGetValue(id, out sound))
            {
                return;
            }

            if (fade > 0f && sound.Source != null)
            {
                sound.FadeSpeed = sound.Source.volume / fade;
            }
            else
            {
                Remove(id);
            }
        }

        public void Stop(string name)
        {
            foreach (KeyValuePair<int, Sound> pair in sounds)
            {
                if (pair.Value.Name == name)
                {
                    finished.Add(pair.Key);
                }
            }
            RemoveFinished();
        }

        public bool IsSoundPlaying(string name)
        {
            foreach (Sound sound in sounds.Values)
            {
                if (sound.Name == name && sound.Source != null && sound.Source.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        private void Update()
        {
            foreach (KeyValuePair<int, Sound> pair in sounds)
            {
                Sound sound = pair.Value;
                if (sound.Source == null || !sound.Source.isPlaying)
                {
                    finished.Add(pair.Key);
                }
                else if (sound.FadeSpeed > 0f)
                {
                    sound.Source.volume -= sound.FadeSpeed * Time.deltaTime;
                    if (sound.Source.volume <= 0f)
                    {
                        finished.Add(pair.Key);
                    }
                }
            }
            RemoveFinished();
        }

        private void RemoveFinished()
        {
            for (int i = 0; i < finished.Count; i++)
            {
                Remove(finished[i]);
            }
            finished.Clear();
        }

        private void Remove(int id)
        {
            AudioSource source = sounds[id].Source;
            sounds.Remove(id);
            if (source != null)
            {
                source.Stop();
                Destroy(source.gameObject);
            }
        }

        private AudioClip GetClip(string name)
        {
            AudioClip clip;
            if (!clips.TryGetValue(name, out clip) || clip == null)
            {
                clip = Resources.Load<AudioClip>("Sounds/" + name);
                clips[name] = clip;
            }
            return clip;
        }
    }
}

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Items' own sounds, played (optionally looping) through the scene's SoundPlayer.
    /// </summary>
    public class ItemSoundManager
    {
        private static readonly ItemSoundManager instance = new ItemSoundManager();

        public static ItemSoundManager Instance
        {
            get { return instance; }
        }

        public int PlayCustomItemSound(string name, Transform target, bool loop)
        {
            return LocalSceneManager.Instance.SoundPlayer.Play(name, target, loop);
        }

        public void StopCustomItemSound(int id)
        {
            LocalSceneManager.Instance.SoundPlayer.Stop(id);
        }
    }
}
