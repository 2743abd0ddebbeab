/*
 * Is one mini-game entry in a wagon. Clicks on its Button go to GameSelectionUI.instance, and
 * Unlock hides the lock overlay. IsLocked asks PlayerMemory about the wagon's package each time,
 * so the wagon reference must already be set.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameWagonWindow : MonoBehaviour {
    public GameObject lockedGraphics;
    [HideInInspector]
    public MiniGameWagon wagon;

    private Button startMiniGameButton;
    private RectTransform startMiniGameButtonRectTransform;
    private string miniGameSceneName;

    [HideInInspector]
    public int menuIndex;

    void Awake() {
        // The GameObject's name is reported as the scene name, so renaming it changes which scene
        // is given.
        miniGameSceneName = gameObject.name;
        // Takes the first Button found on this object or its children; one must exist.
        startMiniGameButton = GetComponentInChildren<Button>();
        startMiniGameButton.onClick.AddListener(OnClick);
        startMiniGameButtonRectTransform = startMiniGameButton.gameObject.GetComponent<RectTransform>();
    }

    public void OnClick() {
        GameSelectionUI.instance.PressedMiniGame(this);
    }

    public void Unlock() {
        if(lockedGraphics != null) {
            lockedGraphics.SetActive(false);
        }
    }

    public string GetMiniGameSceneName() {
        return miniGameSceneName;
    }

    public bool IsLocked { get { return !PlayerMemory.HasIAPPackage(wagon.gamePack); } }

    public RectTransform ButtonRectTransform { get { return startMiniGameButtonRectTransform; } }
    public Button StartMiniGameButton { get { return startMiniGameButton; } }

    private void CheckReferences() {

    }
}
