/*
 * Animates a pelican that opens and closes its beak on each touch and plays idle animations while
 * left alone. OnTouch flips the mouth state and resets the idle timer. Update replays an idle
 * animation whenever the timer passes intervalTime seconds. With the mouth closed the same idle
 * repeats; with it open, the code alternates a fish animation and a plain one, using intervalTime
 * itself to remember which came last.
 */
using DG.Tweening;
using DRATEREX.Town.Core;
using DPCommon;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class BeachPelican : SaveableObjectStatic
    {
        enum MouthStateEnum
        {
            Close,
            Open,
        }
        [SerializeField]
        private StreetSVGAnimator closeMouthNormalAnimation;
        [SerializeField]
        private StreetSVGAnimator closeAnimation;
        [SerializeField]
        private StreetSVGAnimator openAnimation;
        [SerializeField]
        private StreetSVGAnimator OpenedMouthNormalAnimation;
        [SerializeField]
        private GameObject openedMouthState;
        [SerializeField]
        private StreetSVGAnimator openedMouthFishAnimation;
        

        private DPRaycastReceiver currentReceiver;
        private MouthStateEnum currentMouthState;
        /// <summary>
        /// Seconds since the last touch or idle animation; Update adds deltaTime each frame.
        /// </summary>
        private float idleTime = 0;
        /// <summary>
        /// Seconds to wait before the next idle animation. OnTouch sets it, and while the mouth is
        /// open Update switches it between 4 and 5.
        /// </summary>
        private int intervalTime = 3;

        public override void Initialize()
        {
            base.Initialize();
            currentMouthState = MouthStateEnum.Close;
            closeMouthNormalAnimation.gameObject.SetActive(true);
            closeAnimation.gameObject.SetActive(false);
            openAnimation.gameObject.SetActive(false);
            openedMouthState.SetActive(false);
            currentReceiver = GetComponent<DPRaycastReceiver>();
            currentReceiver.OnTouch += OnTouch;
            idleTime = 0;
        }

        private void OnDestroy()
        {
            currentReceiver.OnTouch -= OnTouch;
        }
        void Update()
        {
            idleTime += Time.deltaTime;
            // The comparison is strictly greater, so with intervalTime 3 the first idle plays on
            // the first frame after 3 s.
            if (idleTime > intervalTime)
            {
                if (currentMouthState == MouthStateEnum.Close)
                {
                    idleTime = 0;
                    closeMouthNormalAnimation.Restart();
                }
                else if (currentMouthState == MouthStateEnum.Open)
                {
                    idleTime = 0;
                    // Trace after opening (intervalTime 3): after 3 s, 3 is not above 4, so the
                    // fish plays and the wait becomes 5. After 5 s the plain idle plays and the
                    // wait becomes 4; after 4 s the fish plays again, and so on.
                    if (intervalTime > 4)
                    {
                        intervalTime = 4;
                        OpenedMouthNormalAnimation.Restart();
                    }
                    else
                    {
                        intervalTime = 5;
                        openedMouthFishAnimation.Restart();
                    }
                }
            }
        }
        public void OnTouch(DPRaycastHit touch)
        {
            if (currentMouthState == MouthStateEnum.Close)
            {
                currentMouthState = MouthStateEnum.Open;
                openAnimation.Restart();
                openAnimation.gameObject.SetActive(true);
                idleTime = 0;
                // 3 makes the first open-mouth idle the fish animation.
                intervalTime = 3;
            }
            else if (currentMouthState == MouthStateEnum.Open)
            {
                currentMouthState = MouthStateEnum.Close;
                closeAnimation.gameObject.SetActive(true);
                closeAnimation.Restart();
                idleTime = 0;
                // A closed mouth waits 4 s between idles after a touch, against 3 s at start,
                // since Update never changes intervalTime while closed.
                intervalTime = 4;
            }
        }
    }
}
