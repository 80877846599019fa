/*
 * Drives the holiday splash screen through an Animator clip, a camera zoom, sounds and the play
 * button. Initialize freezes the start clip on its first frame. StartAnimation runs it and, after
 * 2.1 seconds, OnStartAnimationFinish switches to the end clip and starts a 2-second zoom that
 * hides extra objects when it completes. The logo then follows after 1 second and the play button
 * after 1.7 seconds. Skipping, or showing the final state, snaps the camera and calls EndAnimation
 * and AnimateInPlayButton at once. The scene manager stops the loop sound when it loads the next
 * scene.
 */
using DRATEREX.Town.Core;
using System;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class StartSceneAnimator : StartSceneGlobalAnimator
    {
        private const string START_ANIMATION_NAME = "Holiday_SplashScreen_Animation";
        private const string END_ANIMATION_NAME = "Holiday_SplashScreen_Photo_End";
        private const float ZOOM_IN_DURATION = 2;
        /// <summary>
        /// Both delays count from OnStartAnimationFinish, so the button appears before the 2-second
        /// zoom ends.
        /// </summary>
        private const float SHOW_UI_DELAY = 1.7f;
        private const float SHOW_LOGO_DELAY = 1;
        private const float ZOOM_IN_DELAY = 2.1f;

        [SerializeField]
        private Animator animator;
        [SerializeField]
        private StartSceneCameraController cameraController;
        [SerializeField]
        private StartSceneFlash flash;
        [SerializeField]
        private GameObject[] hideObject;

        /// <summary>
        /// Sound ids for the clip sound and the loop sound, kept so that each can be stopped.
        /// </summary>
        private int animationSoundId;
        private int loopSoundId;

        public override void Initialize()
        {
            base.Initialize();
            cameraController.Initialize();
            ResetAnimation();
        }
        
        private void ResetAnimation()
        {
            animator.Play(START_ANIMATION_NAME);
            // Speed 0 holds the first frame until StartAnimation sets the speed to 1.
            animator.speed = 0f;
        }

        public override void StartAnimation()
        {
            base.StartAnimation();
            animator.speed = 1f;
            PlayStartAnimation();
            Invoke("OnStartAnimationFinish", ZOOM_IN_DELAY);
        }

        protected override void SkipAnimation(Action OnAnimationSkippingInProgress, Action OnAnimationSkipped)
        {
            base.SkipAnimation(OnAnimationSkippingInProgress, OnAnimationSkipped);
            // A zero duration snaps the camera, and the null callback means the hideObject entries
            // are not hidden on a skip.
            cameraController.ZoomIn(0f, null);
            // Cancelling the pending finish keeps the timed end sequence from starting after the
            // skip.
            CancelInvoke("OnStartAnimationFinish");
            PlayEndAnimation();
            flash.Flash();
            EndAnimation();
            AnimateInPlayButton();
        }

        public override void ShowFinalAnimationImmediately()
        {
            base.ShowFinalAnimationImmediately();
            animator.speed = 1f;
            cameraController.ZoomIn(0f);
            PlayEndAnimation();
            EndAnimation();
            AnimateInPlayButton();
        }

        private void OnStartAnimationFinish()
        {
            // HideExtraObjects runs only as the zoom's completion callback.
            cameraController.ZoomIn(ZOOM_IN_DURATION, HideExtraObjects);
            Invoke("EndAnimation", SHOW_LOGO_DELAY);
            Invoke("AnimateInPlayButton", SHOW_UI_DELAY);
            PlayEndAnimation();
        }

        private void HideExtraObjects()
        {
            for(int i=0;i < hideObject.Length;i++)
            {
                hideObject[i].SetActive(false);
            }
        }

        private void PlayStartAnimation()
        {
            animator.Play(START_ANIMATION_NAME);
            animationSoundId = StartSceneSoundHelper.Instance.SoundPlayer.Play("StartScene_Animation", transform);
        }

        private void PlayEndAnimation()
        {
            animator.Play(END_ANIMATION_NAME);
            // The clip sound is stopped when the end clip takes over.
            StartSceneSoundHelper.Instance.SoundPlayer.Stop(animationSoundId, -1f);
            // A skip after the zoom began plays the end again: the first loop is stopped.
            StartSceneSoundHelper.Instance.SoundPlayer.Stop(loopSoundId, -1f);
            loopSoundId = StartSceneSoundHelper.Instance.SoundPlayer.Play("StartScene_Loop", transform);
        }

        public void StopLoopSound()
        {
            // Called by HolidayStartSceneManager right after it requests the scene load.
            StartSceneSoundHelper.Instance.SoundPlayer.Stop(loopSoundId, 1.0f);
        }
    }
}
