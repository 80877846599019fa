/*
 * Toggles a beach radio on touch and keeps its on/off state in save data. UpdateRadioState is the
 * one place that turns this state into effects. When on, it stops the background music, starts the
 * radio music, plays the child particle effects and pulses the model with a squash-and-stretch
 * tween; when off, it reverses this with the Beach background track. It runs after each toggle and
 * once when the scene finishes initializing, which is how a loaded isOn shows up.
 */
using DG.Tweening;
using DRATEREX.Town.Core;
using DRATEREX.Town.Street;
using DPCommon;
using UnityEngine;


namespace DRATEREX.Town.Holiday
{
    public class BeachRadio : SaveableObjectStatic
    {
        [SerializeField]
        private DPRaycastReceiver receiver;
        [SerializeField]
        private Transform model;

        private EffectController[] musicParticles;
        private bool isOn;

        public override void Initialize()
        {
            base.Initialize();

            // Wiring is skipped outside play mode. Each -= before += keeps a repeated Initialize
            // from adding a second handler.
            if (Application.isPlaying)
            {
                receiver.OnTouch -= HandleOnTouch;
                receiver.OnTouch += HandleOnTouch;
                musicParticles = GetComponentsInChildren<EffectController>();
                // Falls back to this object's own transform when no model is assigned.
                model = model == null ? transform : model;
                LocalSceneManager.Instance.OnSceneInitialized -= UpdateRadioState;
                LocalSceneManager.Instance.OnSceneInitialized += UpdateRadioState;
            }
        }

        void HandleOnTouch(DPRaycastHit touch)
        {
            Toggle();
        }

        void Toggle()
        {
            isOn = !isOn;
            UpdateRadioState();
        }

        void UpdateRadioState()
        {
            if (isOn)
            {
                HolidayMusicPlayer.Instance.SetPlayBackgroundSoundState(false);
                HolidayMusicPlayer.Instance.PlayBeachRadioSound();
                for (int i = 0; i < musicParticles.Length; i++)
                {
                    musicParticles[i].Play(0);
                }
                PlayOnAnimation();
            }
            else
            {
                HolidayMusicPlayer.Instance.SetPlayBackgroundSoundState(true);
                HolidayMusicPlayer.Instance.PlayBackgroundSound("Beach");
                for (int i = 0; i < musicParticles.Length; i++)
                {
                    musicParticles[i].Stop();
                }
                StopOnAnimation();
            }
        }

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);
            // Only stores the flag; sound and visuals follow when UpdateRadioState runs at scene
            // initialization.
            isOn = (data as RadioSaveData).isOn;
        }

        public override SaveData GetSaveData()
        {
            var data = new RadioSaveData(base.GetSaveData());
            data.isOn = isOn;
            return data;
        }

        void PlayOnAnimation()
        {
            // Kills any running pulse first so tweens do not stack on the model.
            StopOnAnimation();
            // A yoyo with -1 loops repeats forever: 0.25 s out to the squashed scale, then 0.25 s
            // back.
            model.DOScale(new Vector3(1.07f, 0.93f), 0.25f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }

        void StopOnAnimation()
        {
            DOTween.Kill(model);
            model.localScale = Vector3.one;
        }

        void OnDestroy()
        {
            StopOnAnimation();
            // Turns the background sound state back on at destruction, so a radio destroyed while
            // on does not leave it switched off.
            HolidayMusicPlayer.Instance.SetPlayBackgroundSoundState(true);
        }
    }
}
