using DPCommon;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Runs the start scene: records the run, plays the splash animation (or, when the player
    /// comes back from the town, shows its end at once) and loads the main scene when the play
    /// button is tapped.
    /// </summary>
    public class StartSceneManager : MonoBehaviour
    {
        [SerializeField]
        private StartSceneGlobalAnimator startSceneGlobalAnimator;
        [SerializeField]
        private DPRaycastReceiver playButton;
        /// <summary>
        /// Seconds the splash holds its first frame before it starts.
        /// </summary>
        [SerializeField]
        private float startAnimationDelay = 0.5f;

        protected virtual void Awake()
        {
            TownPlayerPrefsHelper.Instance.MarkRunStarted();
        }

        private void Start()
        {
            playButton.OnTouchAndRelease += OnPlayButtonTapped;
            startSceneGlobalAnimator.Initialize();
            if (string.IsNullOrEmpty(TownLoader.PreviousSceneName))
            {
                Invoke("StartAnimation", startAnimationDelay);
            }
            else
            {
                startSceneGlobalAnimator.ShowFinalAnimationImmediately();
            }
        }

        private void OnDestroy()
        {
            if (playButton != null)
            {
                playButton.OnTouchAndRelease -= OnPlayButtonTapped;
            }
        }

        private void StartAnimation()
        {
            startSceneGlobalAnimator.StartAnimation();
        }

        private void OnPlayButtonTapped(DPRaycastHit touch)
        {
            // One load per visit: later taps while the scene changes are ignored.
            if (!TownLoader.IsLoading())
            {
                LoadMainScene();
            }
        }

        protected virtual void LoadMainScene()
        {
            TownLoader.LoadSceneWithId(TownGameName.MainSceneID);
        }
    }

    /// <summary>
    /// Remembers in PlayerPrefs whether the game has been started before.
    /// </summary>
    public class TownPlayerPrefsHelper
    {
        private const string FIRST_RUN_KEY = "FirstRunEver";
        private static readonly TownPlayerPrefsHelper instance = new TownPlayerPrefsHelper();

        public static TownPlayerPrefsHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// True until the start scene has opened once; false for every later run.
        /// </summary>
        public bool firstRunEver
        {
            get { return PlayerPrefs.GetInt(FIRST_RUN_KEY, 1) == 1; }
        }

        internal void MarkRunStarted()
        {
            PlayerPrefs.SetInt(FIRST_RUN_KEY, 0);
        }
    }
}
