/*
 * Slides targetTransform to farTransform's position with an ease-in-out tween lasting moveTime
 * seconds whenever OnAnimatorMove runs, and kills that tween when the object is destroyed.
 */
using DG.Tweening;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class BeachCrabMove : SaveableObjectStatic
    {
        [SerializeField]
        private Transform farTransform;
        [SerializeField]
        private Transform targetTransform;
        [SerializeField]
        private float moveTime;

        public void OnAnimatorMove()
        {
            Move();
        }

        void Move()
        {
            // Each call starts a new tween from wherever targetTransform is now.
            targetTransform.DOMove(farTransform.position, moveTime).SetEase(Ease.InOutSine);
        }

        private void OnDestroy()
        {
            DOTween.Kill(targetTransform);
        }
    }

}
