/*
 * Fades a full-screen image between two alphas through one shared instance, created from a
 * Resources prefab on first use. FadeScreen either instantiates the canvas, whose Start launches
 * FadeRoutine, or, when the existing one is idle, reconfigures and restarts it. The routine blocks
 * raycasts while fading, releases them only when the target alpha is 0, and then runs the
 * completion callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Fade : MonoBehaviour
{
    static Fade instance = null;

    public Image image;

    private float fadeToAlpha;
    private float fadeFromAlpha;
    private float fadeTime;
    private Color fadeColor;
    private Action onFadeComplete;


    private bool fading;

    private void Start()
    {
        StartCoroutine(FadeRoutine());
    }

    public static void FadeScreen(float fromAlpha, float toAlpha, float time, Color color, Action onComplete)
    {
        if ( instance == null )
        {
            var canvasGo = Instantiate((GameObject)Resources.Load("BaseComponent2/FadeCanvas"));
            instance = canvasGo.GetComponent<Fade>();
            // Setup runs before the new object's Start, which then starts the routine with these
            // values.
            instance.Setup(fromAlpha, toAlpha, time, color, onComplete);
        }
        else if(!instance.fading)
        {
            instance.Setup(fromAlpha, toAlpha, time, color, onComplete);
            instance.StartCoroutine(instance.FadeRoutine());
        }
    }

    private void ScaleToScreenSize()
    {
        Vector3 worldPointOfCameraEdge = Camera.main.ViewportToWorldPoint(Vector3.one);
        transform.localScale = new Vector3(worldPointOfCameraEdge.x * 2 / 10, 1, worldPointOfCameraEdge.y * 2 / 10);
        transform.position = new Vector3(0, 0, Camera.main.transform.position.z + 0.5f);
    }

    private void Setup(float fromAlpha, float ToAlpha, float time, Color color, Action onComplete)
    {
        fadeToAlpha = ToAlpha;
        fadeFromAlpha = fromAlpha;
        fadeTime = time;
        fadeColor = color;
        onFadeComplete = onComplete;
        image.color = new Color(color.r, color.g, color.b, fadeFromAlpha);
    }

    private IEnumerator FadeRoutine()
    {
        // Blocks clicks through the image for the whole fade.
        image.raycastTarget = true;
        fading = true;
        float elapsedTime = 0f;
        // With fadeTime 0 or less the loop is skipped: the colour goes straight to toAlpha and the
        // callback still runs. For a 0-to-1 fade over 1 s, alpha is about 0.5 at 0.5 s.
        while (elapsedTime < fadeTime)
        {
            float alpha = Mathf.Lerp(fadeFromAlpha, fadeToAlpha, elapsedTime / fadeTime);
            image.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
            yield return null;
            elapsedTime += Time.smoothDeltaTime;
        }
        image.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, fadeToAlpha);

        // Only a fade to 0 lets clicks through again; e.g. a fade to opaque black keeps input
        // blocked until a later fade back to 0.
        if (Mathf.Approximately(fadeToAlpha, 0f))
            image.raycastTarget = false;

        if (onFadeComplete != null)
            onFadeComplete();

        // Cleared after the callback, so a FadeScreen call made from inside onComplete is ignored.
        fading = false;

        yield break;
    }

    private void OnDestroy()
    {
        // Clearing the static lets the next FadeScreen create a fresh canvas after this one is
        // destroyed, e.g. by a scene load.
        instance = null;
    }
}
