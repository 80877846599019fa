/*
 * An attach slot that takes a positioned item, parents it under an Animation's transform, and
 * plays that move animation together with an optional SVG animation and a sound. Two timed
 * callbacks follow the clip: TryToAttach at 80% of its length and OnAnimationFinish at its end.
 * Whichever finishes the item first rewinds the animation to its first frame.
 */
using System.Collections.Generic;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayPoolPlayAnimationSlot : ActionAreaAttachSlot
    {
        [SerializeField]
        private StreetSVGAnimator svgAnimator;
        [SerializeField]
        private Animation moveAnimation;
        [SerializeField]
        private string soundName;

        private ItemDraggable movingItem;
        private bool isPlaying;
        private int soundID;

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);

            movingItem = itemDraggable;

            PlaySVGAnimation();
            PlayMoveAnimation();
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);

            if (isPlaying)
            {
                // Only while the move runs: stops the sound, cancels both pending Invoke calls and
                // rewinds the clip.
                LocalSceneManager.Instance.SoundPlayer.Stop(soundID);
                CancelInvoke();
                ResetAnimation();
            }
        }

        private void PlaySVGAnimation()
        {
            if (svgAnimator != null)
            {
                svgAnimator.Restart();
            }
        }

        private void PlayMoveAnimation()
        {
            movingItem.transform.parent = moveAnimation.transform;
            moveAnimation.Play();
            isPlaying = true;

            // Example: a 2 second clip schedules OnAnimationFinish at 2 s and TryToAttach at 1.6
            // s. Invoke finds the methods by their string names, so renaming them breaks these
            // calls.
            Invoke("OnAnimationFinish", moveAnimation[moveAnimation.clip.name].length);
            Invoke("TryToAttach", moveAnimation[moveAnimation.clip.name].length * 0.8f);
            soundID = LocalSceneManager.Instance.SoundPlayer.Play(soundName, transform);
        }

        private void TryToAttach()
        {
            if (movingItem != null)
            {
                var area = movingItem.GetTargetAreaAtPosition(movingItem.transform.position,
                    new List<System.Type>{typeof(HolidayPoolPlayAnimationSlot), typeof(ActionAreaAttach)});
                // If the item already sits over a matching area at 80%, it finishes early and
                // drops the pending end callback.
                if (area != null)
                {
                    OnAnimationFinish();
                    CancelInvoke("OnAnimationFinish");
                }
            }
        }

        private void OnAnimationFinish()
        {
            isPlaying = false;

            if (movingItem != null)
            {
                // Ends this slot's action for the item before asking it to attach to a slot of
                // this type.
                InterruptAction(movingItem);
                movingItem.TryToAttach(new List<System.Type>{typeof(HolidayPoolPlayAnimationSlot)});
            }

            ResetAnimation();
        }

        private void ResetAnimation()
        {
            // Play then Sample at time 0 poses the objects at the clip's first frame; Stop leaves
            // them there.
            moveAnimation[moveAnimation.clip.name].normalizedTime = 0;
            moveAnimation.Play();
            moveAnimation.Sample();
            moveAnimation.Stop();
        }
    }
}
