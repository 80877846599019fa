using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// What a saveable object keeps between visits of its scene, found again by UniqueId.
    /// </summary>
    public class SaveData
    {
        public string UniqueId;
        public string DefaultLocationId;

        public SaveData()
        {
        }

        public SaveData(SaveData data)
        {
            UniqueId = data.UniqueId;
            DefaultLocationId = data.DefaultLocationId;
        }
    }

    /// <summary>
    /// An item's save data: its kind, the area it sits in, where it is and whether it is wrapped.
    /// </summary>
    public class ItemSaveData : SaveData
    {
        public string ItemId;
        public string LocationId;
        public Vector3 Position;
        public Vector3 LocalPosition;
        public bool EffectSaveData;

        public ItemSaveData()
        {
        }

        public ItemSaveData(ItemSaveData data) : base(data)
        {
            ItemId = data.ItemId;
            LocationId = data.LocationId;
            Position = data.Position;
            LocalPosition = data.LocalPosition;
            EffectSaveData = data.EffectSaveData;
        }
    }

    /// <summary>
    /// Save data of a consumable item (ItemConsumable).
    /// </summary>
    public class ConsumeableSaveData : ItemSaveData
    {
        public ConsumeableSaveData(ItemSaveData data) : base(data)
        {
        }
    }

    /// <summary>
    /// Save data that adds a position to the base fields.
    /// </summary>
    public class PositionSaveData : SaveData
    {
        public PositionData Position;

        public PositionSaveData(SaveData data) : base(data)
        {
        }
    }

    /// <summary>
    /// A transform's world position, taken when the data is made.
    /// </summary>
    public class PositionData
    {
        public Vector3 position;

        public PositionData(Transform transform)
        {
            position = transform.position;
        }
    }
}
