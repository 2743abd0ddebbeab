/*
 * Drives a Slider from full to empty over a countdown held in one scene-wide instance, which
 * static methods start and query. A coroutine subtracts frame time each frame and starts the
 * AudioSource once the remaining time reaches playAudioSourceTime. On reaching zero it invokes
 * timeoutEvent and plays alarmSignal through AudioManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

	public class TimeBar : MonoBehaviour
	{
		[Tooltip("At how many seconds left should the AudioSource be played?")]
		public float playAudioSourceTime;
		public AudioClip alarmSignal;
		private AudioSource audioSrc;
		public delegate void OnTimeout();
		public static OnTimeout timeoutEvent = null;
		private float currentTime;
		private bool countDownInterrupted;
		private Coroutine countdownRoutine;
		private static TimeBar instance;

		private float totalTime;
		private Slider timeSlider;

		void Awake()
		{
			instance = this;
			timeSlider = GetComponent<Slider>();
			audioSrc = GetComponent<AudioSource>();
		}

		public static bool IsCountingDown()
		{
			if (instance == null)
			{
				return false;
			}

			if (instance.countdownRoutine != null && !instance.countDownInterrupted)
			{
				return true;
			}

			return false;
		} 

		public static float RemainingTime()
		{
			return instance.currentTime;
		}

		public static float GetElapsedTimePercentage()
		{
			if (instance != null)
			{
				// Example: totalTime 60 and currentTime 15 give 1 - 0.25 = 0.75.
				return 1f - (instance.currentTime / instance.totalTime);
			}
			return 0;
		}

		public static void StartCountDown(int seconds)
		{
			if (instance != null)
			{
				// Starting again replaces a running countdown, and the stopped routine never
				// raises its timeout.
				if (instance.countdownRoutine != null)
				{
					instance.StopCoroutine(instance.countdownRoutine);
				}

				instance.countdownRoutine = instance.StartCoroutine(instance.CountDownRoutine(seconds));
			}
		}

		private IEnumerator CountDownRoutine(int seconds)
		{
			currentTime = seconds;
			totalTime = currentTime;
			countDownInterrupted = false;

			while (currentTime > 0 && !countDownInterrupted)
			{
				yield return null;

				// Calculate the current time
				currentTime -= Time.deltaTime;

				// Change the UI
				UpdateUI();

				// Play an audio source when the timer is ending
				if (currentTime <= playAudioSourceTime && !audioSrc.isPlaying)
				{
					audioSrc.Play();
				}
			}

			audioSrc.Stop();

			if (!countDownInterrupted)
			{
				if (timeoutEvent != null)
				{
					timeoutEvent();
				}
				countdownRoutine = null;

				// Play a end game sound effect
				AudioManager.Instance.PlaySFX(alarmSignal, false, 0);
			}			
		}

		private void UpdateUI()
		{
			// Lerp clamps its fraction to 0..1, so the slider rests at 0 when the last frame
			// overshoots below zero.
			timeSlider.value = Mathf.Lerp(0, 1, currentTime / totalTime);
		}


		private void OnDestroy()
		{
			instance = null;
		}
	}
