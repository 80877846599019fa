using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Plays and stops every ParticleSystem under this object, optionally for a time (a duration
    /// of 0 or less plays until Stop) or tinted in a colour.
    /// </summary>
    public class EffectController : MonoBehaviour
    {
        public void Play()
        {
            Play(0f);
        }

        public void Play(float duration)
        {
            CancelInvoke("Stop");
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
            {
                particle.Play();
            }
            if (duration > 0f)
            {
                Invoke("Stop", duration);
            }
        }

        public void Play(Color color)
        {
            Play(color, 0f);
        }

        public void Play(Color color, float duration)
        {
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
            {
                ParticleSystem.MainModule main = particle.main;
                main.startColor = color;
            }
            Play(duration);
        }

        public void Stop()
        {
            CancelInvoke("Stop");
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
            {
                particle.Stop();
            }
        }

        public bool isPlaying()
        {
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
            {
                if (particle.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The plain particle player of the street scenes: an EffectController under its older name.
    /// </summary>
    public class SimpleParticlePlayer : EffectController
    {
    }
}
