/*
 * Drives a draggable deep-sea fish. The fish wanders endlessly between random points inside a
 * plane, bobbing in place while it waits. It flees quickly after being dragged and replays an
 * effect at random intervals. Each swim picks a target, starts an idle bob, then starts a delayed
 * move tween. That tween kills the bob when it begins and schedules the next swim when it ends.
 * Dragging kills all transform tweens and release restarts the cycle through Flee. A quick tap on
 * a fish carrying bubbles destroys them.
 */
using DG.Tweening;
using DPCommon;
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
	public class DeepSeaFish : SaveableObjectStatic, ICameraBlocker
	{
		public enum FishTypeEnum
		{
			Small = 0,
			Big = 1,
			Group = 2
		}

		public enum FishLayerEnum
		{
			FirstLayer = 0,
			SecondLayer = 1
		}

		[SerializeField]
		protected DPPlane boundaries;

		[SerializeField]
		protected float swimSpeed = 1f;

		[SerializeField]
		protected string tapSoundName = "DeepSea_Fish_Drag";

        [SerializeField]
        protected string releaseSoundName = "DeepSea_Fish_Release";

        [SerializeField]
		protected FishTypeEnum fishType = FishTypeEnum.Small;

		[SerializeField]
		protected FishLayerEnum fishLayer = FishLayerEnum.FirstLayer;

		protected DPDrag2D currentDPDrag = null;

		protected Vector2 targetPos;

		protected Tweener swimTween = null;

        protected Tweener idleTween = null;

        /// <summary>
        /// Corners of the swim area, filled in once by Initialize. GetNewTargetPos depends on them,
        /// so it must not run before then.
        /// </summary>
        protected Vector2 swimAreaMin;

		protected Vector2 swimAreaMax;

		protected int currentLayer;

		[SerializeField]
		protected bool canFreeSwim = true;

		protected int currentOrder;

		protected int minLayer;

		protected int maxLayer;

		protected bool isDragging;

		/// <summary>
		/// Set by UpdateFishOrientation: 1 while facing left (scale x 1), -1 while facing right.
		/// </summary>
		protected float fishDirection;

        [SerializeField]
        protected EffectController effect;

        /// <summary>
        /// Effect replay timing: each interval is drawn from 15 to 30 s, and addTime counts up to
        /// it.
        /// </summary>
        private float intervalTime = 30f;
        private float addTime = 0;
        private float randomIntervalTime;

        private float touchTime;

		public FishTypeEnum CurrentFishType
		{
			get
			{
				return this.fishType;
			}
		}

		public bool HaveBubble { get; set; }

		public override void Initialize()
		{
			base.Initialize();
			bool isFirstLayer = this.fishLayer == FishLayerEnum.FirstLayer;
			// The plane's position is its centre. For example, a plane at x 10 with width 20 gives
			// an x range of 0 to 20.
			this.swimAreaMin = new Vector2(this.boundaries.transform.position.x - this.boundaries.width * 0.5f, this.boundaries.transform.position.y - this.boundaries.height * 0.5f);
			this.swimAreaMax = new Vector2(this.boundaries.transform.position.x + this.boundaries.width * 0.5f, this.boundaries.transform.position.y + this.boundaries.height * 0.5f);
			if (this.canFreeSwim)
			{
				this.SwimToRandomPosition();
			}
			this.currentDPDrag = GetComponent<DPDrag2D>();
			if (this.currentDPDrag)
			{
				this.currentDPDrag.OnDragStart += this.OnDragStart;
				this.currentDPDrag.OnDragEnd += this.OnDragEnd;
			}
			this.minLayer = SortingLayer.GetLayerValueFromName("Range_02");
			// A second-layer fish gets Range_02 as both bounds. A first-layer fish tops out at
			// Range_04.
			this.maxLayer = (isFirstLayer ? SortingLayer.GetLayerValueFromName("Range_04") : this.minLayer);
			// currentOrder still holds its default here, so the fish starts at order 0 on its top
			// layer.
			this.SetSortingLayerValueAndOrder(this.maxLayer, this.currentOrder);
            randomIntervalTime = Random.Range(intervalTime * 0.5f, intervalTime);
			this.isDragging = false;

            HaveBubble = false;
        }

		public override void SetSortingLayerValueAndOrder(int sortingLayerValue, int sortingOrder)
		{
			// The requested layer is ignored. The fish is always placed on maxLayer, and only the
			// order is taken from the caller.
			this.currentLayer = this.maxLayer;
			base.SetSortingLayerValueAndOrder(this.currentLayer, sortingOrder);
			this.currentOrder = sortingOrder;
		}

        private void Update()
        {
            addTime += Time.deltaTime;
            // When the drawn interval has passed, the effect is restarted from the beginning, a
            // new interval is drawn and the counter is reset.
            if (addTime > randomIntervalTime)
            {
                if (effect)
                {
                    effect.Stop();
                    effect.Play();
                }
                randomIntervalTime = Random.Range(intervalTime * 0.5f, intervalTime);
                addTime = 0;
            }
        }

        private void OnDisable()
        {
            // Bubbles attached as children, including inactive ones, are destroyed whenever the
            // fish is disabled. The flag is cleared first.
            if (HaveBubble)
            {
                HaveBubble = false;
                DeepSeaBubble[] bubbles = GetComponentsInChildren<DeepSeaBubble>(true);
                foreach(DeepSeaBubble bubble in bubbles)
                {
                    bubble.DestroyBubble();
                }
            }
        }

        private void OnDestroy()
		{
			if (this.swimTween != null)
			{
				this.swimTween.Kill(false);
			}
            if (idleTween != null)
            {
                idleTween.Kill(false);
            }
            if (this.currentDPDrag)
			{
				this.currentDPDrag.OnDragStart -= this.OnDragStart;
				this.currentDPDrag.OnDragEnd -= this.OnDragEnd;
			}
		}

        private int soundStartId = -1;
        private int soundEndId;

		private void OnDragStart(DPDrag drag)
		{
            // The drag sound replaces any still-running drag sound. The id starts at -1, so the
            // first drag skips the stop.
            if(soundStartId > 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundStartId, -1f);
            }
            soundStartId = LocalSceneManager.Instance.SoundPlayer.Play(tapSoundName, transform);
            // Kills every tween on the transform, including the swim and bob tweens, so the fish
            // stays under the finger.
            transform.DOKill(false);
			this.SetSortingLayerValueAndOrder(this.maxLayer, this.currentOrder);
			this.isDragging = true;
            touchTime = Time.time;
            if (effect)
            {
                effect.Play();
                
            }
        }

		private void OnDragEnd(DPDrag drag)
        {
            // Ignores a drag end that was not preceded by a drag start here, or that followed
            // KillTweens.
            if (!isDragging)
            {
                return;
            }
            if (this.swimTween != null && this.swimTween.IsPlaying())
			{
				this.swimTween.Kill(false);
			}
            // Release always restarts swimming, via the fast Flee swim.
            Flee();
            if (soundStartId > 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundStartId, -1f);
            }
            if (soundEndId > 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundEndId, -1f);
            }
            soundEndId = LocalSceneManager.Instance.SoundPlayer.Play(releaseSoundName, transform);
            this.isDragging = false;
            // A press shorter than 0.2 s counts as a tap and pops the fish's bubbles. Longer drags
            // keep them.
            if (HaveBubble && Time.time - touchTime < 0.2f)
            {
                HaveBubble = false;
                DeepSeaBubble[] bubbles = GetComponentsInChildren<DeepSeaBubble>(true);
                foreach (DeepSeaBubble bubble in bubbles)
                {
                    bubble.DestroyBubble();
                }
            }
		}

		/// <summary>
		/// Stops only the swim tween and the drag state. The idle bob tween and the fish position
		/// are left alone.
		/// </summary>
		public void KillTweens()
		{
			this.isDragging = false;
			if (this.swimTween != null && this.swimTween.IsPlaying())
			{
				this.swimTween.Kill(false);
			}
		}

		public void Flee()
		{
			// Starts after 0.1 to 0.3 s at 2.5 to 4.5 times swimSpeed. For example, swimSpeed 1
			// and a factor of 0.6 gives speed 3.
			this.FishSwim(Random.Range(0.1f, 0.3f), this.swimSpeed * 5f * Random.Range(0.5f, 0.9f));
		}

		private void SwimToRandomPosition()
		{
			// Normal wandering: waits 1 to 3 s, then moves at half to nine tenths of swimSpeed.
			// This method is also the completion callback of every swim, which keeps the loop
			// going.
			this.FishSwim(Random.Range(1f, 3f), this.swimSpeed * Random.Range(0.5f, 0.9f));
            if (effect)
            {
                effect.Stop();
            }
        }

		protected virtual void FishSwim(float delay, float swimSpeed)
		{
			this.GetNewTargetPos();
			// Duration comes from distance over speed, so the pace is constant. A target 6 units
			// away at speed 2 takes 3 s.
			float duration = Vector2.Distance(transform.position, this.targetPos) / swimSpeed;
            // Bob of 0.1 units up and back every 2 s, looping until the swim tween starts playing
            // after its delay.
            idleTween = transform.DOLocalMoveY(transform.localPosition.y + 0.1f, 2f, false).SetLoops(-1, LoopType.Yoyo);
			this.swimTween = transform.DOMove(this.targetPos, duration, false).SetDelay(delay).SetEase(Ease.InOutCubic).OnComplete(this.SwimToRandomPosition).OnPlay(this.OnSwimmingTweenStart);
		}

		private void OnSwimmingTweenStart()
		{
            idleTween.Kill(false);
			this.UpdateFishOrientation();
		}

		private void UpdateFishOrientation()
		{
			// Scale x 1 faces left and -1 faces right. A target exactly level in x counts as
			// right.
			bool targetOnLeft = transform.position.x > this.targetPos.x;
			if (targetOnLeft)
            {
				transform.localScale = Vector3.one;
				this.fishDirection = 1f;
			}
			else
			{
				transform.localScale = new Vector3(-1f, 1f, 1f);
				this.fishDirection = -1f;
			}
		}

		protected virtual void GetNewTargetPos()
		{
			Vector2 from = transform.position;
			// Picks a random point inside the swim area, then adjusts it.
			this.targetPos.x = Random.Range(this.swimAreaMin.x, this.swimAreaMax.x);
			this.targetPos.y = Random.Range(this.swimAreaMin.y, this.swimAreaMax.y);
			float yDistance = Mathf.Abs(from.y - this.targetPos.y);
			float xDistance = Mathf.Abs(from.x - this.targetPos.x);
			// If the vertical move would be longer, x is pushed further by the vertical distance
			// in the same direction, so the path is at least as wide as it is tall. From (0,0) to
			// (1,4): 4 > 1, so x becomes 5.
			if (yDistance > xDistance)
			{
				if (from.x < this.targetPos.x)
				{
					this.targetPos.x += yDistance;
				}
				else
				{
					this.targetPos.x -= yDistance;
				}
			}
			// Big and Group fish facing left never turn back toward a target on the right. They
			// are sent 8 units past the left edge instead.
			if ((this.fishType == FishTypeEnum.Big || this.fishType == FishTypeEnum.Group) && (from.x <= this.targetPos.x && transform.localScale.x > 0f))
			{
				this.targetPos.x = this.swimAreaMin.x - 8f;
			}
			if ((this.fishType == FishTypeEnum.Big || this.fishType == FishTypeEnum.Group) && from.x >= this.targetPos.x) {
				// Facing right with a target on the left, they are sent 8 units past the right
				// edge. Once already beyond that edge, the random target stands and the fish can
				// turn back.
				if(transform.localScale.x < 0f && from.x <= this.swimAreaMax.x)
				{
					this.targetPos.x = this.swimAreaMax.x + 8f;
				}
			}
		}
	}
}
