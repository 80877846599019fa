using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// The scene camera follows its camera target (x and y; z stays). While dynamic targets are
    /// set, the camera target itself sits at their centre, so the camera follows dragged riders.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private Transform cameraTarget;
        /// <summary>
        /// How quickly the camera closes the gap to its target, per second.
        /// </summary>
        [SerializeField]
        private float followSpeed = 5f;

        private readonly List<ItemDraggable> dynamicTargets = new List<ItemDraggable>();

        public Camera MainCamera
        {
            get
            {
                if (mainCamera == null)
                {
                    mainCamera = Camera.main;
                }
                return mainCamera;
            }
        }

        /// <summary>
        /// The point the camera follows; made at the camera's place when the scene gives none.
        /// </summary>
        public Transform GetCameraTarget()
        {
            if (cameraTarget == null)
            {
                cameraTarget = new GameObject("CameraTarget").transform;
                cameraTarget.position = MainCamera.transform.position;
            }
            return cameraTarget;
        }

        public void AddDynamicTarget(ItemDraggable target)
        {
            if (!dynamicTargets.Contains(target))
            {
                dynamicTargets.Add(target);
            }
        }

        public void RemoveDynamicTarget(ItemDraggable target)
        {
            dynamicTargets.Remove(target);
        }

        private void LateUpdate()
        {
            Transform target = GetCameraTarget();
            dynamicTargets.RemoveAll(item => item == null);
            if (dynamicTargets.Count > 0)
            {
                Vector3 centre = Vector3.zero;
                foreach (ItemDraggable item in dynamicTargets)
                {
                    centre += item.transform.position;
                }
                centre = centre * (1f / dynamicTargets.Count);
                target.position = new Vector3(centre.x, centre.y, target.position.z);
            }

            Transform cameraTransform = MainCamera.transform;
            Vector3 goal = new Vector3(target.position.x, target.position.y, cameraTransform.position.z);
            cameraTransform.position = Vector3.Lerp(cameraTransform.position, goal, Mathf.Min(1f, followSpeed * Time.deltaTime));
        }
    }

    /// <summary>
    /// Eases the camera to a point: through the scene's CameraController target when there is
    /// one (so following does not undo it), else the main camera itself. z stays as it is.
    /// </summary>
    public class CameraTweenerController : MonoBehaviour
    {
        private Tweener moveTweener;

        public void MoveCamera(Vector3 position, float duration, Ease ease)
        {
            CameraController follower = LocalSceneManager.Instance != null ? LocalSceneManager.Instance.CameraController : null;
            Transform moved = follower != null ? follower.GetCameraTarget() : Camera.main.transform;

            if (moveTweener != null)
            {
                moveTweener.Kill();
            }
            moveTweener = moved.DOMove(new Vector3(position.x, position.y, moved.position.z), duration).SetEase(ease);
        }

        private void OnDestroy()
        {
            if (moveTweener != null)
            {
                moveTweener.Kill();
            }
        }
    }
}
