using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Loads the town's scenes by id (30000 + HolidayScenes value) and keeps, in memory, what each
    /// scene held when it was left, so the next visit can pick up from there.
    /// </summary>
    public static class TownLoader
    {
        /// <summary>
        /// What the loader remembers lives on an object kept across scene loads, so it lasts as
        /// long as the game runs.
        /// </summary>
        internal class Memory : MonoBehaviour
        {
            public string PreviousSceneName;
            public bool Loading;
            public readonly Dictionary<string, Dictionary<string, SaveData>> SaveData = new Dictionary<string, Dictionary<string, SaveData>>();
            public readonly Dictionary<string, HashSet<string>> RemovedObjects = new Dictionary<string, HashSet<string>>();
        }

        private static Memory memory;

        internal static Memory Kept
        {
            get
            {
                if (memory == null)
                {
                    memory = new GameObject("TownLoader").AddComponent<Memory>();
                    Object.DontDestroyOnLoad(memory.gameObject);
                }
                return memory;
            }
        }

        public static string PreviousSceneName
        {
            get { return Kept.PreviousSceneName; }
        }

        /// <summary>
        /// True from a load request until the loaded scene has applied its kept save data.
        /// </summary>
        public static bool IsLoading()
        {
            return Kept.Loading;
        }

        public static void LoadSceneWithId(int id)
        {
            if (LocalSceneManager.Instance != null)
            {
                LocalSceneManager.Instance.KeepSaveData();
            }

            Kept.PreviousSceneName = SceneManager.GetActiveScene().name;
            Kept.Loading = true;
            SceneManager.LoadScene(((HolidayScenes)(id - 30000)).ToString());
        }
    }

    /// <summary>
    /// The id of the scene the game opens on after the start scene.
    /// </summary>
    public static class TownGameName
    {
        public static int MainSceneID
        {
            get { return 30000 + (int)HolidayScenes.Ship; }
        }
    }
}
