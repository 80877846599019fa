/*
 * Carries an attached animal along a zipline and pans the camera with it. PositionItem empties and
 * locks both of the animal's hands, sets a left or right slide pose and places the animal at the
 * attach point. Once the item is positioned, OnItemPositioned tweens the whole slot along the
 * waypoints (or their reverse) and moves the camera target to the far end over 5 seconds. During
 * the ride the block object is shown and dragging is off, and OnSlotMoveComplete restores both.
 * Tweened moves and rides only happen after LocalSceneManager reports scene initialization through
 * OnSceneInited.
 */
using DRATEREX.Town.Core;
using UnityEngine;
using DG.Tweening;
using DPCommon;

namespace DRATEREX.Town.Holiday
{
	public class HolidayForestZipperLine : ActionAreaAttachSlot
	{
		[SerializeField]
		private CameraController cameraController;
		[SerializeField]
		private GameObject block;
		
		/// <summary>
		/// Set only by OnSceneInited. Until it is set, items are placed instantly, no happy face is
		/// shown and no ride starts.
		/// </summary>
		private bool isSceneInit = false;
		/// <summary>
		/// Direction of the next ride. When true, the ride follows waypoints toward the last point
		/// and uses the SliderLeft pose. It flips each time a ride starts.
		/// </summary>
		private bool isLeft = true;
		private Transform cameraTarget;
		private Sequence sequence;

		private Tweener slotTween;
		private Tweener cameraMovingTweener;

		/// <summary>
		/// Path points ordered by increasing x. Their x values at each end also serve as the
		/// camera's ride targets.
		/// </summary>
		private Vector3[] waypoints = new Vector3[]
		{ 
			new Vector3(-39.74705f, 11.80393f, 0.0f),
			new Vector3(-32.24524f, 11.69065f, 0.0f),
			new Vector3(-20.04895f, 11.56155f, 0.0f),
			new Vector3(-7.025527f, 11.39492f, 0.0f),
			new Vector3(6.510683f, 11.26440f, 0.0f),
			new Vector3(17.62347f, 11.19308f, 0.0f),
			new Vector3(28.40090f, 11.28276f, 0.0f),
			new Vector3(38.69081f, 11.64180f, 0.0f)
		};
		/// <summary>
		/// Filled by InitReverseWaypoints only in play mode, in exact reverse order of waypoints.
		/// </summary>
		private Vector3[] reverseWaypoints;

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if (this.sequence != null)
			{
				this.sequence.Kill();
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			if(Application.isPlaying)
			{
				InitReverseWaypoints();
				// Unsubscribing before subscribing keeps a repeated Initialize from registering
				// the handler twice.
				LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInited;
				LocalSceneManager.Instance.OnSceneInitialized += OnSceneInited;
			}
		}

		private void OnSceneInited()
		{
			this.cameraTarget = cameraController.GetCameraTarget();
			this.isSceneInit = true;
		}

		protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = null)
		{
			// The rest of this method and OnActionInterrupted use the item as an Animal.
			var animal = itemDraggable as Animal;

			animal.LeftHandArea.ToggleArea(ObjectState.InActive);
			animal.RightHandArea.ToggleArea(ObjectState.InActive);

			// Anything the hands still hold is redirected away before the ride, so the hands are
			// empty while riding.
			TryToReleaseHandItem(animal.LeftHandArea);
			TryToReleaseHandItem(animal.RightHandArea);

			animal.LeftHandArea.CanBeForceAttachItem = false;
			animal.RightHandArea.CanBeForceAttachItem = false;
			
			animal.LeftHandArea.SetFallbackArea(this.fallbackArea);
			animal.RightHandArea.SetFallbackArea(this.fallbackArea);

			if (isSceneInit)
			{
				animal.AnimalVisual.SetFace(AnimalFaceType.Happy, 0.0f);
			}
			animal.AnimalLimpManager.SetPose(isLeft ? AnimalLimpManager.AnimalPose.SliderLeft : AnimalLimpManager.AnimalPose.SliderRight, isLeft ? (int)EAnimatorState.SliderLeft : (int)EAnimatorState.SliderRight);

			var itemDraggableTransform = itemDraggable.transform;

			itemDraggableTransform.parent = itemParent != null ? itemParent : transform;
			itemDraggableTransform.localPosition = itemDraggableTransform.localPosition.CopyChangeZ(0.0f);
			
			// The target is the slot's attach point. Child animals are raised 1.2 units, for
			// example an attach y of 11.0 becomes 12.2.
			Vector2 newPosition = (Vector2)this.slotAttachPoint.position;
			if (animal.AnimalVisual.IsChild)
			{
				newPosition.y += 1.2f;
			}
			if (isSceneInit)
			{
				StartPositionItemSequence(itemDraggable, newPosition);
				itemDraggableTransform.DOLocalRotate(new Vector3(0, 0, isLeft ? 36 : -36), 0.5f);
			}
			else
			{
				itemDraggableTransform.position = newPosition;
				itemDraggableTransform.localEulerAngles = new Vector3(0, 0, isLeft ? 36 : -36);
			}
			SortInArea(itemDraggable, newPosition);
			
			LocalSceneManager.Instance.SoundPlayer.Play("Woods_Zipline");
		}

