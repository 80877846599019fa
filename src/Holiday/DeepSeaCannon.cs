/*
 * Fires a cannon at the stone statue when it is touched. The statue must be Full and the bullet
 * slot must hold an item. The cannon then plays its firing animation, flies that item along the
 * configured path and releases it from the slot. When the path ends, the item is dropped and the
 * statue's destroy animation plays. That sets the statue to Destroyed, so the cannon cannot fire
 * again until the statue is rebuilt.
 */
using DRATEREX.Town.Core;
using DPCommon;
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaCannon : SaveableObjectStatic
    {
        [SerializeField]
        private DeepSeaStoneStatue currentStoneStatue = null;
        [SerializeField]
        private DPRaycastReceiver currentRaycastReceiver = null;
        [SerializeField]
        private Animation currentCannonAnimation = null;
        [SerializeField]
        private DOTweenPath bulletMovePath = null;
        [SerializeField]
        private DeepSeaCannonButtleAttachSlot bulletSlot = null;
        [SerializeField]
        private string shotCannonBallSound = null;

        private const string FIRE_CANNON_ANIMATION_NAME = "CannonAnimation";
        private ItemDraggable bulletItem = null;
        private int soundID = -1;

        public override void Initialize()
        {
			base.Initialize();
			currentRaycastReceiver.OnTouch += OnTouch;
		}

        private void OnDestroy()
        {
            currentRaycastReceiver.OnTouch -= OnTouch;
            if(bulletItem)
            {
                bulletItem.transform.DOKill();
            }
        }

        private void OnTouch(DPRaycastHit touch)
        {
            // Both checks are needed: an empty slot has nothing to launch, and a Destroyed statue
            // must be reassembled before it can be hit again.
            if(currentStoneStatue.CurrentStatueState == DeepSeaStoneStatue.StatueState.Full && bulletSlot.PossessedObjects.Count > 0)
            {
                bulletItem = bulletSlot.PossessedObjects[0] as ItemDraggable;
                currentCannonAnimation.Play(FIRE_CANNON_ANIMATION_NAME);
                // Uses the waypoints and ease curve of the DOTweenPath component but runs its own
                // 0.35 s CatmullRom tween, calling HitStatue on completion.
                bulletItem.transform.DOPath(bulletMovePath.wps.ToArray(), 0.35f, PathType.CatmullRom).SetEase(bulletMovePath.easeCurve).OnComplete(HitStatue);
                // Redirecting after the path tween has started interrupts the slot action and
                // scales the item back to 1 while it flies.
                bulletSlot.RedirectCurrentItem();
                PlaySound(shotCannonBallSound);
            }
        }

        private void HitStatue()
        {
            bulletSlot.ItemFallDown(bulletItem);
            currentStoneStatue.PlayDestroyAnimation();
        }

        public void PlaySound(string soundName)
        {
            // Only one cannon sound plays at a time: a stored id above -1 means the previous sound
            // is stopped before the new id replaces it.
            if (soundID > -1)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundID, -1f);
            }
            soundID = LocalSceneManager.Instance.SoundPlayer.Play(soundName, transform);
        }
	}
}
