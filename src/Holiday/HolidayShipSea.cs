/*
 * Slides a flag along a horizontal strip between two limit points in proportion to the ship's
 * progress, and carries a set of child objects with it. At setup each child's x offset from the
 * flag is recorded. On each update the flag moves, and every child is placed at the flag's x plus
 * its offset, wrapped around the strip so that children pushed off one end reappear at the other.
 */
using System.Collections.Generic;
using UnityEngine;
using DPCommon;
using DRATEREX.Town.Core;
namespace DRATEREX.Town.Holiday
{
    public class HolidayShipSea : MonoBehaviour, IShipNavigationDisplayer
    {
        [SerializeField]
        private Transform flagPoint;
        [SerializeField]
        private Transform leftLimitPoint;
        [SerializeField]
        private Transform rightLimitPoint;
        [SerializeField]
        private Transform[] children;

        private HolidayShipDestinationResolver resolver;
        private float leftLimit;
        private float rightLimit;
        private Dictionary<Transform, float> childrenOffsetDictionary = new Dictionary<Transform, float>();

        void IShipNavigationDisplayer.Setup(HolidayShipDestinationResolver resolver)
        {
            this.resolver = resolver;
            for (int i = 0; i < children.Length; i++)
            {
                if(children[i] != null)
                {
                    // Offsets come from the scene layout at setup, so children keep their spacing
                    // from the flag. Dictionary.Add throws if the same child is listed twice.
                    childrenOffsetDictionary.Add(children[i], children[i].localPosition.x - flagPoint.localPosition.x);
                }
            }
            leftLimit = leftLimitPoint.localPosition.x;
            rightLimit = rightLimitPoint.localPosition.x;
        }

        void IShipNavigationDisplayer.SetDestination(HolidayScenes from, HolidayScenes to, float lerp)
        {
            // Uses the resolver's stored progress and ignores the leg arguments.
            UpdateFlagPosition(resolver.CurrentProgress);
        }

        private void UpdateFlagPosition(float progress)
        {
            // Progress 0 puts the flag on the left limit, 0.5 halfway across, and values just
            // below 1 near the right limit.
            flagPoint.localPosition = flagPoint.localPosition.CopyChangeX(Mathf.Lerp(leftLimit, rightLimit, progress));
            UpdateChildrenPosition();
        }

        private void UpdateChildrenPosition()
        {
            float position = 0f;
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] != null)
                {
                    position = childrenOffsetDictionary[children[i]];
                    position = GetClampedPosition(flagPoint.localPosition.x + position);
                    children[i].localPosition = children[i].localPosition.CopyChangeX(position);
                }
            }
        }

        /// <summary>
        /// Wraps by the strip width. With limits -5 and 5 (width 10), 7 becomes (7 - 5) % 10 + -5 =
        /// -3, and -8 becomes 5 - (3 % 10) = 2. Positions on or between the limits are unchanged.
        /// </summary>
        private float GetClampedPosition(float position)
        {
            if (position > rightLimit)
            {
                position = (position - rightLimit) % (rightLimit - leftLimit) + leftLimit;
            }
            else if (position < leftLimit)
            {
                position = rightLimit - (leftLimit - position) % (rightLimit - leftLimit);
            }
            return position;
        }
    }
}
