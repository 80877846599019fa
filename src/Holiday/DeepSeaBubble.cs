/*
 * A pooled bubble that pops on tap and sticks to passing fish. DeepSeaBubbleCoral creates it and
 * calls Initialize, then SetBubbleCoral, which supplies the fish list that LateUpdate reads. Each
 * frame it looks for the first active fish without a bubble whose first child is within 1.5 units.
 * A group fish pops it, and any other fish gets it attached. Popping plays the sound and animation
 * at once and returns the bubble to the coral's pool one second later, where Reset frees the fish
 * it held.
 */
using UnityEngine;
using System.Collections.Generic;
using DRATEREX.Town.Core;
using DRATEREX.Town.Core.Dependency;
using DPCommon;
using DG.Tweening;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaBubble : SaveableObjectStatic
    {
        [SerializeField]
        private DPTapChecker currentReceiver;

        [SerializeField]
        private Collider2D currentCollider;

        [SerializeField]
        private StreetSVGAnimator destroyAnimation;

        [SerializeField]
        private SVGImporter.SVGRenderer currentSVG;

        [SerializeField]
        private GameObject[] fishesObj;

        private const float MIN_DISTANCE = 1.5f;
        private const int NEED_ADD_SORTORDER = 10;

        private DeepSeaBubbleCoral mBubbleCoral;
        private List<DeepSeaFish> mDeepSeaFishList;
        private bool canHitFish;
        private Transform myTransform;
        private DeepSeaFish currentDeepSeaFish;
        private bool isDestroy;

        public void SetBubbleCoral(DeepSeaBubbleCoral bubbleCoral,List<DeepSeaFish> deepSeaFishList)
        {
            mBubbleCoral = bubbleCoral;

            // This copies the fish into a new list, so later changes to the coral's list don't
            // reach this bubble.
            mDeepSeaFishList = new List<DeepSeaFish>(15);
            mDeepSeaFishList.AddRange(deepSeaFishList);
        }

        public override void Initialize()
        {
            base.Initialize();

            if (!Application.isPlaying)
            {
                return;
            }
            isDestroy = false;
            currentReceiver.OnTap += OnReceiverTap;
            myTransform = transform;
            canHitFish = true;
            currentCollider.enabled = true;
        }

 
        void OnEnable()
        {
            currentSVG.enabled = true;
        }

        void LateUpdate()
        {
            if (!canHitFish)
            {
                return;
            }

            foreach (DeepSeaFish deepSeaFish in mDeepSeaFishList)
            {
                if (!deepSeaFish.gameObject.activeSelf)
                {
                    continue;
                }
                if (!deepSeaFish.HaveBubble)
                {
                    if ((deepSeaFish.transform.GetChild(0).position - myTransform.position).magnitude < MIN_DISTANCE)
                    {
                        HitFish(deepSeaFish);
                        // Only one fish is handled per frame, and HitFish then stops further
                        // checks.
                        return;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            currentReceiver.OnTap -= OnReceiverTap;
            mDeepSeaFishList.Clear();
            Reset();
        }

        public override void Reset()
        {
            base.Reset();
            // The fish it stuck to can catch a bubble again.
            if (currentDeepSeaFish)
            {
                currentDeepSeaFish.HaveBubble = false;
            }
            currentDeepSeaFish = null;
            // This stops any rise, scale or attach tween still running, so none can move the
            // bubble after it is reused.
            transform.DOKill();
            currentCollider.enabled = true;
            canHitFish = true;
            isDestroy = false;
        }

        public void DestroyBubble()
        {
            // The flag keeps a second tap or fish from popping it again and queuing a second pool
            // return before Reset clears it.
            if (!isDestroy)
            {
                InvokeHelper.Invoke(() =>
                {
                    mBubbleCoral.PushBubbleInPool(this);
                    Reset();
                }, 1);
                if (destroyAnimation)
                {
                    destroyAnimation.Restart();
                }
                LocalSceneManager.Instance.SoundPlayer.Play("DeepSea_Bubbles_Pop");

                isDestroy = true;
            }
        }
        private void OnReceiverTap(TapInfo info)
        {
            DestroyBubble();
        }

        private void HitFish(DeepSeaFish fish)
        {
            // This is cleared before the isDestroy check, so a popping bubble also stops looking
            // for fish until Reset.
            canHitFish = false;
            if (isDestroy)
            {
                return;
            }
            if(fish.CurrentFishType == DeepSeaFish.FishTypeEnum.Group)
            {
                DestroyBubble();
            }
            else
            {
                transform.DOKill();
                transform.localScale = Vector3.one;
                Transform target = fish.transform.GetChild(0);
                fish.HaveBubble = true;
                currentDeepSeaFish = fish;
                // The bubble reaches the fish's first child in 0.1 s. It then stops taking taps,
                // draws 10 orders above the fish and follows it as a child.
                transform.DOMove(target.position, 0.1f).OnComplete(() =>
                {
                    currentCollider.enabled = false;

                    SetSortingLayerValueAndOrder(fish.GetSortingLayerValue(), fish.GetOrderInLayer()+ NEED_ADD_SORTORDER);
                    transform.SetParent(fish.transform);
                    transform.localPosition = target.localPosition;
                });
            }
        }
    }
}
