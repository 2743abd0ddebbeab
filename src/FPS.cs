/*
 * Counts frames and, once per second, writes the average frame rate to this object's Text.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    public Text label;

    private Text counterText;
    private float nextUpdateTime;
    private float frameCount;

    void Start()
    {
        counterText = GetComponent<Text>();
        nextUpdateTime = Time.time + 1f;
    }

    void Update()
    {
        frameCount++;

        // Advancing nextUpdateTime by one keeps the updates on a whole-second schedule. The count
        // is divided by the time since the last update, so 58 frames over 1.02 seconds shows 57.
        if (Time.time >= nextUpdateTime)
        {
            SetCounterText(frameCount / (Time.time - (nextUpdateTime - 1f)));
            frameCount = 0;
            nextUpdateTime++;
        }
    }

    /// <summary>
    /// The calls to these methods are compiled only when the FPS symbol is defined. Without it,
    /// frames are still counted but nothing is shown.
    /// </summary>
    [Conditional("FPS")]
    void SetLabel() { label.text = "FPS"; }

    [Conditional("FPS")]
    void SetCounterText(float fps) { counterText.text = Mathf.CeilToInt(fps).ToString(); }
}
