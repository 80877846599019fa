using UnityEngine;
using EasyEditor;
using DG.Tweening;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// Pet box that opens or closes on each tap; the pet area is present only while open.
    /// </summary>
    public class PetResortPetBoxItem : ItemDraggable
    {
        #region Fields
        [SerializeField] private GameObject openObject;
        [SerializeField] private GameObject closeObject;
        [SerializeField] private GameObject petAreaObject;
        #endregion

        bool isOpen = false;

        #region Interface
        public override void Initialize()
        {
            base.Initialize();

            // Shows open on start while isOpen stays false, so the first tap sets it to true and
            // it still looks open.
            SetBoxState( true );
        }


        #endregion

        #region Method
        protected override void OnItemTap()
        {
            base.OnItemTap();

            isOpen = !isOpen;

            SetBoxState( isOpen );
        }

        private void SetBoxState(bool isOpened)
        {
            openObject.SetActive( isOpened );
            closeObject.SetActive(!isOpened );
            petAreaObject.SetActive( isOpened );
        }
        #endregion
    }
}
