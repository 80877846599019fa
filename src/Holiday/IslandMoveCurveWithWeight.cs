/*
 * Builds a piecewise linear path through reference points, each with a progress, position and
 * scale. For a progress value it finds the segment whose end point's progress first exceeds it,
 * then interpolates position or scale between the segment's two points. For a position it picks a
 * segment and projects the position onto it to recover a progress. The points must be sorted by
 * increasing progress, and there must be at least two.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class IslandMoveCurveWithWeight : IIslandMoveCurve
    {
        private IslandReferencePoint[] referenceArray;

        public IslandMoveCurveWithWeight(List<IslandReferencePoint> references)
        {
            // Copies the list into an array, so later changes to the list do not reach the curve.
            referenceArray = references.ToArray();
        }

        float IIslandMoveCurve.GetProgressByPosition(Vector3 position)
        {
            int startIndex = GetNearestReferenceIndex(position);
            // Projects the position onto the segment: dot(ap, ab) / |ab|² is the fraction along
            // it, 0 at the start and 1 at the end, and it can fall outside that range.
            Vector3 ap = position - referenceArray[startIndex].Position;
            Vector3 ab = referenceArray[startIndex + 1].Position - referenceArray[startIndex].Position;
            float dot = Vector3.Dot(ap, ab);
            float abLength = ab.magnitude;
            return Mathf.Lerp(referenceArray[startIndex].Progress, referenceArray[startIndex + 1].Progress, dot / (abLength * abLength));
        }

        Vector3 IIslandMoveCurve.GetPositionByProgress(float progress)
        {
            int index = GetIndexByProgress(progress);
            float lerp = GetLerpByProgress(progress, index);
            return Vector3.Lerp(referenceArray[index].Position, referenceArray[index + 1].Position, lerp);
        }

        Vector3 IIslandMoveCurve.GetScaleByProgress(float progress)
        {
            int index = GetIndexByProgress(progress);
            float lerp = GetLerpByProgress(progress, index);
            return Vector3.Lerp(referenceArray[index].Scale, referenceArray[index + 1].Scale, lerp);
        }

        private int GetNearestReferenceIndex(Vector3 position)
        {
            float nearestDistance = float.MaxValue;
            int index = 0;
            // The projected distance |ap| cos(angle) equals dot(ap, ab) / |ab|. The smallest
            // non-negative value wins, and index 0 is kept if none is non-negative.
            for (int i = 0; i < referenceArray.Length - 1; i++)
            {
                Vector3 ap = position - referenceArray[i].Position;
                Vector3 ab = referenceArray[i + 1].Position - referenceArray[i].Position;
                // How far along the segment the position lies; segments that start past it do not count.
                float currentDistance = ap.magnitude * Mathf.Cos(Vector3.Angle(ap, ab) * Mathf.Deg2Rad);
                if (currentDistance >= 0 && currentDistance < nearestDistance)
                {
                    nearestDistance = currentDistance;
                    index = i;
                }
            }
            return index;
        }

        private int GetIndexByProgress(float progress)
        {
            int index = 0;
            // Finds the start of the first segment whose end exceeds progress. With points at 0,
            // 0.5 and 1, progress 0.7 gives index 1.
            for (int i = 1; i < referenceArray.Length; i++)
            {
                if (referenceArray[i].Progress > progress)
                {
                    index = i - 1;
                    break;
                }
            }
            return index;
        }

        private float GetLerpByProgress(float progress, int index)
        {
            // Fraction within the segment: progress 0.7 between 0.5 and 1 gives 0.2 / 0.5 = 0.4.
            return (progress - referenceArray[index].Progress) / (referenceArray[index + 1].Progress - referenceArray[index].Progress);
        }
    }
}
