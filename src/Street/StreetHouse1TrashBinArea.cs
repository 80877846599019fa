/*
 * Trash bin that destroys dropped items and plays a lid animation and sound. A touch on the
 * receiver plays the same feedback. For an accepted item, TriggerAction disables any area collider
 * blocker on it, marks it inactive and records it for destruction. With a tween, the item jumps to
 * the attach point first, and only then does the base TriggerAction run and the feedback play.
 * Without a tween, the base handles everything at once. StartPositionItemSequence also shrinks
 * items to 0.3 scale. A jump still playing is killed when the area is destroyed or its action is
 * interrupted.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using DPCommon;
using DG.Tweening;

namespace DRATEREX.Town.Street
{
	public class StreetHouse1TrashBinArea : ActionAreaDestroy
	{
		[SerializeField]
		private StreetSVGAnimator animation;
		[SerializeField]
		private DPRaycastReceiver receiver;

		private Sequence jumpSequence = null;

		public override void Initialize()
		{
			base.Initialize();

            if(Application.isPlaying)
            {
				if(this.receiver != null)
				{
					// Subscribed only in play mode and only when a receiver is assigned.
					this.receiver.OnTouch += HandleOnTouch;
				}
            }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			this.TryKillTween();
		}

		private void HandleOnTouch(DPRaycastHit touch)
		{
			this.PlayAnimation();
		}

		public override bool TriggerAction(ItemDraggable item, bool useTween = false, Vector2? desiredPosition = null)
		{
			// Any position the caller passes is replaced by the attach point, or by the bin's own
			// position when there is none.
			desiredPosition = this.slotAttachPoint == null ? this.transform.position : this.slotAttachPoint.position;

			if (CanItemTriggerArea(item))
			{
				var blocker = item as IAreaColliderBlocker;
				
				if (blocker != null)
				{
					blocker.ForceToSetAreaColliderState(false);
				}

				item.ToggleObject(ObjectState.InActive);
				RecordDestroyingObject(item);

				if (useTween)
				{
					// One jump of height 1 over 1 second. The bin animation plays only after
					// landing.
					this.jumpSequence = item.transform.DOJump(desiredPosition.Value, 1.0f, 1, 1.0f).OnComplete(()=>
					{
						this.OnItemOnDestroyPoint(item, desiredPosition);		
					});

					return true;
				}
				else
				{
					// The untweened path plays no animation or sound from this class.
					return base.TriggerAction(item, useTween, desiredPosition);
				}
			}

			return false;
		}

		protected override void OnActionInterrupted(ItemDraggable itemDraggable)
		{
			base.OnActionInterrupted(itemDraggable);
			this.TryKillTween();
		}

		private void OnItemOnDestroyPoint(ItemDraggable item, Vector2? desiredPosition = null)
		{
			base.TriggerAction(item, true, desiredPosition);
			// Cleared after landing so TryKillTween no longer refers to a finished jump.
			this.jumpSequence = null;

			this.PlayAnimation();
		}

		private void PlayAnimation()
		{
			this.animation.Restart();
			LocalSceneManager.Instance.SoundPlayer.Play("Trashcan", this.transform);
		}

		protected override void StartPositionItemSequence(ItemDraggable itemDraggable, Vector2 targetPosition)
		{
			base.StartPositionItemSequence(itemDraggable, targetPosition);
			// Relies on the base call having stored a sequence for this item in
			// itemDraggableSequences. The 0.5 second shrink runs alongside it.
			this.itemDraggableSequences[itemDraggable].Join(itemDraggable.transform.DOScale(0.3f, 0.5f));
		}

		private void TryKillTween()
		{
			// Only a sequence that is still playing is killed.
			if(this.jumpSequence != null && this.jumpSequence.IsPlaying())
			{
				this.jumpSequence.Kill();
			}
		}
	}
}
