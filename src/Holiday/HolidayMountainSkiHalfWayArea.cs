/*
 * Lets an item join a ski run part way along. It works out how far between the start and end
 * points the item was dropped and plays the inherited move clip from that fraction. It then
 * schedules the finish, the update cutoff and the camera move for the remaining time only. State
 * such as animationClip, invokeList, soundIDList and isSceneInit comes from the parent ready area.
 */
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using Town.Core;

    [SerializeField]
    public class HolidayMountainSkiHalfWayArea : HolidayMountainSkiReadyArea
    {
        [SerializeField]
        private Transform startPoint;

        [SerializeField]
        private Transform endPoint;

        private float pathWidth;
        private float startPositionX;

        public override void Initialize()
        {
            base.Initialize();
            startPositionX = startPoint.position.x;
            pathWidth = endPoint.position.x - startPoint.position.x;
            isOverwritePlayFunction = true;
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            // Placements made before the scene is initialised get only the base handling.
            if (!isSceneInit)
            {
                return;
            }
            itemDraggable.ToggleObject(ObjectState.InActive, true);
            
            // Fraction of the path already covered; for example, start x 10, end x 30 and the item
            // at 15 give t = 0.25. A drop outside the two points gives t below 0 or above 1.
            var t = (itemDraggable.transform.position.x - startPositionX) / pathWidth;
            // With a 4 s clip and t = 0.25, 3 s remain.
            var remainingDuration = animationClip.length * (1 - t);
            var invoke = InvokeHelper.Invoke(() =>
            {
                OnItemMovedFinished(itemDraggable);
            }, remainingDuration);
            invokeList.Add(invoke);
            stopUpdateTime = Time.time + remainingDuration;

            // A new Animation component is added to the item each time and seeded with
            // normalizedTime t, so the clip starts mid-way.
            var animation = itemDraggable.gameObject.AddComponent<Animation>();
            animation.AddClip(animationClip, MOVE_ANIMATION);
            animation[MOVE_ANIMATION].normalizedTime = t;

            animation.Play(MOVE_ANIMATION);

            cameraTweenerController.MoveCamera(cameraTargetPoint.position, remainingDuration, DG.Tweening.Ease.OutQuad);
            var soundID = LocalSceneManager.Instance.SoundPlayer.Play(soundName);
            soundIDList.Add(soundID);
        }
    }
}
