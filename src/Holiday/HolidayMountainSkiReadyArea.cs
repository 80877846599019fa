using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// Top of the ski slope: an item placed here (after the scene has started) runs the whole
    /// slope clip with the camera following, then is released onto fallbackArea, the slope's foot.
    /// Subclasses that start runs themselves set isOverwritePlayFunction.
    /// </summary>
    public class HolidayMountainSkiReadyArea : ActionAreaAttach
    {
        protected const string MOVE_ANIMATION = "moveAnimation";

        [SerializeField]
        protected AnimationClip animationClip;
        [SerializeField]
        protected Transform cameraTargetPoint;
        [SerializeField]
        protected CameraTweenerController cameraTweenerController;
        [SerializeField]
        protected string soundName;

        protected bool isOverwritePlayFunction;
        protected bool isSceneInit;
        /// <summary>
        /// Time.time at which the last run ends; until then the riders are sorted as they move.
        /// </summary>
        protected float stopUpdateTime;
        protected List<IEnumerator> invokeList = new List<IEnumerator>();
        protected List<int> soundIDList = new List<int>();

        public override void Initialize()
        {
            base.Initialize();
            if (Application.isPlaying)
            {
                LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInited;
                LocalSceneManager.Instance.OnSceneInitialized += OnSceneInited;
            }
        }

        private void OnSceneInited()
        {
            LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInited;
            isSceneInit = true;
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            if (!isSceneInit || isOverwritePlayFunction)
            {
                return;
            }
            itemDraggable.ToggleObject(ObjectState.InActive, true);
            invokeList.Add(InvokeHelper.Invoke(() =>
            {
                OnItemMovedFinished(itemDraggable);
            }, animationClip.length));
            stopUpdateTime = Time.time + animationClip.length;

            var animation = itemDraggable.gameObject.AddComponent<Animation>();
            animation.AddClip(animationClip, MOVE_ANIMATION);
            animation.Play(MOVE_ANIMATION);

            cameraTweenerController.MoveCamera(cameraTargetPoint.position, animationClip.length, Ease.OutQuad);
            soundIDList.Add(LocalSceneManager.Instance.SoundPlayer.Play(soundName));
        }

        private void Update()
        {
            if (Time.time > stopUpdateTime)
            {
                return;
            }
            for (int i = 0; i < PossessedObjects.Count; i++)
            {
                SortInArea(PossessedObjects[i], PossessedObjects[i].transform.position);
            }
        }

        /// <summary>
        /// Ends a run: the clip is removed, the item gets its input back and is released onto
        /// fallbackArea. The slope sounds stop with the last rider.
        /// </summary>
        protected void OnItemMovedFinished(ItemDraggable itemDraggable)
        {
            Animation animation = itemDraggable.GetComponent<Animation>();
            if (animation != null)
            {
                animation.Stop();
                Destroy(animation);
            }
            if (PossessedObjects.Contains(itemDraggable))
            {
                InterruptAction(itemDraggable);
                itemDraggable.ToggleObject(ObjectState.Active, true);
                if (fallbackArea != null)
                {
                    fallbackArea.TriggerAction(itemDraggable, true);
                }
            }
            if (PossessedObjects.Count == 0)
            {
                for (int i = 0; i < soundIDList.Count; i++)
                {
                    LocalSceneManager.Instance.SoundPlayer.Stop(soundIDList[i]);
                }
                soundIDList.Clear();
                invokeList.Clear();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < invokeList.Count; i++)
            {
                InvokeHelper.CancelInvoke(invokeList[i]);
            }
            invokeList.Clear();
        }
    }
}
