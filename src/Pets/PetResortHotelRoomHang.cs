/*
 * Hanging-chair room whose swing animation plays only while it hangs from a hotel room area or
 * slot and one of its owned areas holds something. Attaching goes through TriggerAreaState. That
 * sets isAttachedToRoom, shows the top art or mirrors the side art, then tries to play. Starting a
 * drag stops the swing and rewinds it, and so does attaching anywhere else. A pet leaving the pet
 * slot resets the swing to frame zero. animationName is set only by Initialize in play mode, and
 * the drag and detach handlers look up the clip by it.
 */
using UnityEngine;
using EasyEditor;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// 特殊房间-吊椅类
    /// </summary>
    public class PetResortHotelRoomHang : PetResortHotelRoomSpecial
    {
        #region ----> Fields
        [SerializeField] private Transform specialSVG;
        [SerializeField] private Animation roomAnimation;
        [SerializeField] private ActionAreaAttach petSlotArea;

        private string animationName;
        /// <summary>
        /// Set true by a room attach and cleared on drag start; it decides whether a pet arriving
        /// starts the swing.
        /// </summary>
        private bool isAttachedToRoom;
        #endregion

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            isAttachedToRoom = false;

            // Subscriptions and the clip lookup happen only in play mode. OnDestroy unsubscribes
            // either way, and removing a handler that was never added does nothing.
            if(Application.isPlaying)
            {
                petSlotArea.OnItemInPosition += OnItemInPosition;
                petSlotArea.OnItemDetached += OnItemDetached;

                animationName = roomAnimation.clip.name;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            petSlotArea.OnItemInPosition -= OnItemInPosition;
            petSlotArea.OnItemDetached -= OnItemDetached;
        }

        protected override void HandleOnDragStartSpecificActions()
        {
            base.HandleOnDragStartSpecificActions();

            if(roomType == SpecialRoomTypeEnum.HangTop)
            {
                specialSVG.gameObject.SetActive(true);
            }

            // Rewinds and stops so the chair does not keep swinging while it is carried.
            roomAnimation[animationName].time = 0f;
            roomAnimation.Stop();

            isAttachedToRoom = false;
        }
        #endregion

        #region ----> Method
        private void OnItemInPosition(ActionAreaAttach area, ItemDraggable item)
        {
            // A pet dropped into the chair starts the swing only while the chair hangs from a
            // room.
            if(isAttachedToRoom)
            {
                PlayAnimation();
            }
        }

        private void OnItemDetached(ActionAreaAttach area, ItemDraggable item)
        {
            roomAnimation[animationName].time = 0f;
            // Sample applies the frame-zero pose at once, so the chair snaps back to rest before
            // the animation stops.
            roomAnimation.Sample();
            roomAnimation.Stop();
        }

        protected override void TriggerAreaState(ActionArea area)
        {
            base.TriggerAreaState(area);

            PetResortHotelRoomAreaSlot areaSlot = area as PetResortHotelRoomAreaSlot;
            // Any area other than a hotel room area or slot counts as not hanging. The swing stops
            // and the top art hides, and isAttachedToRoom is left unchanged.
            if(areaSlot == null && !(area is PetResortHotelRoomArea))
            {
                roomAnimation.Stop();
                if(roomType == SpecialRoomTypeEnum.HangTop)
                {
                    specialSVG.gameObject.SetActive(false); ;
                }
                return;
            }

            // Reached for a PetResortHotelRoomArea too, where areaSlot is null; a side hanger then
            // keeps its art as it is.
            isAttachedToRoom = true;
            // HangTop always shows its top art. HangSide mirrors only when a slot is known, and
            // other room types get no art change.
            switch(roomType)
            {
                case SpecialRoomTypeEnum.HangTop:
                    HangTopRoom(areaSlot);
                    break;
                case SpecialRoomTypeEnum.HangSide:
                    if(areaSlot != null)
                    {
                        HangSideRoom(areaSlot);
                    }
                    break;
            }

            PlayAnimation();
        }

        /// <summary>
        /// 侧挂
        /// </summary>
        /// <param name="slotArea"></param>
        private void HangSideRoom(PetResortHotelRoomAreaSlot slotArea)
        {
            // A slot direction that is neither exactly Left nor exactly Right keeps the current
            // scale.
            if(slotArea.DirectionType == DirectionTypeEnum.Left)
            {
                specialSVG.localScale = Vector3.one;
            }
            else if(slotArea.DirectionType == DirectionTypeEnum.Right)
            {
                specialSVG.localScale = new Vector3(-1f, 1f, 1f);
            }
        }

        /// <summary>
        /// 顶挂
        /// </summary>
        /// <param name="slotArea"></param>
        private void HangTopRoom(PetResortHotelRoomAreaSlot slotArea)
        {
            specialSVG.gameObject.SetActive(true);
        }

        /// <summary>
        /// 播放摆动动画
        /// </summary>
        private void PlayAnimation()
        {
            // Plays as soon as the first non-empty owned area is found; if every area is empty,
            // nothing plays.
            for(int i = 0; i < ownedAreas.Count; i++)
            {
                if((ownedAreas[i] as ActionAreaAttach).PossessedObjects.Count > 0)
                {
                    roomAnimation.Play();
                    break;
                }
            }
        }
        #endregion
    }

}
