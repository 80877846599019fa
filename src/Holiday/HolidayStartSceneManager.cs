/*
 * Start scene manager that loads a randomly chosen holiday scene instead of the default main scene
 * on every run except the first, then stops the splash loop sound.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayStartSceneManager : StartSceneManager
    {
        [SerializeField]
        private HolidayScenes[] scenesToLoad;
        [SerializeField]
        private StartSceneAnimator startSceneAnimator;
        private bool shouldLoadRandomScene;

        protected override void Awake()
        {
            // Read before base.Awake runs.
            shouldLoadRandomScene = !TownPlayerPrefsHelper.Instance.firstRunEver;
            base.Awake();
        }

                
        protected override void LoadMainScene()
        {
            int mainSceneId = TownGameName.MainSceneID;
            if (shouldLoadRandomScene)
            {
                // A scene id is 30000 plus the enum value of the chosen entry.
                mainSceneId = 30000 + (int)scenesToLoad[GetRandomValue(0, scenesToLoad.Length - 1)];
            }

            TownLoader.LoadSceneWithId(mainSceneId);
            startSceneAnimator.StopLoopSound();
        }
        
        private int GetRandomValue(int from, int to)
        {
            // The range is inclusive at both ends. For 0 to 3, total is 4, Random.Range(0, 40000)
            // gives 0 to 39999, and modulo 4 gives 0 to 3. scenesToLoad must not be empty, or
            // total is 0.
            int total = to - from + 1;
            return ((Random.Range(0, 10000 * total)) % total) + from;
        }
    }
}
