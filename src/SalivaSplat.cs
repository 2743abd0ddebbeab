/*
 * A pooled screen splat that hands itself back to ScreenSlobber's pool 2.1 seconds after it first
 * starts or is reactivated.
 */
using UnityEngine;
using System.Collections;

public class SalivaSplat : MonoBehaviour, IPoolable {
    public static void Create(Vector3 position) {
        Instantiate(Resources.Load("DoggyShakeDown/SalivaSplat"), position, Quaternion.identity);
    }

    private void Start() {
        StartCoroutine(SplatRoutine());
    }

    IEnumerator SplatRoutine() {
        yield return new WaitForSeconds(2.1f);
        ScreenSlobber.ReturnToPool(this);
    }

    public void SetPosition(Vector3 position) {
        transform.position = position;
    }

    public void Activate() {
        gameObject.SetActive(true);
        // Reactivation restarts the timer that Start ran on creation.
        StartCoroutine(SplatRoutine());
    }

    public void Deactivate() {
        gameObject.SetActive(false);
    }
}
