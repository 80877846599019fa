/*
 * Moves targetObj between a rest point and an away point with tweens, and reports each arrival
 * through moveDownDelegate as the GameObject name plus whether it now sits at downTransform.
 * Initialize places it at rest. OnAnimatorMove sends it away quickly and, with canAutoMove, brings
 * it back after a pause via MoveUp. SetPlayAnimationState gates OnAnimatorMove, and every move
 * plays a sound that cuts off the previous one.
 */
using UnityEngine;
using DG.Tweening;
using DRATEREX.Town.Core;
using System;

namespace DRATEREX.Town.Holiday
{
    public class MoveUpAndDown : MonoBehaviour, IInitializeable
    {
        [SerializeField]
        private bool canAutoMove = true;
        [SerializeField]
        private Transform upTransform;
        [SerializeField]
        private Transform downTransform;
        /// <summary>
        /// Chooses the rest point: true rests at upTransform and moves away to downTransform, and
        /// false the reverse.
        /// </summary>
        [SerializeField]
        private bool isUp;
        [SerializeField]
        private GameObject targetObj;
        [SerializeField]
        private float moveUpTime = 0.1f;
        [SerializeField]
        private float moveDownTime = 2.5f;

        [SerializeField]
        private float delayTime = 1.5f;
        [SerializeField]
        private string upSound;
        [SerializeField]
        private string downSound;
        /// <summary>
        /// Invoked with this object's name and the new moveDown value after each completed move.
        /// </summary>
        public Action<string, bool> moveDownDelegate;

        /// <summary>
        /// True while targetObj sits at downTransform; every completed move toggles it.
        /// </summary>
        private bool moveDown;
        private bool canPlayAnimation;
        private int soundId = -1;

        public void Initialize()
        {
            if (GetTargetPosition(!isUp) != null)
            {
                Vector3 target = GetTargetPosition(!isUp).position;
                // A short 0.1 s tween onto the rest point; no event is sent for it.
                targetObj.transform.DOMove(target, 0.1f);
            }
            canPlayAnimation = true;
            moveDown = !isUp;
        }

        void OnDestroy()
        {
            DOTween.Kill(targetObj.transform);
        }

        public void OnAnimatorMove()
        {
            if (!canPlayAnimation) return;
            // The move away starts from the rest value, also when a move back to rest is cut off.
            moveDown = !isUp;
            DOTween.Kill(targetObj.transform);
            Vector3 target = GetTargetPosition(isUp).position;
            // Example with isUp false: moveDown starts true, and the 0.1 s tween goes to
            // upTransform. On arrival the event reports false; MoveUp then returns to rest after
            // delayTime and reports true.
            targetObj.transform.DOMove(target, moveUpTime).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                SendMoveDownEvent();
                if (canAutoMove)
                {
                    MoveUp();
                }
            });
            PlaySound(downSound);
        }

        public void MoveUp()
        {
            // Killing without completing drops a pending OnComplete, so a cut-off move sends no
            // event.
            DOTween.Kill(targetObj.transform);
            if (GetTargetPosition(!isUp) != null)
            {
                Vector3 target = GetTargetPosition(!isUp).position;
                // Back to rest over moveDownTime after waiting delayTime; with the defaults, 2.5 s
                // after a 1.5 s pause.
                targetObj.transform.DOMove(target, moveDownTime).SetDelay(delayTime).OnComplete(SendMoveDownEvent);
            }
            PlaySound(upSound);
        }

        Transform GetTargetPosition(bool mIsUp)
        {
            // The mapping is inverted: true yields downTransform and false yields upTransform, so
            // GetTargetPosition(!isUp) is the rest point.
            if (mIsUp)
            {
                return downTransform;
            }
            return upTransform;
        }

        void SendMoveDownEvent()
        {
            moveDown = !moveDown;
            if (moveDownDelegate != null)
            {
                moveDownDelegate(name, moveDown);
            }
        }

        public bool IsDown()
        {
            return moveDown;
        }

        public void SetPlayAnimationState(bool state)
        {
            canPlayAnimation = state;
        }

        void PlaySound(string soundName)
        {
            if (soundId >= 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundId);
            }
            soundId = LocalSceneManager.Instance.SoundPlayer.Play(soundName);
        }
    }
}
