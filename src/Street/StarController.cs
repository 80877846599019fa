/*
 * Makes every direct child star twinkle endlessly. Initialize zeroes each star's scale and starts
 * Twinkle. Each Twinkle waits a random delay between minFrequency and maxFrequency seconds. It
 * then spins the star one full turn while growing it to a random scale, and another turn while
 * shrinking it to zero, 0.75 seconds each. On completion it calls itself with fresh random values.
 * OnEnable and OnDisable resume and pause tweens by star target, and OnDestroy kills every stored
 * sequence.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using System.Collections.Generic;
using DG.Tweening;

namespace DRATEREX.Town.Street
{
	public class StarController : MonoBehaviour, IInitializeable
	{
		[SerializeField]
		private float minScale = 0.3f;
		[SerializeField]
		private float maxScale = 1.5f;
		[SerializeField]
		private float minFrequency = 1.0f;
		[SerializeField]
		private float maxFrequency = 5.0f;

		private List<Sequence> starSequenceList = new List<Sequence>();

		public void Initialize()
		{
			if(Application.isPlaying)
			{
				// Enumerating a Transform yields only its direct children, as objects, hence the
				// casts.
				foreach(var star in this.transform)
				{
					(star as Transform).localScale = Vector3.zero;
					Twinkle(star as Transform);
				}
			}
		}

		private void OnEnable()
		{
			foreach(var star in this.transform)
			{
				(star as Transform).DOPlay();
			}
		}

		private void OnDisable()
		{
			foreach(var star in this.transform)
			{
				(star as Transform).DOPause();
			}
		}

		private void OnDestroy()
		{
			for(int i = 0; i < starSequenceList.Count; ++i)
			{
				starSequenceList[i].Kill();
			}
		}

		private void Twinkle(Transform star)
		{
			star.localScale = Vector3.zero;
			var randomFrequency = Random.Range(minFrequency, maxFrequency);
			var randomMaxScale = Random.Range(minScale, maxScale);
			// The integer Random.Range returns 0 or 1, choosing a clockwise or counterclockwise
			// spin for this cycle.
			var randomRotate = new Vector3(0.0f, 0.0f, Random.Range(0, 2) != 0 ? -360.0f : 360.0f);

			// 회전과 확대 시퀀스 연출
			var maxRotationTo = star.DORotate(randomRotate, 0.75f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
			var maxScaleTo = star.DOScale(randomMaxScale, 0.75f).SetEase(Ease.Linear);
			// Both spins add the same angle, so one cycle turns the star twice in the same
			// direction.
			var minRotationTo = star.DORotate(randomRotate, 0.75f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
			var minScaleTo = star.DOScale(0, 0.75f).SetEase(Ease.Linear);

			var sequence = DOTween.Sequence();
			sequence.Append(maxRotationTo);
			sequence.Join(maxScaleTo);
			sequence.Append(minRotationTo);
			sequence.Join(minScaleTo);
			sequence.SetDelay(randomFrequency);
			sequence.OnComplete(() => Twinkle(star));

			// 게임 중단과 갤러리로의 재진입 시 일시정지를 걸기 위해 보관
			starSequenceList.Add(sequence);
		}
	}
}
