/*
 * Room with a door the player taps open or shut. Two raycast receivers act as buttons, and only
 * the one for the next change has its collider enabled, so open and close taps alternate. Each
 * change sets every door animator's direction and restarts it. It also switches every listed
 * attach area active or inactive to match the door.
 */
using UnityEngine;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetResortHotelRoomHaveAnimation : PetResortHotelRoomBase
    {
        #region ----> Fields
        [SerializeField] StreetSVGAnimator[] doorAnimation;
        [SerializeField] DPRaycastReceiver tapOpenDoor;
        [SerializeField] DPRaycastReceiver tapCloseDoor;
        [SerializeField] ActionAreaAttach[] area;

        [SerializeField] private bool isOpenedDoor;

        private Collider2D tapOpenDoorCollider;
        private Collider2D tapCloseDoorCollider;

        #endregion

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            tapOpenDoorCollider = tapOpenDoor.GetComponent<Collider2D>();
            tapCloseDoorCollider = tapCloseDoor.GetComponent<Collider2D>();

            // The starting colliders follow the serialized isOpenedDoor. The door animators and
            // areas are not set here, so they change only on the first tap.
            tapOpenDoorCollider.enabled = !isOpenedDoor;
            tapCloseDoorCollider.enabled = isOpenedDoor;

            if(Application.isPlaying)
            {
                tapOpenDoor.OnTouch += OnTapOpenDoor;
                tapCloseDoor.OnTouch += OnTapCloseDoor;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            tapOpenDoor.OnTouch -= OnTapOpenDoor;
            tapCloseDoor.OnTouch -= OnTapCloseDoor;
        }
        #endregion

        #region ----> Method

        private void OnTapOpenDoor(DPRaycastHit touch)
        {
            SetDoorState(true);
        }

        private void OnTapCloseDoor(DPRaycastHit touch)
        {
            SetDoorState(false);
        }

        private void SetDoorState(bool isOpen)
        {
            tapOpenDoorCollider.enabled = !isOpen;
            tapCloseDoorCollider.enabled = isOpen;

            for(int i = 0; i < doorAnimation.Length; i++)
            {
                // The same animators serve both changes; only their direction flag differs.
                doorAnimation[i].direction = isOpen;
                doorAnimation[i].Restart();
            }

            for(int i = 0; i < area.Length; i++)
            {
                // Opening marks every listed area Active, and closing marks them InActive.
                area[i].ToggleArea(isOpen ? ObjectState.Active : ObjectState.InActive, true);
            }
        }
        #endregion
    }
}
