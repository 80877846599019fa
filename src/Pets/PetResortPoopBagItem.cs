/*
 * Poop bag item that is either unpacked, with its poop area showing, or packed. When an item lands
 * in the poop area, the bag packs itself and hides that area. Packed is saved and restored through
 * PoopBagSaveData. While unpacked, hovering over an area named PoopBagHover pulls that area's
 * owner out of its current attach area and sends it to the bag's position.
 */
using UnityEngine;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    [System.Serializable]
    public class PoopBagSaveData : ItemSaveData
    {
        /// <summary>
        /// Stored alongside the base item fields so that a packed bag reloads as packed.
        /// </summary>
        public bool Packed;

        public PoopBagSaveData(ItemSaveData itemData) : base(itemData)
        {
        }
    }

    public class PetResortPoopBagItem : ItemDraggable
    {
        #region ----> Fields
        [SerializeField] private GameObject unpackObject;
        [SerializeField] private GameObject packObject;
        [SerializeField] private ActionAreaAttach poopArea;
        #endregion

        #region ----> Properties
        public bool Packed
        {
            get;
            private set;
        }
        #endregion

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            if(Application.isPlaying)
            {
                poopArea.OnItemInPosition += OnItemInPosition;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            poopArea.OnItemInPosition -= OnItemInPosition;
        }

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);

            PoopBagSaveData saveData = data as PoopBagSaveData;
            // The data must be a PoopBagSaveData, as built by GetSaveData.
            Packed = saveData.Packed;
            SetBagState(Packed);
        }

        public override SaveData GetSaveData()
        {
            // Wraps the base save data so the base fields and Packed travel together.
            PoopBagSaveData saveData = new PoopBagSaveData((ItemSaveData)base.GetSaveData());
            saveData.Packed = Packed;
            return saveData;
        }

        public override void ResetData()
        {
            base.ResetData();

            // A reset always leaves the bag unpacked with its poop area showing.
            SetBagState(false);
        }
        #endregion

        #region ----> Method
        private void OnItemInPosition(ActionAreaAttach area, ItemDraggable item)
        {
            SetBagState(true);
        }

        protected override void OnHoveringOverArea(ActionArea area)
        {
            base.OnHoveringOverArea(area);

            // The area is matched by object name, and a packed bag ignores the hover.
            if(area.name == "PoopBagHover" && !Packed)
            {
                ItemDraggable item = area.Owner as ItemDraggable;
                // The hovered area's owner is detached from the ActionAreaAttach on its parent
                // transform, then told to attach at the bag's position.
                ActionAreaAttach areaAttach = item.transform.parent.GetComponent<ActionAreaAttach>();
                areaAttach.InterruptAction(item);
                item.TryToAttach(null, (Vector2)this.transform.position, true);
            }
        }

        private void SetBagState(bool packed)
        {
            Packed = packed;
            unpackObject.SetActive(!packed);
            packObject.SetActive(packed);
            poopArea.gameObject.SetActive(!packed);
        }
        #endregion
    }
}
