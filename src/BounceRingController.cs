/*
 * Cycles a ring in and out through animator triggers. isIn starts false, so the ring first shows
 * after goneInterval (35 s), stays for appearedInterval (5 s), then hides again. Its position is
 * picked once on Start from two fixed points.
 */
#pragma warning disable

using UnityEngine;

public class BounceRingController : MonoBehaviour {
    public Transform mTransform;
    public Animator animator;

    private float timer;
	private static float goneInterval = 35f;
	private static float appearedInterval = 5f;

	private static Vector3[] ringPositions = { new Vector3( -4.7f, 0, 0f ), new Vector3( -4.7f, 1f, 0) };
    private bool isIn;

	#region Lifecycle
	void Start() {
		SetNewPosition ();
       
    }
    void Update() {
        timer += Time.deltaTime;
        if (isIn && timer >= appearedInterval) {
            animator.SetTrigger("out");
            // The timer restarts at each switch, so each phase is measured from its own start.
            isIn = !isIn;
            timer = 0;
        }
        else if (!isIn && timer >= goneInterval) {
            animator.SetTrigger("in");
            isIn = !isIn;
            timer = 0;
        }
    }
    #endregion

    public void SetNewPosition() {
		// Integer Random.Range excludes its upper bound, so either entry can be picked.
		mTransform.position = ringPositions[Random.Range(0, ringPositions.Length)];
	}
}
