using System;
using System.Collections.Generic;
using DPCommon;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Raises OnTap when a finger pressed on this GameObject (through its DPRaycastReceiver) is
    /// released no farther than CheckTapDistance world units from where it went down.
    /// </summary>
    public class DPTapChecker : MonoBehaviour
    {
        [SerializeField]
        private float checkTapDistance = 0.3f;

        private readonly Dictionary<int, Vector3> pressPoints = new Dictionary<int, Vector3>();

        public float CheckTapDistance { get { return checkTapDistance; } }

        public event Action<TapInfo> OnTap;

        private void Awake()
        {
            DPRaycastReceiver receiver = GetComponent<DPRaycastReceiver>();
            if (receiver == null)
            {
                receiver = gameObject.AddComponent<DPRaycastReceiver>();
            }
            receiver.OnTouch += HandleOnTouch;
            receiver.OnRelease += HandleOnRelease;
        }

        private void HandleOnTouch(DPRaycastHit hit)
        {
            pressPoints[hit.touch.fingerId] = hit.worldPosition;
        }

        private void HandleOnRelease(DPRaycastHit hit)
        {
            Vector3 pressPoint;
            int fingerId = hit.touch.fingerId;
            if (pressPoints.TryGetValue(fingerId, out pressPoint))
            {
                pressPoints.Remove(fingerId);
                if (Vector2.Distance(pressPoint, hit.worldPosition) <= checkTapDistance && OnTap != null)
                {
                    OnTap(new TapInfo { FingerID = fingerId });
                }
            }
        }
    }

    /// <summary>
    /// The finger that tapped.
    /// </summary>
    public struct TapInfo
    {
        public int FingerID;
    }

    /// <summary>
    /// A width by height plane centred on the transform: items dragged on it keep its depth, and
    /// swimmers stay inside it.
    /// </summary>
    public class DPPlane : MonoBehaviour
    {
        public float width;
        public float height;
    }
}
