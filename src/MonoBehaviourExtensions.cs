/*
 * Runs a callback once after a delay in seconds, through a coroutine on the given MonoBehaviour; a
 * null callback is skipped.
 */
using UnityEngine;
using System.Collections;
using System;

public static class MonoBehaviourExtensions {

	public static void WaitAndThen (this MonoBehaviour mono, float waitTime, Action onComplete) {
		mono.StartCoroutine(WaitAndThenRoutine(mono, waitTime, onComplete));
	}

	private static IEnumerator WaitAndThenRoutine (this MonoBehaviour mono, float waitTime, Action onComplete) {
		yield return new WaitForSeconds(waitTime);
		if (onComplete != null) onComplete();
	}

}
