/*
 * Pastry bag tool whose PastryBagTypeEnum variant picks its SVG from pastryBagAsset by enum value.
 * The variant is saved as an int in PastryBagSaveData. Dragging tilts the bag to -135 degrees over
 * 0.5 seconds, and dropping turns it back to zero over the same time.
 */
using UnityEngine;
using EasyEditor;
using DG.Tweening;
using SVGImporter;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    [System.Serializable]
    public class PastryBagSaveData : ItemSaveData
    {
        public int PastryBagIndex;

        public PastryBagSaveData(ItemSaveData itemData) : base(itemData)
        {
        }
    }

    public class PetsResortCakePastryBag : PetsResortCakeTools
    {
        #region ----> Fields
        [SerializeField] private PastryBagTypeEnum pastryBagType;
        [SerializeField] private SVGRenderer pastryBagSVG;
        /// <summary>
        /// Indexed by the enum's integer value, so the array order must follow PastryBagTypeEnum; a
        /// value of 2 shows element 2.
        /// </summary>
        [SerializeField] private SVGAsset[] pastryBagAsset;

        #endregion

        #region ----> Properties
        public PastryBagTypeEnum CurrentPastryBagType
        {
            get
            {
                return pastryBagType;
            }
        }
        #endregion

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            pastryBagSVG.vectorGraphics = pastryBagAsset[(int)pastryBagType];
        }

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);

            PastryBagSaveData saveData = data as PastryBagSaveData;
            // Restores both the type and its art from the saved index, replacing the type set in
            // the editor.
            pastryBagType = (PastryBagTypeEnum)saveData.PastryBagIndex;
            pastryBagSVG.vectorGraphics = pastryBagAsset[saveData.PastryBagIndex];
        }

        public override SaveData GetSaveData()
        {
            PastryBagSaveData saveData = new PastryBagSaveData((ItemSaveData)base.GetSaveData());
            saveData.PastryBagIndex = (int)pastryBagType;
            return saveData;
        }
        #endregion

        #region ----> Method
        protected override void HandleOnDragStartSpecificActions()
        {
            base.HandleOnDragStartSpecificActions();

            // DORotate tweens the world rotation, unlike the bowl's local tilt.
            transform.DORotate(new Vector3(0, 0, -135), 0.5f);
        }

        protected override void HandleOnDragEndSpecificActions()
        {
            base.HandleOnDragEndSpecificActions();

            transform.DORotate(Vector3.zero, 0.5f);
        }
        #endregion
    }

}
