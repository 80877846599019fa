using System;
using System.Collections.Generic;
using DRATEREX.Town.Core.Dependency;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// The scene's start and its shared services. On Start it initialises every area, saveable
    /// object, IInitializeable and ObjectInitializer once, applies the save data kept from the
    /// scene's last visit and raises OnSceneInitialized.
    /// </summary>
    public class LocalSceneManager : MonoBehaviour
    {
        [SerializeField]
        private CameraController cameraController;

        private readonly List<SaveableObject> saveables = new List<SaveableObject>();
        private readonly List<SaveableObject> activeItems = new List<SaveableObject>();
        private readonly HashSet<ItemDraggable> orphanItems = new HashSet<ItemDraggable>();
        /// <summary>
        /// UniqueIds of the items taken out of the scene for good, on this visit or an earlier one.
        /// </summary>
        private readonly HashSet<string> removedIds = new HashSet<string>();
        private string sceneName;
        /// <summary>
        /// Items the scene put under an area, placed once every object is initialised;
        /// null outside the scene's start.
        /// </summary>
        private List<ItemDraggable> pendingPlacements;

        public static LocalSceneManager Instance { get; private set; }

        public SoundPlayer SoundPlayer { get; private set; }

        public event Action OnSceneInitialized;

        public CameraController CameraController
        {
            get
            {
                if (cameraController == null)
                {
                    cameraController = FindObjectOfType<CameraController>();
                }
                return cameraController;
            }
        }

        /// <summary>
        /// The items now in play: every active ItemDraggable that was not handed over as an orphan.
        /// </summary>
        public List<SaveableObject> ActiveItems
        {
            get
            {
                activeItems.Clear();
                foreach (ItemDraggable item in FindObjectsOfType<ItemDraggable>())
                {
                    if (!orphanItems.Contains(item))
                    {
                        activeItems.Add(item);
                    }
                }
                return activeItems;
            }
        }

        private void Awake()
        {
            Instance = this;
            sceneName = SceneManager.GetActiveScene().name;
            SoundPlayer = GetComponent<SoundPlayer>();
            if (SoundPlayer == null)
            {
                SoundPlayer = gameObject.AddComponent<SoundPlayer>();
            }
        }

        private void Start()
        {
            TownLoader.Kept.Loading = true;

            HashSet<string> removed;
            if (TownLoader.Kept.RemovedObjects.TryGetValue(sceneName, out removed))
            {
                removedIds.UnionWith(removed);
            }

            foreach (SaveableObject saveable in FindObjectsOfType<SaveableObject>(true))
            {
                if (!string.IsNullOrEmpty(saveable.UniqueId) && removedIds.Contains(saveable.UniqueId))
                {
                    saveable.gameObject.SetActive(false);
                    Destroy(saveable.gameObject);
                }
            }

            // Areas first, so items that place themselves in Initialize find them ready.
            HashSet<object> initialized = new HashSet<object>();
            foreach (ActionArea area in FindObjectsOfType<ActionArea>(true))
            {
                if (initialized.Add(area))
                {
                    area.Initialize();
                }
            }
            saveables.AddRange(FindObjectsOfType<SaveableObject>(true));
            pendingPlacements = new List<ItemDraggable>();
            foreach (SaveableObject saveable in saveables)
            {
                if (initialized.Add(saveable))
                {
                    saveable.Initialize();
                }
            }
            foreach (IInitializeable initializeable in FindObjectsOfType<IInitializeable>(true))
            {
                if (initialized.Add(initializeable))
                {
                    initializeable.Initialize();
                }
            }
            foreach (ObjectInitializer initializer in FindObjectsOfType<ObjectInitializer>(true))
            {
                if (initialized.Add(initializer))
                {
                    initializer.Initialize();
                }
            }
            List<ItemDraggable> placements = pendingPlacements;
            pendingPlacements = null;
            foreach (ItemDraggable item in placements)
            {
                item.PlaceInSceneArea();
            }

            // On a first visit each object gets the data it would save now, as from a new save.
            Dictionary<string, SaveData> kept;
            TownLoader.Kept.SaveData.TryGetValue(sceneName, out kept);
            foreach (SaveableObject saveable in saveables)
            {
                SaveData data;
                if (saveable != null && !string.IsNullOrEmpty(saveable.UniqueId))
                {
                    saveable.ApplySaveData(kept != null && kept.TryGetValue(saveable.UniqueId, out data) ? data : saveable.GetSaveData());
                }
            }

            TownLoader.Kept.Loading = false;
            if (OnSceneInitialized != null)
            {
                OnSceneInitialized();
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// During the scene's start, keeps the item's scene placement for after every object's
        /// Initialize; false otherwise.
        /// </summary>
        internal bool DeferPlacement(ItemDraggable item)
        {
            if (pendingPlacements == null)
            {
                return false;
            }
            pendingPlacements.Add(item);
            return true;
        }

        /// <summary>
        /// Takes an item out of play for good (a used key, a washed-away castle, a hatched egg): it
        /// leaves ActiveItems, is not saved and stays away on later visits. With destroyItem the
        /// object is destroyed too; otherwise the caller keeps it (hidden) for what it still does.
        /// </summary>
        public void NotifyOrphanItem(ItemDraggable item, bool destroyItem = true)
        {
            orphanItems.Add(item);
            if (!string.IsNullOrEmpty(item.UniqueId))
            {
                removedIds.Add(item.UniqueId);
            }
            if (destroyItem)
            {
                Destroy(item.gameObject);
            }
        }

        /// <summary>
        /// Keeps every saveable object's save data, by UniqueId, for the scene's next visit.
        /// </summary>
        internal void KeepSaveData()
        {
            HashSet<SaveableObject> all = new HashSet<SaveableObject>(FindObjectsOfType<SaveableObject>(true));
            all.UnionWith(saveables);

            Dictionary<string, SaveData> data = new Dictionary<string, SaveData>();
            foreach (SaveableObject saveable in all)
            {
                if (saveable != null && !string.IsNullOrEmpty(saveable.UniqueId) && !removedIds.Contains(saveable.UniqueId))
                {
                    data[saveable.UniqueId] = saveable.GetSaveData();
                }
            }

            TownLoader.Kept.SaveData[sceneName] = data;
            TownLoader.Kept.RemovedObjects[sceneName] = new HashSet<string>(removedIds);
        }
    }
}
