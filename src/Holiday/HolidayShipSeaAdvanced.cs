/*
 * Places a flag and a row of child objects along a curve built from authored reference points,
 * each with a progress, position and scale. At setup the points become an
 * IslandMoveCurveWithWeight, and each child gets a fixed progress offset of one destination share
 * times its index. On each update the flag goes to the ship's progress plus a constant offset,
 * wrapped into [0, 1). Every child is then positioned and scaled at the flag's progress plus its
 * own offset, wrapped the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using DPCommon;
using DRATEREX.Town.Core;
namespace DRATEREX.Town.Holiday
{
    [System.Serializable]
    public class IslaneReference
    {
        /// <summary>
        /// Place on the curve; the references must be listed by increasing progress, because the
        /// curve lookup depends on that order.
        /// </summary>
        public float Progress;
        public Transform Point;
    }
    public class HolidayShipSeaAdvanced : MonoBehaviour, IShipNavigationDisplayer
    {
        [SerializeField]
        private Transform flagPoint;
        [SerializeField]
        private IslaneReference[] references;
        [SerializeField]
        private Transform[] children;
        [SerializeField]
        private float progressOffset;

        private HolidayShipDestinationResolver resolver;
        private IIslandMoveCurve moveCurve;
        private Dictionary<Transform, float> childrenOffsetDictionary = new Dictionary<Transform, float>();
        private float currentProgress;

        void IShipNavigationDisplayer.Setup(HolidayShipDestinationResolver resolver)
        {
            this.resolver = resolver;
            SetupMoveCurve();
            SetupChildren();
        }

        /// <summary>
        /// The curve takes each point's local position and scale at setup, so moving the points
        /// afterwards does not change it.
        /// </summary>
        private void SetupMoveCurve()
        {
            var referenceList = new List<IslandReferencePoint>();
            for (int i = 0; i < references.Length; i++)
            {
                referenceList.Add(
                    new IslandReferencePoint()
                    {
                        Progress = references[i].Progress,
                        Position = references[i].Point.localPosition,
                        Scale = references[i].Point.localScale
                    });
            }
            moveCurve = new IslandMoveCurveWithWeight(referenceList);
        }

        private void SetupChildren()
        {
            currentProgress = 0f;
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] != null)
                {
                    // Children are spaced one destination apart by index, and null slots still
                    // count. With four destinations, child 2 sits 0.5 ahead of the flag along the
                    // curve.
                    childrenOffsetDictionary.Add(children[i], resolver.ProgressPerDestination * i);
                }
            }
            // Lays the children out once at flag progress 0, before any progress update.
            UpdateChildren();
        }

        void IShipNavigationDisplayer.SetDestination(HolidayScenes from, HolidayScenes to, float lerp)
        {
            // With progressOffset 0.2 and progress 0.9, the flag goes to 1.1, which wraps to 0.1.
            UpdateFlagPosition(GetCircleClampedProgress(resolver.CurrentProgress + progressOffset));
            UpdateChildren();
        }

        private float GetCircleClampedProgress(float progress)
        {
            if (progress >= 1 || progress < 0)
            {
                progress -= Mathf.Floor(progress);
            }
            return progress;
        }

        /// <summary>
        /// Stores the wrapped flag progress, which UpdateChildren adds to each child's offset; this
        /// must run first.
        /// </summary>
        private void UpdateFlagPosition(float progress)
        {
            currentProgress = progress;
            flagPoint.localPosition = moveCurve.GetPositionByProgress(progress);
        }

        private void UpdateChildren()
        {
            float progress = 0f;
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] != null)
                {
                    progress = childrenOffsetDictionary[children[i]] + currentProgress;
                    // Offsets can push progress past 1: flag 0.8 plus offset 0.5 gives 1.3, which
                    // wraps to 0.3.
                    progress = GetClampedProgress(progress);
                    children[i].localPosition = moveCurve.GetPositionByProgress(progress);
                    children[i].localScale = moveCurve.GetScaleByProgress(progress);
                }
            }
        }

        private float GetClampedProgress(float progress)
        {
            if (progress >= 1 || progress < 0)
            {
                progress -= Mathf.Floor(progress);
            }
            return progress;
        }
    }
}
