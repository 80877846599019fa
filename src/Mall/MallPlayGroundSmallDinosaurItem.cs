/*
 * Drives a small playground dinosaur around a rectangle given by four corner points. SetMoveArea
 * stores the corners and the starting position and begins a loop: NextAction picks walk or idle at
 * random, walking tweens the item to a target chosen by GetNewPosition, and the tween's completion
 * calls NextAction again. Subclasses choose the target and what idling does; this class only flips
 * the sprite to face the direction of travel. Detaching from an area kills the tween, which ends
 * the loop.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRATEREX.Town.Mall
{
    public class MallPlayGroundSmallDinosaurItem : Core.ItemDraggable
    {
        [SerializeField] private float moveSpeed = 0.3f;

        [SerializeField]
        private DirectorTypeEnum directorType;

        protected Vector3 rightTopVector;
        protected Vector3 rightBottomVector;
        protected Vector3 leftTopVector;
        protected Vector3 leftBottomVector;
        protected Vector3 originalPosition;

        [SerializeField]
        private Core.StreetSVGAnimator walkAnimator;
        /// <summary>
        /// Applied to the first child to mirror the sprite horizontally.
        /// </summary>
        private Vector3 specialDirectorScale = new Vector3(-1, 1, 1);
        private Vector3 normalDirectorScale = new Vector3(1, 1, 1);
        private ActionTypeEnum currentActionType;
        private IEnumerator cacheIEnumerator;
        private bool startDoTween;

        public void SetMoveArea(Vector3 rightTopArea, Vector3 rightBottomArea, Vector3 leftTopArea, Vector3 leftBottomArea)
        {
            this.rightTopVector = rightTopArea;
            this.rightBottomVector = rightBottomArea;
            this.leftBottomVector = leftBottomArea;
            this.leftTopVector = leftTopArea;
            // Taken when the area is set, so walkers keep this y as their walking line.
            this.originalPosition = transform.position;
            NextAction();
            startDoTween = true;
        }
        
        public override void OnDetachedFromArea(Core.ActionArea area)
        {
            base.OnDetachedFromArea(area);
            if (walkAnimator)
            {
                walkAnimator.Stop();
            }
            // Records that SetMoveArea started the loop, so the tween is killed only once per
            // start.
            if(startDoTween)
            {
                startDoTween = false;
                transform.DOKill();
            }
        }
        /// <summary>
        /// Leaves targetPosition unchanged and only sets facing: with NormalDirector, moving left
        /// (current x greater than target x) mirrors the first child, while the other director type
        /// mirrors when moving right. The transform needs at least one child.
        /// </summary>
        protected virtual void GetNewPosition(ref Vector2 targetPosition)
        {
            if (directorType == DirectorTypeEnum.NormalDirector)
            {
                if (transform.position.x > targetPosition.x)
                {
                    transform.GetChild(0).localScale = specialDirectorScale;
                }
                else
                {
                    transform.GetChild(0).localScale = normalDirectorScale;
                }
            }
            else
            {
                if (transform.position.x < targetPosition.x)
                {
                    transform.GetChild(0).localScale = specialDirectorScale;
                }
                else
                {
                    transform.GetChild(0).localScale = normalDirectorScale;
                }
            }
        }
        protected virtual void WalkOnStage()
        {
            if (walkAnimator)
            {
                walkAnimator.Restart();
            }

            var newPos = Vector2.one;
            GetNewPosition(ref newPos);

            // Scales the helper's move time by a random 0.8 to 1.2 and divides by moveSpeed; a
            // move time of 1.5 with factor 1.0 and moveSpeed 0.3 gives 5 seconds of linear motion.
            var moveTime = Core.ItemTweener.GetMoveTime(transform.position, newPos) * Random.Range(0.8f, 1.2f);
            transform.DOMove(newPos, moveTime * (1f / moveSpeed)).SetEase(Ease.Linear).OnComplete(NextAction);
        }

        /// <summary>
        /// Empty here, so if idle is picked in this class nothing schedules another NextAction and
        /// the loop stops.
        /// </summary>
        protected virtual void IdleOnStage()
        {
            
        }

        protected void NextAction()
        {
            // Integer Random.Range excludes its upper bound, so this yields 0 or 1 with equal
            // chance; any value other than Walk or Idle does nothing.
            currentActionType = (ActionTypeEnum)Random.Range(0, 2);
            switch (currentActionType)
            {
                case ActionTypeEnum.Walk:
                    WalkOnStage();
                    break;
                case ActionTypeEnum.Idle:
                    IdleOnStage();
                    break;
                default:
                    break;
            }
        }
    }
}
