/*
 * Walking dinosaur that paces back and forth at its starting height between the two bottom corners
 * of its move area, walking again instead of idling. Its body renderer is set back to the standing
 * SVG on initialize and when detached.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRATEREX.Town.Mall
{
    public class MallPlayGroundSmallWalkerDinosaurItem : MallPlayGroundSmallDinosaurItem
    {
        [SerializeField]
        private Core.StreetSVGAnimator idleAnimator;

        [SerializeField] private SVGImporter.SVGAsset bodyStandAsset;
        [SerializeField] private SVGImporter.SVGRenderer bodyRenderer;
        
        protected override void GetNewPosition(ref Vector2 targetPosition)
        {
            // Distances are full 3D distances from the current position to each bottom corner.
            float rightDistanceValue = (transform.position - rightBottomVector).magnitude;
            float leftDistanceValue = (transform.position - leftBottomVector).magnitude;

            // Heads for the farther corner: standing at the left corner, the right one is farther,
            // so the target becomes rightBottom.x at originalPosition.y and the next walk returns
            // left.
            if ( rightDistanceValue > leftDistanceValue)
            {
                targetPosition.Set(rightBottomVector.x, originalPosition.y);
            }
            else
            {
                targetPosition.Set(leftBottomVector.x, originalPosition.y);
            }
            
            base.GetNewPosition(ref targetPosition);
        }

        public override void Initialize()
        {
            base.Initialize();
            bodyRenderer.vectorGraphics = bodyStandAsset;   
        }

        public override void OnDetachedFromArea(Core.ActionArea area)
        {
            base.OnDetachedFromArea(area);
            bodyRenderer.vectorGraphics = bodyStandAsset;   
        }

        protected override void IdleOnStage()
        {
            base.IdleOnStage();
            WalkOnStage();
        }

        /// <summary>
        /// Removes itself from idleAnimator's completion event before continuing, so one
        /// subscription triggers at most one NextAction.
        /// </summary>
        private void OnIdleComplete(Core.StreetSVGAnimator animator)
        {
            idleAnimator.OnComplete.RemoveListener(OnIdleComplete);
            NextAction();   
        }
    }
}
