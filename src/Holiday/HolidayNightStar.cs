/*
 * Shows one randomly chosen star route and animates it. Awake activates one entry of startObject
 * and hides the rest. It then caches that route's SVGRenderer and, if present, the renderer on its
 * child named "flashStart". Every frame Update pulses the route line's alpha. At random intervals
 * it briefly flashes and scales up the flash star.
 */
using UnityEngine;
using DG.Tweening;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
	public class HolidayNightStar : SaveableObjectStatic
	{
		[SerializeField]
		private GameObject[] startObject;

		private SVGImporter.SVGRenderer starLine;
		private SVGImporter.SVGRenderer flashStar;
		private Color starLineColor;
		private Color flashStarColor;
		private float timeSinceFlash;
		private float intervalTime = 5f;

		private void Awake()
		{
			// The integer overload excludes the upper bound, so every index is valid. An empty
			// array leaves startRoute null and nothing is cached.
			int routeIndex = Random.Range( 0, this.startObject.Length );
			GameObject startRoute = null;

			for( int i = 0 ; i < this.startObject.Length ; i++ )
			{
				if( i == routeIndex )
				{
					startRoute = this.startObject[routeIndex];
					startRoute.SetActive( true );
				}
				else
				{
					this.startObject[i].SetActive( false );
				}
			}

			if(startRoute != null)
			{
				this.starLine = startRoute.GetComponent<SVGImporter.SVGRenderer>();
				this.starLineColor = this.starLine.color;

				Transform flashStartPoint = startRoute.transform.Find( "flashStart" );
	
				if(flashStartPoint != null)
				{
					this.flashStar = flashStartPoint.GetComponent<SVGImporter.SVGRenderer>();
				}

				if(this.flashStar != null)
				{
					this.flashStarColor = this.flashStar.color;
				}
			}
		}

		void Update()
		{
			// The pulse only runs while the line is at least 0.3 opaque. The pulse itself never
			// writes below 0.4, so only an outside change can stop it.
			if( this.starLine.color.a < 0.3f )
			{
				return;
			}

			if(this.starLine != null)
			{
				// Alpha swings between 0.4 and 1.2 as sin runs from -1 to 1, completing a cycle
				// about every 3.14 seconds.
				this.starLineColor.a = Mathf.Sin(Time.time * 2f) * 0.4f + 0.8f;
				this.starLine.color = this.starLineColor;
			}
            this.timeSinceFlash += Time.deltaTime;
            if (this.flashStar != null && this.timeSinceFlash > this.intervalTime)
            {
				this.timeSinceFlash = 0f;
				// The integer overload gives a whole number from 5 to 19 seconds until the next
				// flash.
				this.intervalTime = Random.Range(5, 20);

                // Flash alpha ranges from 0.3 to 1.3 depending on the current time.
                this.flashStarColor.a = Mathf.Sin(Time.time) * 0.5f + 0.8f;
				this.flashStar.color = this.flashStarColor;
                // Stops an unfinished scale from the previous flash before starting a new one.
                this.flashStar.transform.DOKill();
                // Two yoyo loops of 0.5 seconds grow the star to 1.5 and bring it back.
                this.flashStar.transform.DOScale(1.5f, 0.5f).SetLoops(2, LoopType.Yoyo);
            }
		}
		
		private void OnDestroy()
		{
			if(this.flashStar != null)
			{
				this.flashStar.transform.DOKill();
			}
		}
	}
}
