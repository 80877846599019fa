/*
 * Runs one balloon through grow, idle and break phases. Reproduce clears the broken flag and shows
 * the grow animation, and its completion callback shows the idle loop. A touch during idle hides
 * the idle loop and plays the break animation. When that finishes, the balloon is marked broken
 * and balloonManager is told.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
	public class HolidayMountainBalloon : MonoBehaviour
	{
		// Animation에 연결
		[SerializeField]
		private StreetSVGAnimator growAnimation;

		// Animation에 연결
		[SerializeField]
		private StreetSVGAnimator idleAnimation;

		// Animation에 연결
		[SerializeField]
		private StreetSVGAnimator breakAniamtion;

		[SerializeField]
		private HolidayMountainBalloonManager balloonManager;

		private bool isBroken = false;

		public bool IsBroken { get { return this.isBroken; } }

		public void OnTouch()
		{
			// Touches are ignored unless the idle object is shown, so the grow and break phases
			// cannot be cut short.
			if(idleAnimation.gameObject.activeSelf == true)
			{
				this.BreakBalloon();
			}
		}

		public void Reproduce()
		{
			// The flag clears as soon as growing starts, not when the balloon becomes touchable.
			this.isBroken = false;
			this.growAnimation.Restart();
			this.growAnimation.gameObject.SetActive(true);
		}

		public void OnGrowAnimationCompleted()
		{
			this.growAnimation.gameObject.SetActive(false);
			this.idleAnimation.Restart();
			this.idleAnimation.gameObject.SetActive(true);
		}

		private void BreakBalloon()
		{
			this.idleAnimation.Stop();
			this.idleAnimation.gameObject.SetActive(false);
			this.idleAnimation.UpdateMesh();
			this.breakAniamtion.Restart();
			this.breakAniamtion.gameObject.SetActive(true);
		}


		public void OnBreakAnimationCompleted()
		{
			this.breakAniamtion.gameObject.SetActive(false);
			// The flag is set before notifying the manager, so IsBroken is already true inside
			// OnBalloonBroken.
			this.isBroken = true;
			this.balloonManager.OnBalloonBroken();
		}
	}
}
