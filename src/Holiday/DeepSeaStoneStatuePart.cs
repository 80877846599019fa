/*
 * Draggable statue piece that snaps onto its target point only in build order, and otherwise drops
 * to a fallback height. While dragged, it is drawn on the FrontPlan layer and shows a hint object.
 * On a valid release, it restores its original sorting and tweens into place. It then reports its
 * part value to the statue and disables its collider so it cannot be dragged again. The statue
 * reference must be set through SetSeaStoneStatue before any release.
 */
using UnityEngine;
using System;
using DPCommon;
using DG.Tweening;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    class DeepSeaStoneStatuePart : SaveableObjectStatic, ICameraBlocker
    {
        [SerializeField]
        private Transform targetPoint = null;

        [SerializeField]
        private Transform backupFallingPoint = null;

        [SerializeField]
        private DeepSeaStoneStatue.StatuePartEnum statuePartType = DeepSeaStoneStatue.StatuePartEnum.None;
        /// <summary>
        /// Invoked once the snap tween finishes, with the part value cast to int.
        /// </summary>
        public Action<int> FinishDelegate;

        [SerializeField]
        private GameObject tipsStatue = null;

        private Collider2D currentDragCollider = null;

        private DPDrag2D partDrag;
        private const float SNAP_DISTANCE = 2f;
        private int maxLayer;
        private int currentLayerValue;
        private int currentOrderValue;
        private DeepSeaStoneStatue currentStoneStatue;

        public override void Initialize()
        {
            base.Initialize();
            partDrag = GetComponent<DPDrag2D>();
            currentDragCollider = GetComponent<Collider2D>();
            if (partDrag != null)
            {
                partDrag.OnDragStart += OnDragStart;
                partDrag.OnDragging += OnDragging;
                partDrag.OnDragEnd += OnDragEnd;
            }
            // The hint only shows during a drag, so it starts hidden.
            tipsStatue.SetActive(false);
            // The sorting captured at initialize is restored when the part snaps into place.
            currentLayerValue = GetSortingLayerValue();
            currentOrderValue = GetOrderInLayer();
            maxLayer = SortingLayer.GetLayerValueFromName("FrontPlan");
        }

        public void SetSeaStoneStatue(DeepSeaStoneStatue stoneStatue)
        {
            currentStoneStatue = stoneStatue;
        }

        private void OnDestroy()
        {
            if (partDrag != null)
            {
                partDrag.OnDragStart -= OnDragStart;
                partDrag.OnDragging -= OnDragging;
                partDrag.OnDragEnd -= OnDragEnd;
            }
            transform.DOKill(false);
        }

        private void OnDragStart(DPDrag drag)
        {
            // Order -20 on FrontPlan draws the dragged part above the scene.
            SetSortingLayerValueAndOrder(maxLayer, -20);
            tipsStatue.SetActive(true);
        }

        private void OnDragging(DPDrag drag)
        {
            tipsStatue.SetActive(true);
        }

        private void OnDragEnd(DPDrag drag)
        {
            tipsStatue.SetActive(false);
            // Snapping needs both a release closer than 2 units and the right build step. Either
            // failure makes the part fall.
            if (CheckDistance(SNAP_DISTANCE))
            {
                // Integer halving enforces the order. Foot 1 needs FinishPart 0 (None), body 2
                // needs foot 1, and head 4 needs body 2. A body released near its spot before the
                // foot therefore falls.
                if((int)currentStoneStatue.FinishPart == (int)statuePartType / 2)
                {
                    MoveToTarget();
                }
                else
                {
                    TweenFallDown();
                }
            }
            else
            {
                TweenFallDown();
            }
        }

        private bool CheckDistance(float distance)
        {
            return (targetPoint.position - transform.position).magnitude < distance;
        }

        private void MoveToTarget()
        {
            SetSortingLayerValueAndOrder(currentLayerValue, currentOrderValue);
            // FinishDelegate is raised only when the 0.5 s move completes, so the statue updates
            // after the part has arrived.
            transform.DOMove(targetPoint.position, 0.5f).OnComplete(() =>
            {
                if(FinishDelegate != null)
                {
                    FinishDelegate((int)statuePartType);
                }
            });
            transform.localRotation = Quaternion.identity;
            // Disabling the collider stops any further drag of a placed part.
            currentDragCollider.enabled = false;
        }

        private void TweenFallDown()
        {
            // Keeps the current x and z and drops only to the fallback point's height.
            Vector3 destination = transform.position.CopyChangeY(backupFallingPoint.position.y);
            // Sorting is updated for the landing spot before the move starts.
            UpdateLayer(destination);
            float time = ItemTweener.GetMoveTime(transform.position, destination);
            // Doubling the computed move time slows the fall.
            transform.DOMove(destination, time * 2f);
        }

        private void UpdateLayer(Vector3 targetPosition)
        {
            // Passes the landing position to ObjectSorter so the part sorts for where it ends up,
            // not where it was released.
            ObjectSorter.SortInArea(this, targetPosition);
        }
    }
}
