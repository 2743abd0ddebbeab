/*
 * Drives one dog's entrance, shake visuals and exit. Load instantiates a dog prefab from Resources
 * and initialises it at once, so the controller can reach its DoggyShaker before Unity calls
 * Start; Start then raises the dog into view with physics paused and, on landing, lets DoggyShaker
 * react to shakes. DoggyShaker switches the shake visuals on and off through the methods here, and
 * Disappear sinks the dog, destroys it and asks the controller for the next one.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class GoodDoggy : MonoBehaviour {
    /// <summary>
    /// The index picks the prefab by suffix, e.g. 2 loads "DoggyShakeDown/Dog2".
    /// </summary>
    public static GoodDoggy Load(int index) {
        GameObject goodDoggy = Instantiate(Resources.Load("DoggyShakeDown/Dog" + index)) as GameObject;
		GoodDoggy goodDog = goodDoggy.GetComponent<GoodDoggy>();
        goodDog.Init();
        return goodDog;
    }

    public Transform partyHats;
    public SpriteRenderer[] staticDroolSprites;
    Color[] staticDroolSpritesOrgColors;
    public ParticleSystem[] slowDrippingSaliva;
    public ParticleSystem[] salivaSprays;
    public ParticleSystem[] leftSideSalivaSprays;
    public ParticleSystem[] rightSideSalivaSprays;
    public GameObject[] disableWhenShaking;
    public GameObject[] enableWhenShaking;

    Transform mTransform;
    DoggyShaker doggyShaker;
    bool inited;

    string salivaSquirtAudioCollection = "SalivaSquirts";

    Tweener[] fadeTweeners;

    /// <summary>
    /// Guarded so the call from Load and the later call from Start do the work once.
    /// </summary>
    void Init() {
        if (!inited) {
            mTransform = transform;
            doggyShaker = GetComponent<DoggyShaker>();
            // The colour array is built only when there are drool sprites; FadeDrool loops over
            // the sprite count, so it never reads the array when there are none.
            if (staticDroolSprites.Length > 0) {
                staticDroolSpritesOrgColors = new Color[staticDroolSprites.Length];
                for (int i = 0; i < staticDroolSprites.Length; i++) {
                    staticDroolSpritesOrgColors[i] = staticDroolSprites[i].color;
                }
            }

            inited = true;
        }
    }

    private void Start() {
        Init();
        Appear();
    }

    public DoggyShaker DoggyShaker {
        get { return doggyShaker; }
    }

    public void Appear() {
        // First, disable all char rigidbodies
        Rigidbody2D[] allRigids = GetComponentsInChildren<Rigidbody2D>();
        // Only bodies that were dynamic are recorded, so the landing callback restores exactly
        // those and leaves kinematic ones kinematic.
        List<Rigidbody2D> dynamicRigids = new List<Rigidbody2D>();

        for (int i = 0; i < allRigids.Length; i++) {
            if (allRigids[i].bodyType == RigidbodyType2D.Dynamic) {
                dynamicRigids.Add(allRigids[i]);
                allRigids[i].bodyType = RigidbodyType2D.Kinematic;
            }
        }

        // From() makes the dog start 8 units lower and rise to where it was placed, overshooting
        // slightly on arrival.
        mTransform.DOLocalMoveY(mTransform.position.y - 8, 1).From().SetEase(Ease.OutBack, 1.1f).OnComplete(() => {
            Debug.Log("I'm a good boy!");

            for (int i = 0; i < dynamicRigids.Count; i++) {
                dynamicRigids[i].bodyType = RigidbodyType2D.Dynamic;
            }

            // Shake reactions begin only after landing, so drags during the rise don't move the
            // head.
            doggyShaker.StartReactingToShakes();
            DripSalivaSlowly(true);
        });
    }

    public void PutOnHat() {
        partyHats.gameObject.SetActive(true);
        // The first child grows from zero scale with a bounce.
        partyHats.GetChild(0).DOScale(Vector3.zero, 1).From().SetEase(Ease.OutBounce);
    }

    public void SwapBodyParts(bool isShaking) {
        for (int i = 0; i < disableWhenShaking.Length; i++) {
            disableWhenShaking[i].SetActive(!isShaking);
        }

        for (int i = 0; i < enableWhenShaking.Length; i++) {
            enableWhenShaking[i].SetActive(isShaking);
        }
    }

    public void FadeDrool(bool fadeIn) {
        // Allocated lazily, one slot per drool sprite.
        if (fadeTweeners == null) {
            fadeTweeners = new Tweener[staticDroolSprites.Length];
        }

        for (int i = 0; i < staticDroolSprites.Length; i++) {
            // A running fade on a sprite is stopped first so the new fade does not fight it.
            if (fadeTweeners[i] != null && fadeTweeners[i].IsPlaying()) {
                fadeTweeners[i].Kill();
            }

            if (fadeIn) {
                // Fades back to the alpha saved in Init over 2 seconds after a 1 second delay;
                // fading out takes 2 seconds with no delay.
                fadeTweeners[i] = staticDroolSprites[i].DOFade(staticDroolSpritesOrgColors[i].a, 2).SetDelay(1);
            }
            else {
                fadeTweeners[i] = staticDroolSprites[i].DOFade(0, 2);
            }
        }
    }

    public void DripSalivaSlowly(bool drip) {
        for (int i = 0; i < slowDrippingSaliva.Length; i++) {
            if (drip) {
                slowDrippingSaliva[i].Play();
            }
            else {
                slowDrippingSaliva[i].Stop();
            }
        }
    }

    public void SpraySaliva(bool spray) {
        for (int i = 0; i < salivaSprays.Length; i++) {
            if (spray) {
                salivaSprays[i].Play();
            }
            else {
                salivaSprays[i].Stop();
            }
        }
    }

    public void SpraySalivaOnLeftSide() {
        AudioCollection.PlayRandomSoundFromCollection(salivaSquirtAudioCollection, 1f);
        for (int i = 0; i < leftSideSalivaSprays.Length; i++) {
            leftSideSalivaSprays[i].Play();
        }
    }

    public void SpraySalivaOnRightSide() {
        AudioCollection.PlayRandomSoundFromCollection(salivaSquirtAudioCollection, 1f);
        for (int i = 0; i < rightSideSalivaSprays.Length; i++) {
            rightSideSalivaSprays[i].Play();
        }
    }

    public void Disappear() {
        // Sinks 8 units, then destroys the dog and loads the next, so the controller's current dog
        // is replaced.
        mTransform.DOLocalMoveY(mTransform.position.y - 8, 1).SetEase(Ease.InBack).OnComplete(() => {
            Destroy(gameObject);
            DoggyShakeDownController.Instance.LoadNewDoggy();
        });
    }
}
