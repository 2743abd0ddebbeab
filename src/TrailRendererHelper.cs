/*
 * Wraps the TrailRenderer on the same object. It switches the trail's colour gradient, toggles it,
 * and fades its length by animating trail time between zero and the time recorded in Awake or set
 * through SetTrailTime.
 */
using UnityEngine;
using System.Collections;

public class TrailRendererHelper : MonoBehaviour {

	public Gradient[] gradients;

	TrailRenderer trail;
	float orgTrailTime;

	// Use this for initialization
	void Awake () {
		trail = GetComponent<TrailRenderer>();
		orgTrailTime = trail.time;
	}

	public TrailRenderer Trail {
		get { return trail; }
	}

	public void SetTrail( int index ) {
		if( index >= 0 && index < gradients.Length )
			trail.colorGradient = gradients[index];
	}

	public void EnableTrail( bool enable ) {
		if( trail.enabled != enable ) {
			// Clearing before re-enabling drops old points, so no segment stretches from where the
			// trail was last drawn.
			if( enable )
				trail.Clear();

			trail.enabled = enable;
		}
	}

	public void FadeInTrail( float time, System.Action onComplete ) {
		StartCoroutine(FadeTrail(time,1,onComplete));
	}
	
	public void FadeOutTrail( float time, System.Action onComplete ) {
		StartCoroutine(FadeTrail(time,-1,onComplete));
	}

	public IEnumerator FadeTrail( float time, int direction, System.Action onComplete ) {

		float startTime = direction > 0 ? 0 : orgTrailTime;
		float endTime = direction > 0 ? orgTrailTime : 0.0f;
		
		float elapsedTime = 0.0f;	

		while( elapsedTime < time ) {

			// The ratio can pass 1 on the last frame; Mathf.Lerp clamps it, so trail time ends
			// exactly at endTime before onComplete runs.
			elapsedTime += Time.deltaTime;
			trail.time = Mathf.Lerp(startTime,endTime,elapsedTime/time);
			
			yield return null;
		}

		if( onComplete != null )
			onComplete();
	}

	public void SetTrailTime( float time ) {
		trail.time = time;
		orgTrailTime = time;
	}

}
