/*
 * Converts between linear gain and decibels: 0.5 gives about -6 dB, 1 gives 0 dB, and 0 maps to
 * -144 dB instead of negative infinity.
 */
using UnityEngine;

public class VolumeConverter : MonoBehaviour
{
    public static float LinearToDecibel(float linear)
    {
        float dB;
        if (linear != 0)
            dB = 20.0f * Mathf.Log10(linear);
        else
            dB = -144.0f;

        return dB;
    }

    public static float DecibelToLinear(float dB)
    {
        return Mathf.Pow(10.0f, dB / 20.0f);
    }
} 
