using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Gentle idle pulse of a plant: the object grows to idleScale times its size and back,
    /// idleDuration seconds each way, until it is destroyed.
    /// </summary>
    public class TreeAnimation : MonoBehaviour
    {
        [SerializeField]
        private float idleScale = 1.05f;
        [SerializeField]
        private float idleDuration = 1f;

        private Tweener idleTweener;
        private Vector3 restScale;

        protected void PlayIdleAnimation()
        {
            if (idleTweener != null && idleTweener.IsActive())
            {
                // Restarting from the rest size keeps repeated calls from compounding the scale.
                idleTweener.Kill();
                transform.localScale = restScale;
            }
            restScale = transform.localScale;
            idleTweener = transform.DOScale(restScale * idleScale, idleDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDestroy()
        {
            if (idleTweener != null)
            {
                idleTweener.Kill();
            }
        }
    }
}
