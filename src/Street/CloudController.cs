/*
 * Drifts a cloud horizontally toward endPoint forever. Initialize sends it from its current
 * position to the end's x at a random speed. Each later pass starts at a random startPoints entry.
 * Duration is distance over speed, so going from x -10 to 10 at speed 0.25 takes 80 seconds.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using DG.Tweening;

namespace  DRATEREX.Town.Street
{
	public class CloudController : MonoBehaviour, IInitializeable
	{
		[SerializeField]
		private Transform[] startPoints = null;
		[SerializeField]
		private Transform endPoint = null;
		[SerializeField]
		private float minSpeed = 0.2f;
		[SerializeField]
		private float maxSpeed = 0.3f;

		public void Initialize()
		{
			if(Application.isPlaying)
			{
				var start = transform.position;
				var end = endPoint.position;
				var speed = Random.Range(minSpeed, maxSpeed);
				var time = (end.x - start.x) / speed;

				// The first pass keeps the cloud's own y but takes endPoint's z.
				transform.DOMove(new Vector3(end.x, start.y, end.z), time).SetEase(Ease.Linear).OnComplete(MoveWithPath);
			}
		}

		private void OnDestroy()
		{
			// Kills tweens targeting this transform, which also stops the OnComplete chain that
			// restarts the drift.
			transform.DOKill();
		}
		
		private void MoveWithPath()
		{
			var start = startPoints[Random.Range(0, startPoints.Length)];
			var end = endPoint.position;

			transform.position = start.position;
			
			var speed = Random.Range(minSpeed, maxSpeed);
			var time = (end.x - transform.position.x) / speed;
			transform.DOMoveX(end.x, time).SetEase(Ease.Linear).OnComplete(MoveWithPath);
		}
	}
}
