using System;
using DPCommon;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// While active, a touch on its GameObject (through its DPRaycastReceiver) makes a new copy of the
    /// item prefab at the spawn point, sets it up and drops it there, then raises OnItemGenerated.
    /// </summary>
    public class ItemGenerator : MonoBehaviour
    {
        [SerializeField]
        private ItemDraggable itemPrefab;
        [SerializeField]
        private Transform spawnPoint;

        private int generatedCount;

        public event Action<ItemDraggable> OnItemGenerated;

        private void Awake()
        {
            DPRaycastReceiver receiver = GetComponent<DPRaycastReceiver>();
            if (receiver == null)
            {
                receiver = gameObject.AddComponent<DPRaycastReceiver>();
            }
            receiver.OnTouch += HandleOnTouch;
        }

        private void HandleOnTouch(DPRaycastHit touch)
        {
            if (itemPrefab == null)
            {
                return;
            }
            ItemDraggable item = Instantiate(itemPrefab);
            item.gameObject.SetActive(true);
            item.transform.position = (spawnPoint != null ? spawnPoint : transform).position;
            // A copy must not share the prefab's id, or the two would overwrite each other's save data.
            item.ApplySaveData(new SaveData { UniqueId = itemPrefab.UniqueId + "#" + (++generatedCount) + "@" + name });
            item.Initialize();
            item.TryToAttach(null);
            if (OnItemGenerated != null)
            {
                OnItemGenerated(item);
            }
        }
    }

    /// <summary>
    /// Something the scene manager initializes once when the scene starts.
    /// </summary>
    public class ObjectInitializer : MonoBehaviour
    {
        public virtual void Initialize()
        {
            // Hook: the scene started.
        }
    }
}
