/*
 * Each touch flips this light between on and off, shows or hides its lit object to match, notifies
 * the manager and plays the matching sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DRATEREX.Town.Core;


namespace DRATEREX.Town.Holiday
{
	public class HolidayMountainSlopeLight : MonoBehaviour
	{
		
		[SerializeField] HolidayMountainSlopeLightManager lightManager;
		[SerializeField] GameObject on;
		
		bool isOn = true;
		
		public bool IsOn { get { return isOn; } }
		
		public void OnTouch()
		{
			isOn = !isOn;
			on.SetActive(isOn);
			
			// Called after isOn changes, so any IsOn read during this call sees the new state.
			lightManager.OnLightTouch();
			
			LocalSceneManager.Instance.SoundPlayer.Play(isOn == false ? "General_Light_Off" :
				"General_Light_On");
		}
	}
}
