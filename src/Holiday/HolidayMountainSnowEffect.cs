/*
 * Cycles a snow effect on and off for as long as the object lives, once initialised in play mode.
 * PlayEffect starts the effect and schedules PauseEffect after a random duration between
 * minDuration and maxDuration seconds. PauseEffect stops it and schedules PlayEffect after a
 * random interval between minInterval and maxInterval, so the two keep calling each other. With
 * the defaults, snow lasts 20 to 60 seconds with gaps of 10 to 20 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using DRATEREX.Town.Core;

    public class HolidayMountainSnowEffect : MonoBehaviour, IInitializeable
    {
        [SerializeField]
        private EffectController effect;
        [SerializeField]
        private float minInterval = 10;
        [SerializeField]
        private float maxInterval = 20;
        [SerializeField]
        private float minDuration = 20;
        [SerializeField]
        private float maxDuration = 60;

        private IEnumerator currentInvoke;

        void OnDestroy()
        {

        }

        public void Initialize()
        {
            if (Application.isPlaying)
            {
                PlayEffect();
            }
        }

        private void PlayEffect()
        {
            effect.Play();
            var duration = Random.Range(minDuration, maxDuration);
            currentInvoke = InvokeHelper.Invoke(PauseEffect, duration);
        }

        private void PauseEffect()
        {
            effect.Stop();
            var interval = Random.Range(minInterval, maxInterval);
            currentInvoke = InvokeHelper.Invoke(PlayEffect, interval);
        }
    }
}
