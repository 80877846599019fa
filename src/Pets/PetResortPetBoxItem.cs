/*
 * Pet box item that switches between open and closed on each tap. The open art and the pet area
 * object are active together, and the closed art is active only while they are hidden. Initialize
 * shows the open state.
 */
using UnityEngine;
using EasyEditor;
using DG.Tweening;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetResortPetBoxItem : ItemDraggable
    {
        #region Fields
        [SerializeField] private GameObject openObject;
        [SerializeField] private GameObject closeObject;
        [SerializeField] private GameObject petAreaObject;
        #endregion

        bool isOpen = true;

        #region Interface
        public override void Initialize()
        {
            base.Initialize();

            // The box starts open; each tap then closes or opens it.
            SetBoxState( true );
        }


        #endregion

        #region Method
        protected override void OnItemTap()
        {
            base.OnItemTap();

            // The flag flips before the state is applied, and it starts true, so the first tap
            // closes the box.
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
