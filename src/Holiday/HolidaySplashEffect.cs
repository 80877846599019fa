/*
 * Plays a particle effect from a pool that grows up to poolSize instances. TryGetParticle scans
 * the queue once, moving each entry to the back, and takes the first one that is not playing. If
 * every entry is busy and the pool is below its limit, it creates a new instance. When the pool is
 * full and all entries are playing, the request is dropped with no effect and no sound.
 */
using System.Collections.Generic;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySplashEffect : MonoBehaviour
    {
        [SerializeField]
        private GameObject effectPrefab;
        [SerializeField]
        private int poolSize;

        private Queue<ParticleSystem> particlePool = new Queue<ParticleSystem>();

        public void PlayEffect(Vector3 position, Transform parent, int layer, int order)
        {
            ParticleSystem ps;
            if (TryGetParticle(out ps))
            {
                // Sorting is set on every renderer under the instance, so the whole effect draws
                // at the caller's layer and order.
                ParticleSystemRenderer[] childParticleRenderers = ps.GetComponentsInChildren<ParticleSystemRenderer>();
                foreach (ParticleSystemRenderer particleRenderer in childParticleRenderers)
                {
                    particleRenderer.sortingLayerID = layer;
                    particleRenderer.sortingOrder = order;
                }

                ps.transform.parent = parent;
                ps.transform.position = position;
                ps.Play();
                LocalSceneManager.Instance.SoundPlayer.Play("SwimmingPool_WaterSplash", transform);
            }
        }

        private bool TryGetParticle(out ParticleSystem ps)
        {
            ps = null;

            // Example: 3 entries that are all playing loop 3 times and leave ps null, and a fourth
            // is created if poolSize is above 3.
            int countdown = particlePool.Count;
            while (countdown > 0)
            {
                ps = particlePool.Dequeue();
                // Each checked entry is requeued, so the one taken ends up at the back.
                particlePool.Enqueue(ps);

                if (ps.isPlaying)
                {
                    ps = null;
                    countdown--;
                }
                else
                {
                    countdown = 0;
                }
            }

            if (ps == null && particlePool.Count < poolSize)
            {
                ps = GetNewInstance();
                particlePool.Enqueue(ps);
            }

            return ps != null;
        }

        private ParticleSystem GetNewInstance()
        {
            GameObject instance = Instantiate(effectPrefab);
            ParticleSystem ps = instance.GetComponent<ParticleSystem>();
            ps.transform.parent = transform;
            return ps;
        }
    }
}
