/*
 * Attach slot that accepts one jigsaw piece by index. When the positioned item is the matching
 * piece, the slot deactivates it, marks it as correctly placed, plays the insert sound and reports
 * its index through OnCompleteGroup. RestJigsawItem later releases the last positioned piece and
 * resets it.
 */
using UnityEngine.Events;

namespace DRATEREX.Town
{
    using Core;
    namespace Mall
    {
        
        class PlayGroundJigsawAreaSlot : ActionAreaAttachSlot
        {
            [UnityEngine.SerializeField]
            private int jigsawIndex = 0;
            [UnityEngine.HideInInspector]
            public UnityAction<int> OnCompleteGroup = null;
            
            MallPlayGroundJigsawItem jigsawItem = null;

            protected override void OnItemPositioned(ItemDraggable itemDraggable)
            {
                base.OnItemPositioned(itemDraggable);

                // The last positioned item is kept even when its index doesn't match, or null when
                // it isn't a jigsaw piece.
                this.jigsawItem = itemDraggable as MallPlayGroundJigsawItem;
                if (this.jigsawItem != null && this.jigsawItem.JigsawIndex == jigsawIndex)
                {
                    itemDraggable.ToggleObject(ObjectState.InActive, true);
                    this.jigsawItem.SetRightPositionState(true);

                    LocalSceneManager.Instance.SoundPlayer.Play("Playground_Puzzle_Insert", this.transform);

                    if (OnCompleteGroup != null)
                    {
                        OnCompleteGroup.Invoke(jigsawIndex);
                    }
                }
            }

            public void RestJigsawItem(int index)
            {
                if (this.jigsawItem == null)
                {
                    return;
                }

                // Releases the piece from this slot before it is reset; the index is cast to
                // JigsawTypeEnum for the reset.
                InterruptAction(this.jigsawItem);
                this.jigsawItem.ResetJigsawItem((JigsawTypeEnum)index);
             }
        }
    }
}
