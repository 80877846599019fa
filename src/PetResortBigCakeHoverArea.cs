/*
 * Hover area over the big cake that applies decorations from pastry bags and adds candies from
 * candy items while they hover. Update keeps a timer so candies are added at most once per half
 * second, and candyCount counts the candies this area has added, up to
 * PetResortBigCakeItem.MaxCandyCount.
 */
using UnityEngine;

namespace DRATEREX.Town
{
    using Core;

    namespace Pets
    {
        public class PetResortBigCakeHoverArea : ActionAreaAttachHover
        {
            [SerializeField] private PetResortBigCakeItem bigCakeItem;
            private int candyCount;
            private float timeSinceLastCandy;

            private void Update()
            {
                timeSinceLastCandy += Time.deltaTime;
            }

            public override void OnItemHovering(ItemDraggable itemDraggable)
            {
                base.OnItemHovering(itemDraggable);

                var pastrybag = itemDraggable as PetsResortCakePastryBag;
                if (pastrybag)
                {
                    // Only the first pastry bag decorates; once the cake has a decoration, later
                    // bags are ignored. The bag type's enum value is the decoration index.
                    if (this.bigCakeItem.HaveNotDecoration)
                    {
                        this.bigCakeItem.SetCakeDecoration((int) pastrybag.CurrentPastryBagType);
                    }
                }
                else
                {
                    var candyItem = itemDraggable as PetResortCakeCandyItem;
                    // Held over the cake, a candy adds one each time more than 0.5 seconds have
                    // passed, so four candies take about two seconds.
                    if (candyItem && timeSinceLastCandy > 0.5f)
                    {
                        if (candyCount < PetResortBigCakeItem.MaxCandyCount)
                        {
                            timeSinceLastCandy = 0f;
                            bigCakeItem.SetCakeCandyCount(++candyCount);
                        }
                    }
                }
            }
        }
    }
}
