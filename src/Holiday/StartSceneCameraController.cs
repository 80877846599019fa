/*
 * Moves a main camera between two reference cameras. Initialize copies the start reference's
 * position and orthographic size. ZoomIn either tweens the position and size to the end reference
 * over a duration or snaps to it. The tweens are stored so that a new ZoomIn or destroying the
 * object kills them, and the callback is attached only to the size tween.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class StartSceneCameraController : MonoBehaviour
    {
        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private Camera startCameraReference;
        [SerializeField]
        private Camera endCameraReference;

        private Tweener moveTweener;
        private Tweener zoomTweener;

        public void Initialize()
        {
            mainCamera.transform.position = startCameraReference.transform.position;
            mainCamera.orthographicSize = startCameraReference.orthographicSize;   
        }

        private void OnDestroy()
        {
            KillTweeners();
        }

        public void ZoomIn(float duration, Action callback = null)
        {
            // Kills the previous tweens first so that overlapping zooms do not fight. A killed
            // zoom's OnComplete does not fire, so its callback is dropped.
            KillTweeners();
            if (duration > 0f)
            {
                moveTweener = mainCamera.transform.DOMove(endCameraReference.transform.position, duration);
                // The size tween starts from the camera's current size, so a zoom started midway
                // continues smoothly from there.
                zoomTweener = DOTween.To(UpdateMainCameraOrthographicSize, mainCamera.orthographicSize, endCameraReference.orthographicSize, duration)
                .OnComplete(() =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    })
                ;
            }
            else
            {
                // A duration of zero or less snaps the camera and calls the callback immediately.
                mainCamera.transform.position = endCameraReference.transform.position;
                mainCamera.orthographicSize = endCameraReference.orthographicSize;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void KillTweeners()
        {
            if (moveTweener != null)
            {
                moveTweener.Kill();
                moveTweener = null;
            }
            if (zoomTweener != null)
            {
                zoomTweener.Kill();
                zoomTweener = null;
            }
        }

        private void UpdateMainCameraOrthographicSize(float value)
        {
            mainCamera.orthographicSize = value;
        }
    }
}
