/*
 * Plays menu music and button sounds through three AudioSources held by one persistent instance.
 * The first instance survives scene loads and subscribes to scene events, and later copies destroy
 * themselves. Each unload records the scene name, so the next load can choose: the main loop when
 * going from game selection back to Start, the selection loop in game selection, and silence in
 * any other scene. Static play methods do nothing until an instance exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuMusicManager : MonoBehaviour
{
    #region Music Clips
    [Header("Music")]
    public AudioClip startLoop;
    public AudioClip mainLoop;
    public AudioClip gameSelectionLoop;
    public AudioClip afterGameLoop;
    public AudioClip waitDuringGameLoop;
    #endregion
    #region SFX Clips
    [Header("Sfx")]
    public AudioClip startSting;
    public AudioClip backButtonSfx;
    public AudioClip itemButtonSfx;
    public AudioClip buyButtonSfx;
    public AudioClip buttonSfx;

    /// <summary>
    /// Static, so other code can read this delay without an instance.
    /// </summary>
    public static float stingMenuMusicDelay = 1.3f;
	#endregion

    #region Audio Sources
    [Space(100)]
    public AudioSource musicSource;
    public AudioSource oneShotMusicSource;
    public AudioSource sfxSource;
	#endregion

    string previousScene;

    static MenuMusicManager instance;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(instance);

            // These handlers are never removed, which relies on this instance living for the whole
            // session through DontDestroyOnLoad.
            SceneManager.sceneUnloaded += (Scene unloadedScene) => OnSceneUnload(unloadedScene);
            SceneManager.sceneLoaded += (Scene loadedScene, LoadSceneMode mode) => OnSceneLoad();
        }
        else
        {
            // A second copy, such as from reloading a scene that contains one, is destroyed with
            // its whole GameObject, including its AudioSources.
            Destroy(gameObject);
        }
    }

    void Start ()
    {
        PlayStartLoop();
    }

    void OnSceneUnload (Scene unloadedScene)
    {
        previousScene = unloadedScene.name;
    }

    void OnSceneLoad ()
    {
        // Loading Start from any scene other than game selection matches no branch, so whatever
        // clip is playing carries on.
        string sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == Scenes.Start && previousScene == Scenes.GameSelection)
        {
            PlayMainLoop();
        }
        else if (sceneName == Scenes.GameSelection)
        {
            PlayGameSelectionLoop();
        }
        else if (sceneName != Scenes.Start && sceneName != Scenes.GameSelection)
        {
            StopMusic();
        }
    }

    public static void PlayStartLoop ()
    {
        if (instance != null)
        {
            // Setting a clip and calling Play restarts from the beginning even if this clip was
            // already playing.
            instance.musicSource.clip = instance.startLoop;
            instance.musicSource.Play();
        }
    }

    public static void PlayMainLoop ()
    {
        if (instance != null)
        {
            instance.musicSource.clip = instance.mainLoop;
            instance.musicSource.Play();
        }
    }

    public static void PlayGameSelectionLoop ()
    {
        if (instance != null)
        {
            instance.musicSource.clip = instance.gameSelectionLoop;
            instance.musicSource.Play();
        }
    }

	public static void PlayWaitDuringGameLoop ()
	{
		if (instance != null)
		{
			instance.musicSource.clip = instance.waitDuringGameLoop;
			instance.musicSource.Play();
	    }
	}

    public static void PlayStartSting ()
    {
        if (instance != null)
        {
            instance.oneShotMusicSource.clip = instance.startSting;
            instance.oneShotMusicSource.Play();
        }
    }

    public static void PlayButtonSfx ()
    {
        if (instance != null)
        {
            // All button sounds share sfxSource, so a new one cuts off the one before it.
            instance.sfxSource.clip = instance.buttonSfx;
            instance.sfxSource.Play();
        }
    }

    public static void PlayBackButtonSfx ()
    {
        if (instance != null)
        {
            instance.sfxSource.clip = instance.backButtonSfx;
            instance.sfxSource.Play();
        }
    }

    public static void PlayChangeButtonSfx ()
    {
        if (instance != null)
        {
            instance.sfxSource.clip = instance.itemButtonSfx;
            instance.sfxSource.Play();
        }
    }

    public static void PlayBuyButtonSfx ()
    {
        if (instance != null)
        {
            instance.sfxSource.clip = instance.buyButtonSfx;
            instance.sfxSource.Play();
        }
    }

    public static void PlayAfterGameLoop ()
    {
        if (instance != null)
        {
            instance.musicSource.clip = instance.afterGameLoop;
            instance.musicSource.Play();
        }
    }

    public static void StopMusic ()
    {
        // Stops only the music source; the sting and sfx sources play on.
        if (instance != null && instance.musicSource.isPlaying)
        {
            instance.musicSource.Stop();
        }
    }
}
