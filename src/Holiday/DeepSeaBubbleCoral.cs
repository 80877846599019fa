/*
 * Spawns rising bubbles from a pool each time its receiver reports a release. Initialize builds
 * the swim rectangle from the boundaries plane and collects every non-Big fish under fishesObj,
 * inactive ones included, and each new bubble receives that list. Bubbles come back through
 * PushBubbleInPool when they pop, and PopFromPool reuses them oldest first.
 */
using UnityEngine;
using System.Collections.Generic;
using DRATEREX.Town.Core;
using DRATEREX.Town.Core.Dependency;
using DPCommon;
using DG.Tweening;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaBubbleCoral : SaveableObjectStatic
    {
        [SerializeField]
        private Transform createBubblePoint;
        [SerializeField]
        private Transform bubblePoolPoint;

        [SerializeField]
        private DeepSeaBubble seaBubble;

        [SerializeField]
        private DPRaycastReceiver currentReceiver;
        [SerializeField]
        private DPPlane boundaries;
        [SerializeField]
        private GameObject[] fishesObj;

        private List<DeepSeaBubble> seaBubblePoolList;
        private Vector2 swimAreaMin;
        private Vector2 swimAreaMax;
        private List<DeepSeaFish> deepSeaFishList;

        public override void Initialize()
        {
            base.Initialize();

            seaBubblePoolList = new List<DeepSeaBubble>(15);
            currentReceiver.OnRelease += OnReceiverRelease;

            // The plane's position is its center: a plane at (0, 0) that is 10 wide and 6 high
            // gives min (-5, -3) and max (5, 3).
            swimAreaMin = new Vector2(boundaries.transform.position.x - boundaries.width * 0.5f, boundaries.transform.position.y - boundaries.height * 0.5f);
            swimAreaMax = new Vector2(boundaries.transform.position.x + boundaries.width * 0.5f, boundaries.transform.position.y + boundaries.height * 0.5f);
            deepSeaFishList = new List<DeepSeaFish>(15);
            for (int i = 0; i < fishesObj.Length; i++)
            {
                DeepSeaFish[] deepSeaFishArray = fishesObj[i].GetComponentsInChildren<DeepSeaFish>(true);

                for (int j = 0; j < deepSeaFishArray.Length; j++)
                {
                    if (deepSeaFishArray[j].CurrentFishType != DeepSeaFish.FishTypeEnum.Big)
                    {
                        deepSeaFishList.Add(deepSeaFishArray[j]);
                    }
                }
            }
        }

        private void OnDestroy()
        {
            currentReceiver.OnRelease -= OnReceiverRelease;
         
        }

        private void OnReceiverRelease(DPRaycastHit touch)
        {
            DeepSeaBubble popBubble = PopFromPool();
            popBubble.Reset();
            // This keeps local values. Pooled bubbles were zeroed by PushBubbleInPool, so they
            // start at the create point.
            popBubble.transform.SetParent(createBubblePoint, false);
            popBubble.transform.localScale = Vector3.one * 0.1f;

            popBubble.transform.DOScale(1f, 5);

            // Integer Range excludes its maximum, so the first leg lasts 2, 3 or 4 seconds.
            int moveTime = UnityEngine.Random.Range(2, 5);
            LocalSceneManager.Instance.SoundPlayer.Play("DeepSea_Bubbles_Appear");

            // The first leg rises to a fraction of the top edge's y. With a top at 5 it stops
            // between 0.5 and 1.
            popBubble.transform.DOMoveY(swimAreaMax.y * UnityEngine.Random.Range(0.1f, 0.2f), moveTime)
                .SetEase(Ease.InOutQuad).
                OnComplete(() => {
                    // The second draw is 10 to 14, so the whole rise lasts that long. With
                    // moveTime 3 and a draw of 12, the second leg takes 9 s before the bubble
                    // pops.
                    popBubble.transform.DOMoveY(swimAreaMax.y, UnityEngine.Random.Range(10, 15) - moveTime)
                    
                    .SetEase(Ease.Linear).
                        OnComplete(() =>
                        {
                           popBubble.DestroyBubble();
                        });
                });
        }

        Vector2 GetNewTargetPos()
        {
            // Picks a random point inside the swim rectangle.
            Vector2 pos = Vector2.zero;
            pos.x = UnityEngine.Random.Range(swimAreaMin.x, swimAreaMax.x);
            pos.y = UnityEngine.Random.Range(swimAreaMin.y, swimAreaMax.y);
            return pos;
        }

        public void PushBubbleInPool(DeepSeaBubble bubble)
        {
            bubble.transform.SetParent(bubblePoolPoint);
            bubble.transform.localPosition = Vector3.zero;
            seaBubblePoolList.Add(bubble);
        }

        public DeepSeaBubble PopFromPool()
        {
            DeepSeaBubble bubble;
            // New bubbles get the same setup order as pooled ones had: Initialize first, then the
            // coral and fish list.
            if (seaBubblePoolList.Count <= 0)
            {
                bubble = Instantiate(seaBubble, bubblePoolPoint) ;
                bubble.Initialize();
                bubble.SetBubbleCoral(this, deepSeaFishList);
            }
            else
            {
                bubble = seaBubblePoolList[0];
                seaBubblePoolList.RemoveAt(0);
            }
            return bubble;
        }
    }
}
