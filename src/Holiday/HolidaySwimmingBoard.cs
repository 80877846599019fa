/*
 * A saveable board that floats constantly through SwimmingPoolFloatBehaviour and dips with a short
 * tween when an animal lands on it. Its saved position is the drag object's world position, which
 * ApplySaveData restores. Update drives the floating only after Initialize has created the
 * behaviour in play mode. A running dip is killed before a new one starts and when the object is
 * destroyed.
 */
using DG.Tweening;
using DPCommon;
using DRATEREX.Town.Core;
using UnityEngine;
using UnityEngine.Rendering;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySwimmingBoard : SaveableObjectStatic
    {
        [SerializeField]
        private DPDrag dragObject;
        [SerializeField]
        private Transform floatTransform;

        private IFloatingBehaviour floatBehaviour;
        private Vector3 originalPosition;

        public override void Initialize()
        {
            base.Initialize();
            if (!Application.isPlaying)
            {
                return;
            }

            // Without an assigned float transform, the board's own transform floats.
            if (floatTransform == null)
            {
                floatTransform = transform;
            }

            // The behaviour records floatTransform's current local position as its rest point.
            floatBehaviour = new SwimmingPoolFloatBehaviour();
            floatBehaviour.SetTransform(floatTransform);

            // World position used to reset the board when a bob is cut off.
            originalPosition = transform.position;
        }

        private void OnDestroy()
        {
            // Stops any tween still targeting this transform when the object is destroyed.
            transform.DOKill();
        }

        #region SaveableObject

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);

            PositionSaveData posData = data as PositionSaveData;
            if (posData != null)
            {
                // Only PositionSaveData carries a position; other data leaves the board where it
                // is.
                dragObject.transform.position = posData.Position.position;
            }
        }

        public override SaveData GetSaveData()
        {
            PositionSaveData saveData = new PositionSaveData(base.GetSaveData());
            saveData.Position = new PositionData(dragObject.transform);
            return saveData;
        }

        #endregion

        protected override void OnItemInPositionInOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            base.OnItemInPositionInOwnedArea(area, item);

            if (item is Animal)
            {
                PlayShakeEffect();
            }
        }

        private void PlayShakeEffect()
        {
            // Kills a running bob and resets the position so repeated landings do not drift. With
            // no bob running, the board bobs where it was dragged or restored to.
            if (transform.DOKill() > 0)
            {
                transform.position = originalPosition;
            }
            originalPosition = transform.position;

            // Moves down one unit over 0.3 s and back up through two yoyo loops, ending where it
            // started; the sound plays on every landing.
            transform.DOLocalMoveY(transform.localPosition.y - 1, 0.3f).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo);
            LocalSceneManager.Instance.SoundPlayer.Play("SwimmingPool_SwimmingRing", transform);
        }

        private void Update()
        {
            if (floatBehaviour != null)
            {
                floatBehaviour.Update();
            }
        }
    }
}
