using System;
using DG.Tweening;
using DPCommon;
using DRATEREX.Town.Core.Dependency;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// The start scene's splash: hides logo and play button until the end, lets a tap during the
    /// animation skip to the end at once, then shows the logo and pops the play button in.
    /// Subclasses drive their own clips and call EndAnimation and AnimateInPlayButton.
    /// </summary>
    public class StartSceneGlobalAnimator : MonoBehaviour
    {
        [SerializeField]
        private GameObject logo;
        [SerializeField]
        private Transform playButton;
        [SerializeField]
        private float playButtonDuration = 0.5f;

        private Vector3 playButtonScale;
        private Tweener playButtonTweener;
        private DPInput input;
        /// <summary>
        /// Set while a skip (or an immediate show) is on the way; called once the end is shown.
        /// </summary>
        private Action onEndShown;

        public virtual void Initialize()
        {
            logo.SetActive(false);
            playButtonScale = playButton.localScale;
            playButton.gameObject.SetActive(false);
        }

        public virtual void StartAnimation()
        {
            input = DPInput.Instance;
            input.OnTouchUp += OnTouchUp;
        }

        public virtual void ShowFinalAnimationImmediately()
        {
            StopListening();
            CancelScheduledSteps();
            onEndShown = ShowPlayButtonAtOnce;
        }

        protected virtual void SkipAnimation(Action onAnimationSkippingInProgress, Action onAnimationSkipped)
        {
            CancelScheduledSteps();
            onEndShown = onAnimationSkipped;
            onAnimationSkippingInProgress();
        }

        protected void EndAnimation()
        {
            logo.SetActive(true);
        }

        protected void AnimateInPlayButton()
        {
            StopListening();
            playButton.gameObject.SetActive(true);
            if (playButtonTweener != null)
            {
                playButtonTweener.Kill();
            }
            playButton.localScale = Vector3.zero;
            playButtonTweener = playButton.DOScale(playButtonScale, playButtonDuration).SetEase(Ease.OutBack);

            if (onEndShown != null)
            {
                Action shown = onEndShown;
                onEndShown = null;
                shown();
            }
        }

        private void OnTouchUp(DPTouch touch)
        {
            SkipAnimation(StopListening, ShowPlayButtonAtOnce);
        }

        private void ShowPlayButtonAtOnce()
        {
            if (playButtonTweener != null)
            {
                playButtonTweener.Kill();
            }
            playButton.localScale = playButtonScale;
        }

        private void CancelScheduledSteps()
        {
            CancelInvoke("EndAnimation");
            CancelInvoke("AnimateInPlayButton");
        }

        private void StopListening()
        {
            if (input != null)
            {
                input.OnTouchUp -= OnTouchUp;
                input = null;
            }
        }

        private void OnDestroy()
        {
            StopListening();
            if (playButtonTweener != null)
            {
                playButtonTweener.Kill();
            }
        }
    }

    /// <summary>
    /// A white flash over the screen that fades out over duration seconds.
    /// </summary>
    public class StartSceneFlash : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer flashRenderer;
        [SerializeField]
        private float duration = 0.5f;

        private Tweener fadeTweener;

        public void Flash()
        {
            if (fadeTweener != null)
            {
                fadeTweener.Kill();
            }
            flashRenderer.enabled = true;
            fadeTweener = DOTween.To(SetAlpha, 1f, 0f, duration).OnComplete(() => flashRenderer.enabled = false);
        }

        private void SetAlpha(float alpha)
        {
            Color color = flashRenderer.color;
            color.a = alpha;
            flashRenderer.color = color;
        }

        private void OnDestroy()
        {
            if (fadeTweener != null)
            {
                fadeTweener.Kill();
            }
        }
    }

    /// <summary>
    /// The start scene's sound player, made on first use when the scene holds none.
    /// </summary>
    public class StartSceneSoundHelper : MonoBehaviour
    {
        private static StartSceneSoundHelper instance;

        public static StartSceneSoundHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("StartSceneSoundHelper").AddComponent<StartSceneSoundHelper>();
                }
                return instance;
            }
        }

        public SoundPlayer SoundPlayer { get; private set; }

        private void Awake()
        {
            instance = this;
            SoundPlayer = GetComponent<SoundPlayer>();
            if (SoundPlayer == null)
            {
                SoundPlayer = gameObject.AddComponent<SoundPlayer>();
            }
        }
    }
}
