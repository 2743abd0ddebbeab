/*
 * Plays wheel tick clips in turn, at most one every 0.1 seconds; calls inside that gap are
 * dropped. The clips array must be non-empty.
 */
using UnityEngine;

public class WheelSoundPlayer : MonoBehaviour
{
    public AudioClip[] clips;

    [HideInInspector]
    public bool slowDown;
    [HideInInspector]
    public bool wheelIsSpinning;

    float lastTimePlayedSound;
    int audioIndex;

    private void Awake()
    {
        lastTimePlayedSound = Time.time;
    }

    public void PlaySingleWheelSound()
    {
        if (Time.time - lastTimePlayedSound >= .1f)
        {
            AudioManager.Instance.PlaySFX(clips[audioIndex]);
            audioIndex = GetNextAudioIndex(audioIndex);
            lastTimePlayedSound = Time.time;
        }
    }

    int GetNextAudioIndex(int currentIndex)
    {
        currentIndex++;
        // Wraps back to the first clip after the last.
        if (currentIndex == clips.Length)
        {
            currentIndex = 0;
        }
        return currentIndex;
    }
}
