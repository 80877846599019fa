/*
 * Playground tumbler that loops an idle animation and, when tapped, plays a shake animation with a
 * sound for a fixed delay before returning to idle. isShaking, pendingIdleReturn and soundId are
 * shared by the tap, attach and detach handlers: each tap replaces the previous sound and delayed
 * return, while being picked up by an animal or detached cancels the pending return and stops the
 * sound.
 */
using System.Collections;
using DRATEREX.Town.Core;

namespace DRATEREX.Town
{
    namespace Mall
    {
        public class MallPlayGroundTumblerItem : ItemDraggable
        {
            [UnityEngine.SerializeField]
            private string soundName = "Playground_Tumblr";
            
            [UnityEngine.SerializeField]
            private UnityEngine.Animation currentAnimation;
            // ReSharper disable once InconsistentNaming
            private string idleAnimationName = "PlayGroundTumblerIdle";
            // ReSharper disable once InconsistentNaming
            private string shakeAnimationName = "PlayGroundTumblerShake";
            private bool isShaking;
            private IEnumerator pendingIdleReturn;
            private int soundId = -1;
            public override void Initialize()
            {
                base.Initialize();
                
                // Initialize can run outside play mode, where the idle animation is not started.
                if (UnityEngine.Application.isPlaying)
                {
                    currentAnimation.Play(idleAnimationName);
                }
            }

            public override void OnItemTriggeredArea(ActionArea area)
            {
                base.OnItemTriggeredArea(area);
                // Restarting idle is skipped while a shake is running so the trigger doesn't cut
                // it short.
                if (!isShaking)
                {
                    currentAnimation.Play(idleAnimationName);
                }
            }

            protected override void HandleOnAttachedToAnimalHand(Animal animal)
            {
                base.HandleOnAttachedToAnimalHand(animal);
                // Both clips are rewound and sampled before stopping, so the tumbler shows its
                // starting pose while in an animal's hand.
                currentAnimation[idleAnimationName].time = 0;
                currentAnimation[shakeAnimationName].time = 0;
                currentAnimation.Sample();
                currentAnimation.Stop();
                if (pendingIdleReturn != null)
                {
                    InvokeHelper.CancelInvoke(pendingIdleReturn);
                }
                ItemSoundManager.Instance.StopCustomItemSound(soundId);
            }

            public override void OnDetachedFromArea(ActionArea area)
            {
                base.OnDetachedFromArea(area);
                
                if (pendingIdleReturn != null)
                {
                    InvokeHelper.CancelInvoke(pendingIdleReturn);
                }
                currentAnimation.Stop();
                ItemSoundManager.Instance.StopCustomItemSound(soundId);
                isShaking = false;
                // Stopping an Animation leaves the transform where the last frame put it, so the
                // rotation is reset explicitly.
                transform.localEulerAngles = UnityEngine.Vector3.zero;
            }


            protected override void OnItemTap()
            {
                base.OnItemTap();
                isShaking = true;
                currentAnimation.Play(shakeAnimationName);

                // -1 means no sound yet; otherwise the earlier shake sound is stopped before a new
                // one starts.
                if (soundId >= 0)
                {
                    ItemSoundManager.Instance.StopCustomItemSound(soundId);
                }
                soundId = ItemSoundManager.Instance.PlayCustomItemSound(soundName, this.transform, true);
                
                // Cancelling the earlier delayed return makes repeated taps extend the shake: taps
                // at 0 and 3 return to idle at 8 rather than 5.
                if(pendingIdleReturn != null)
                {
                    InvokeHelper.CancelInvoke(pendingIdleReturn);
                }
                pendingIdleReturn = InvokeHelper.Invoke(
                    () =>
                    {
                        currentAnimation.Play(idleAnimationName);
                        ItemSoundManager.Instance.StopCustomItemSound(soundId);
                        isShaking = false;
                    }, 
                    5f
                );
            }
        }
    }
}
