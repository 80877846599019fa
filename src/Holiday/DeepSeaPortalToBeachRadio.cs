/*
 * Loops a squash-and-stretch scale tween forever, 0.25 s each way, and kills it on destroy.
 */
using UnityEngine;
using DG.Tweening;

namespace DRATEREX.Town.Holiday
{
    class DeepSeaPortalToBeachRadio : MonoBehaviour
    {
        void Start()
        {
            transform.DOScale(new Vector3(1.07f, 0.93f), 0.25f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }

        void OnDestroy()
        {
            transform.DOKill();
        }
    }
}