		protected override void OnItemPositioned(ItemDraggable itemDraggable)
		{
			base.OnItemPositioned(itemDraggable);

			if (!this.isSceneInit)
			{
				return;
			}
			// Skips while the camera tween is still active, so a ride in progress is not restarted
			// by a re-positioned item.
			if (this.isAnimating())
			{
				return;
			}

			// The camera heads to the end of the path in the travel direction: 38.69081 when
			// isLeft, otherwise -39.74705.
			float cameraTargetX = isLeft ? waypoints[waypoints.Length - 1].x : waypoints[0].x;
			// The slot itself moves, and the item is parented under it, so the animal rides along
			// the path.
			this.slotTween = transform.DOPath(isLeft ? waypoints : reverseWaypoints, 5.0f).SetEase(Ease.InOutQuad).OnComplete(() =>
			{
				OnSlotMoveComplete(itemDraggable);
			});
			this.cameraMovingTweener = cameraTarget.DOMoveX(cameraTargetX, 5.0f).SetEase(Ease.InOutQuad);
			this.sequence = DOTween.Sequence().Append(slotTween);
			this.sequence.Join(cameraMovingTweener);
			// Flipped here so the next PositionItem picks the opposite pose and the next ride
			// takes the opposite path.
			this.isLeft = !isLeft;

			// 받침대가 움직일 때 잠금
			this.block.SetActive(true);
			itemDraggable.Drag.enabled = false;
		}

		protected override void OnActionInterrupted(ItemDraggable itemDraggable)
		{
			base.OnActionInterrupted(itemDraggable);

			var animal = itemDraggable as Animal;

			// Undoes the hand lock from PositionItem once the animal leaves the slot.
			animal.LeftHandArea.ToggleArea(ObjectState.Active);
			animal.RightHandArea.ToggleArea(ObjectState.Active);
			animal.LeftHandArea.CanBeForceAttachItem = true;
			animal.RightHandArea.CanBeForceAttachItem = true;

			animal.LeftHandArea.SetFallbackArea(null);
			animal.RightHandArea.SetFallbackArea(null);
		}

		public void OnBlockTouch()
		{
			// Only the camera tween is killed. The slot keeps moving and OnSlotMoveComplete still
			// runs when the path finishes.
			if (this.cameraMovingTweener != null)
			{
				this.cameraMovingTweener.Kill();
			}

			block.SetActive(false);
		}

		private void InitReverseWaypoints()
		{
			reverseWaypoints = new Vector3[waypoints.Length];

			for (int i = 0; i < waypoints.Length; ++i)
			{
				reverseWaypoints[i] = waypoints[waypoints.Length - 1 - i];
			}
		}

		private bool isAnimating()
		{
			// Returns false before the first ride and after the camera tween completes or is
			// killed.
			return (this.cameraMovingTweener != null && this.cameraMovingTweener.IsActive());
		}

		private void OnSlotMoveComplete(ItemDraggable itemDraggable)
		{
			block.SetActive(false);
			itemDraggable.Drag.enabled = true;
			(itemDraggable as Animal).AnimalVisual.SetFace(AnimalFaceType.Normal, 0.0f);
		}

		// 부모와 분리된 두손에 들려있다면 아이템을 강제로 놓음 
		private void TryToReleaseHandItem(ActionAreaAnimalHandSlot handSlot)
		{
			// Each pass redirects the first held item. The loop ends only when RedirectCurrentItem
			// removes that item from PossessedObjects.
			while (handSlot.PossessedObjects.Count > 0)
			{
				handSlot.RedirectCurrentItem(handSlot.PossessedObjects[0] as ItemDraggable);
			}
		}
	}
}
