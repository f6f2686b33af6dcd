/*
 * Eases an orthographic camera toward a target position and size during play. It zooms on a
 * transform for a set time, then returns to the framing captured in Start.
 */
using System.Collections;
using UnityEngine;

namespace Lantavik.ZombieGame
{
	public class NormalCameraManager : MonoBehaviour
	{
		public Camera camera;

		[Header("Do not set --------")]
		public GamePlayStrategy gamePlayStrategy;

		public GameManager gameManager;

		public Vector3 targetPosition;
		public float targetSize;

		private Vector3 originalPosition;
		private float originalSize;

		private bool started = false;
		public bool debug = true;
		public float positionSpeed = 3;

		public float zoomSpeed = 3;

		/// <summary>
		/// The started flag lets InitializeGame run this itself if it is called before Unity's
		/// Start.
		/// </summary>
		private void Start()
		{
			originalPosition = camera.transform.position;
			originalSize = camera.orthographicSize;
			targetPosition = originalPosition;
			targetSize = originalSize;
			started = true;
		}

		public void InitializeGame(GamePlayStrategy gamePlayStrategy)
		{
			if (!started)
				Start();
			this.gamePlayStrategy = gamePlayStrategy;
			gameManager = gamePlayStrategy.gamePlayManager.gameManager;
			ClearTarget();
			// Snaps to the original framing, with no easing.
			camera.transform.position = targetPosition;
			camera.orthographicSize = targetSize;
		}

		/// <summary>
		/// ClearTargetCoroutine is started by name, so StopCoroutine by name stops an earlier timer
		/// before it can reset this zoom early.
		/// </summary>
		public void SetTargetForTime(Transform targetTransform, float factor = 2f, float time = 2f)
		{
			SetTarget(targetTransform, factor);
			StopCoroutine("ClearTargetCoroutine");
			StartCoroutine("ClearTargetCoroutine", time);
		}
		
		public void SetTarget(Transform targetTransform, float factor = 2f)
		{
			// Dividing by factor zooms in; factor 2 turns size 10 into 5. The camera keeps its own
			// z.
			targetSize = originalSize / factor;
			targetPosition = new Vector3(targetTransform.position.x, targetTransform.position.y, camera.transform.position.z);
		}

		private IEnumerator ClearTargetCoroutine(float time)
		{
			yield return new WaitForSeconds(time);
			ClearTarget();
		}

		/// <summary>
		/// Stops any pending timer, so an old timer cannot clear a later target.
		/// </summary>
		public void ClearTarget()
		{
			StopCoroutine("ClearTargetCoroutine");
			targetPosition = originalPosition;
			targetSize = originalSize;
		}

		public void Update()
		{
			// Each frame covers deltaTime × speed of the remaining distance, and snaps once within
			// 0.01.
			if (gamePlayStrategy.gamePlayManager.gameStartedGO && Time.timeScale > 0)
			{
				if (Vector3.Distance(camera.transform.position, targetPosition) > 0.01f)
				{
					camera.transform.position = Vector3.Lerp(camera.transform.position, targetPosition,
						Time.deltaTime * positionSpeed);
				}
				else
					camera.transform.position = targetPosition;

				if (Mathf.Abs(camera.orthographicSize - targetSize) > 0.01f)
				{
					camera.orthographicSize =
						Mathf.Lerp(camera.orthographicSize, targetSize, Time.deltaTime * zoomSpeed);
				}
				else
				{
					camera.orthographicSize = targetSize;
				}
			}
		}

		void Log(string msg)
		{
			if(debug)
				Debug.Log(msg);
		}
	}
}
