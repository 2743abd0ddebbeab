/*
 * Waits frame by frame until a current MiniGameController exists and reports its game running,
 * then plays this object's AudioSource once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameIntroSound : MonoBehaviour
{
	void Awake ()
	{
		StartCoroutine(PlayIntroWhenGameStarts());
	}

	IEnumerator PlayIntroWhenGameStarts ()
	{
		while (MiniGameController.Current == null || !MiniGameController.Current.GameIsRunning())
		{
			yield return null;
		}

		GetComponent<AudioSource>().Play();
	}
}
