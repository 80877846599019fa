/*
 * When an item triggers this water area, a coroutine watches it for up to two seconds and plays
 * one pooled splash at the item's position the first time it drops to or below a marker height.
 * The splash is parented to this area's parent and drawn one sorting order above the area.
 */
using System.Collections;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayPoolWaterArea : ActionAreaAttach
    {
        [SerializeField]
        private HolidaySplashEffect effect;
        [SerializeField]
        private Transform playSplashHeight;
        
        protected override void OnActionTriggered(ItemDraggable itemDraggable)
        {
            base.OnActionTriggered(itemDraggable);

            StartCoroutine(StartCheckHeight(itemDraggable));
        }

        IEnumerator StartCheckHeight(ItemDraggable item)
        {
            Transform itemTransform = item.transform;
            float checkHeight = playSplashHeight.position.y;
            // Two seconds of game time; if the item never drops low enough, no splash plays.
            float countdown = 2;

            while (countdown > 0)
            {
                if (itemTransform.position.y <= checkHeight)
                {
                    PlayParticle(item);
                    // Setting the countdown to 0 ends the loop right after the single splash.
                    countdown = 0;
                }
                else
                {
                    countdown -= Time.deltaTime;
                    yield return null;
                }
            }

            yield return null;
        }

        private void PlayParticle(ItemDraggable item)
        {
            // The area's sorting layer value is used as an index into SortingLayer.layers to get
            // the layer id the effect takes.
            effect.PlayEffect(item.transform.position, transform.parent, SortingLayer.layers[GetSortingLayerValue()].id, GetOrderInLayer() + 1);
        }
    }
}
