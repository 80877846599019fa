/*
 * Bobs an object vertically around its starting local position. Each frame the target offset is a
 * sine of time and local x. Moving at most Time.smoothDeltaTime units per frame keeps the motion
 * smooth. With defaults, WAVE_CYCLE 0.4 gives a period of about 2.51 seconds and WAVE_HEIGHT gives
 * ±0.005 units. Objects at different x bob out of phase.
 */
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
	public class ItemFloatLogic : MonoBehaviour
	{
		[SerializeField]
		private float WAVE_CYCLE = 0.4f;
		[SerializeField]
		private float WAVE_LENGTH = 1.0f;
		[SerializeField]
		private float WAVE_HEIGHT = 0.005f;
		
		Transform myTransform;
		Vector3 offsetVector = Vector3.zero;
		Vector3 originalPosition;
		bool canFloat;
		
		void Awake() 
		{
			myTransform = transform;	
			// originalPosition is captured once here. Moves made later by other code are pulled
			// back toward it while floating is on.
			canFloat = true;
			this.originalPosition = myTransform.localPosition;
		}
		
		void Update () 
		{
			if(this.canFloat)
			{
				this.offsetVector.y = (Mathf.Sin(- (Time.time / WAVE_CYCLE) + (myTransform.localPosition.x / this.WAVE_LENGTH)) * this.WAVE_HEIGHT);
				this.myTransform.localPosition = Vector3.MoveTowards(this.myTransform.localPosition, this.originalPosition + this.offsetVector, Time.smoothDeltaTime);
			}
		}
		
		public void SetFloatState(bool canFloat)
		{
			this.canFloat = canFloat;
		}
	}
}
