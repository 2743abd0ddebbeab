/*
 * Holds the sound clips for a cheese-chasing mini-game and plays them through the shared
 * AudioManager. Some calls keep state between uses: star sounds step through three clips, walk
 * sounds alternate between two, and select and deselect raise and lower a pitch.
 */
using UnityEngine;

public class CheeseChaserAudioManager : MonoBehaviour
{
    public static CheeseChaserAudioManager instance;

    public AudioClip countdown1;
    public AudioClip countdown2;
    public AudioClip fail;
    public AudioClip star1;
    public AudioClip star2;
    public AudioClip star3;
    public AudioClip start;
    public AudioClip success;
    public AudioClip walk1;
    public AudioClip walk2; 
    public AudioClip music;
    public AudioClip select;

    public int walk = 0;
    public int star = 1;
    public float selectPitch = 1;

    void Awake() 
    {
        // Only the first instance registers; a later one does not replace it.
        if(!instance) instance = this;
    }

    void OnDestroy() 
    {
        instance = null;
    }

    void Start () 
    {
    }

    public void PlayCountDown1()
    {
        AudioManager.Instance.PlaySFX(countdown1);
    }

    public void PlayCountDown2()
    {
        AudioManager.Instance.PlaySFX(countdown2);
    }

    public void PlayFail()
    {
        AudioManager.Instance.PlaySFX(fail);
    }

    public void PlayStar()
    {
        // star counts up on every call, and only values 1 to 3 have a clip, so from the fourth
        // call on no sound plays.
        if(star == 1)        
            AudioManager.Instance.PlaySFX(star1);
        else if(star == 2)        
            AudioManager.Instance.PlaySFX(star2);
        else if(star == 3) 
            AudioManager.Instance.PlaySFX(star3);

        star+=1;
    }

    public void PlayStart()
    {
        AudioManager.Instance.PlaySFX(start);
    }

    public void PlaySuccess()
    {
        AudioManager.Instance.PlaySFX(success);
    }
    
    public void PlaySelect()
    {
        AudioManager.Instance.PlaySFXWithPitch(select, selectPitch);        
        // Pitch rises by 0.2 after each select and falls by 0.2 before each deselect. Starting at
        // 1.0, two selects play at 1.0 and 1.2, and a deselect after them plays at 1.2 again.
        selectPitch += 0.2f;
    }

    public void PlayDeselect()
    {
        selectPitch -= 0.2f;
        AudioManager.Instance.PlaySFXWithPitch(select, selectPitch);     
    }

    public void PlayWalk()
    {
        if(walk == 0)  
            AudioManager.Instance.PlaySFX(walk1);        
        else AudioManager.Instance.PlaySFX(walk2);  
        
        // XOR with 1 flips walk between 0 and 1, so walk1 and walk2 alternate.
        walk ^= 1; 
    }

}
