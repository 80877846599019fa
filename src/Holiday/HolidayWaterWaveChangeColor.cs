/*
 * Switches the water waves between day and night looks and sounds. Initialize caches the
 * controller's TimeState and, in play mode, applies it after a 0.5 second delay. Update polls the
 * controller every frame and reapplies only when the state differs from the cached one.
 * ApplyTimeState tints waterWaveSVG, enables one of the day or night renderer sets and disables
 * the other, and swaps the ambient sound through PlaySound.
 */
using UnityEngine;
using SVGImporter;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
	public class HolidayWaterWaveChangeColor : ObjectInitializer
	{
		[SerializeField]
		private DayNightController dayNightsystem;
		[SerializeField]
		private SVGRenderer[] waterWaveSVG;
		[SerializeField]
		private Color waterWaveNightColor;
		[SerializeField]
		private SVGRenderer[] dayWaterWaveSVG;
		[SerializeField]
		private SVGRenderer[] nightWaterWaveSVG;
		[SerializeField]
		private string daySound;
		[SerializeField]
		private string nightSound;

		private TimeState currentTimeState;
		/// <summary>
		/// -1 means no sound has been started yet. Otherwise it holds the id returned by
		/// SoundPlayer.Play, so that sound can be stopped.
		/// </summary>
		private int soundID = -1;

		public override void Initialize()
		{
			base.Initialize();
			this.currentTimeState = dayNightsystem.GetTimeState();

			if(Application.isPlaying)
			{
				// The first apply is delayed by 0.5 seconds. A state change during that wait is
				// also applied by Update.
				InvokeHelper.Invoke(ApplyTimeState, 0.5f);
			}
		}

		private void Update()
		{
			if(currentTimeState != dayNightsystem.GetTimeState())
			{
				currentTimeState = dayNightsystem.GetTimeState();
				ApplyTimeState();
			}
		}

		private void OnDestroy()
		{
		}
		
		private void ApplyTimeState()
		{ 
			// Only Night uses the night look. Every other TimeState gets white waves and the day
			// set.
			if(currentTimeState == TimeState.Night) 
			{
				for(int i = 0; i < waterWaveSVG.Length; i++)
				{
					waterWaveSVG[i].color = waterWaveNightColor;
				}
				PlaySound(nightSound);
				
				SetWaterWaveSVGState(nightWaterWaveSVG, true);
				SetWaterWaveSVGState(dayWaterWaveSVG, false);
			} 
			else 
			{
				for(int i = 0; i < waterWaveSVG.Length; i++)
				{
					waterWaveSVG[i].color = Color.white;
				}
				PlaySound(daySound);
				
				SetWaterWaveSVGState(nightWaterWaveSVG, false);
				SetWaterWaveSVGState(dayWaterWaveSVG, true);
			}
		}
		
		private void SetWaterWaveSVGState( SVGRenderer[] waterWaveSVG, bool active)
		{
			// A null set is skipped. The tint loops above read waterWaveSVG without this check.
			if(waterWaveSVG == null)
				return;
			
			for(int i = 0; i < waterWaveSVG.Length; i++)
			{
				waterWaveSVG[i].enabled = active;
			}
		}
		
		public void PlaySound(string soundName)
		{
			// The previous sound is stopped first, so at most one ambient sound from this object
			// plays at a time.
			if(soundID > -1)
			{
				LocalSceneManager.Instance.SoundPlayer.Stop(soundID);
			}
			soundID = LocalSceneManager.Instance.SoundPlayer.Play(soundName, transform);
		}
	}
}
