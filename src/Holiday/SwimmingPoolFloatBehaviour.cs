/*
 * Makes a transform bob on a sine wave around the local position it had when SetTransform was
 * called, so SetTransform must come before Update or Reset.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class SwimmingPoolFloatBehaviour : IFloatingBehaviour
    {
        const float WAVE_CYCLE = 1.4f; 
        const float WAVE_LENGTH = 1; 
        const float WAVE_HEIGHT = 0.2f;

        Transform myTransform; 
        Vector3 originalPosition; 
        Vector3 offsetVector = Vector3.zero; 

        #region IFloatingBehaviour

        void IFloatingBehaviour.SetTransform(Transform t)
        {
            myTransform = t;
            originalPosition = myTransform.localPosition;
        }

        void IFloatingBehaviour.Update()
        {
            // The phase shifts with time and with x, so boards at different x bob out of step.
            // Height stays within ±0.2, and MoveTowards limits movement to 1 unit per second.
            offsetVector.y = Mathf.Sin(-Time.time / WAVE_CYCLE + myTransform.localPosition.x / WAVE_LENGTH) * WAVE_HEIGHT;
            myTransform.localPosition = Vector3.MoveTowards(myTransform.localPosition, originalPosition + offsetVector, Time.deltaTime);
        }

        void IFloatingBehaviour.Reset()
        {
            myTransform.localPosition = originalPosition;
        }

        #endregion
    }
}
