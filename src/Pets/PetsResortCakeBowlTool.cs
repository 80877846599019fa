/*
 * Cake bowl tool that tilts to 45 degrees over 0.5 seconds while hovering over an area named
 * MoldHoverArea. Each hover frame resets a timer that Update advances. After 0.5 seconds with no
 * hover, the bowl snaps upright, and ending a drag tweens it upright over 0.2 seconds. isPouring
 * guards both directions, so each tilt starts only once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetsResortCakeBowlTool : PetsResortCakeTools
    {
        #region ----> Fields
        [SerializeField] private ActionAreaAttachHover moldHoverArea;

        protected Tweener tween;
        private bool isPouring;
        #endregion

        private float rotateToDefaultAddTime;

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            isPouring = false;
        }
        #endregion

        private void Update()
        {
            rotateToDefaultAddTime += Time.deltaTime;
            // This runs every frame once the threshold is passed, but RotateToDefault returns at
            // once unless the bowl is pouring.
            if(rotateToDefaultAddTime > 0.5f)
            {
                RotateToDefault();
            }
        }

        #region ----> Method
        protected override void OnHoveringOverArea(ActionArea area)
        {
            base.OnHoveringOverArea(area);

            if("MoldHoverArea".Equals(area.name))
            {
                RotateToPouring();

                rotateToDefaultAddTime = 0f;
            }
        }

        protected override void HandleOnDragEndSpecificActions()
        {
            base.HandleOnDragEndSpecificActions();

            RotateToDefault( true );
        }

        protected virtual void RotateToPouring()
        {
            // No tilt starts while EffectManager.IsWrapped is set or a tilt is already under way.
            if(EffectManager.IsWrapped || isPouring)
                return;

            isPouring = true;

            // Any running rotation tween is killed first so that two tweens never drive the
            // rotation at once.
            StopRotateTween();
            tween = transform.DOLocalRotate(new Vector3(0f, 0f, 45f), 0.5f);
        }

        protected virtual void RotateToDefault(bool withTween = false)
        {
            if(!isPouring)
                return;

            StopRotateTween();

            isPouring = false;
            if(withTween)
            {
                tween = transform.DOLocalRotate(Vector3.zero, 0.2f);
            }
            else
            {
                transform.localEulerAngles = Vector3.zero;
            }
        }

        private void StopRotateTween()
        {
            if(tween != null && tween.IsActive())
            {
                tween.Kill();
            }
        }
        #endregion
    }

}
