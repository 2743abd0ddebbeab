/*
 * Runs the mini-game selection menu for single-player and networked play. Start hides or fills the
 * high-score labels, numbers the wagons and, once a frame has passed, centres the scroll view on
 * the remembered menu index. Tapping a window selects and centres it, tapping it again shows a
 * wagon splash or starts the game, and tapping another one clears the selection. In networked play
 * only the game selector can choose; the choice goes to the server through the local player, and
 * server callbacks show the next game and lock the menu through SetGUILocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameSelectionUI : MonoBehaviour 
{
    public static GameSelectionUI instance;

    public GameObject gamesOverlay;
    public GameObject play;
    public GameObject playSomeUnlocked;
    public GameObject playOnlyYouUnlocked;
    public GameObject nextGameIs;
    public GameObject lockedGame;
    public GameObject speachButton;
    public GameObject scoreBoardButton;
    public GameObject someoneElseSelectingGame;
    public GameObject youSelectingGame;
    public Text selectorNameText;
    public GameObject readyToPlayButton;
    public Animator nextGameAnimator;
    public GameObject backButtonExitPopUpGroup;
    public GameObject backButtonExitHostPopUp;
    public GameObject backButtonExitClientPopUp;
    public GameObject moleAutoSelectScreen;
    public GameObject noStoreConnectionPopup;
    public GameObject wagonSplashOverlay;
    public GameObject disconnectOverlay;

    public GameObject[] wagonSplashes;

    public RectTransform scrollRectTransform;
    public RectTransform contnentRectTransform;

    public Button[] buttons;

    MiniGameWagonWindow[] miniGameWindows;
    MiniGameWagonWindow selectedMiniGameWindow;
    /// <summary>
    /// Records the state SetGUILocked last applied; while it is set, a scroll drag does not
    /// deselect the current game.
    /// </summary>
    bool isScrollRectLocked;

    public GameObject[] highScoreObjects;

    void Awake()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        if (GameManager.IsNetworkedGame())
        {
            for (int i = 0; i < highScoreObjects.Length; i++)
            {
                highScoreObjects[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < highScoreObjects.Length; i++)
            {
                // The parent's name is the mini-game key passed to GetHighScoreForMiniGame.
                string objName = highScoreObjects[i].transform.parent.name;

                highScoreObjects[i].transform.FindChild("High Score Value").GetComponent<Text>().text = PlayerMemory.HighScores.GetHighScoreForMiniGame(objName).ToString();
            }
        }

		if(!GameManager.IsNetworkedGame())
		{
			speachButton.SetActive(false);
			scoreBoardButton.SetActive(false);
		}

        MiniGameWagon[] wagons = GetComponentsInChildren<MiniGameWagon>();

        // The value each wagon returns becomes the next wagon's start index, so numbering
        // continues across wagons in the order GetComponentsInChildren lists them.
        int startIndex = 0;
        for (int i = 0; i < wagons.Length; i++)
        {
            startIndex = wagons[i].AssignIndexToWagons(startIndex);
        }

        miniGameWindows = GetComponentsInChildren<MiniGameWagonWindow>();

        // Centring reads the windows' world positions, so it waits until the first frame has been
        // laid out.
        yield return new WaitForEndOfFrame();

        // A remembered index past the end of the window array falls back to window 1; with 8
        // windows, a stored 8 centres window 1.
        int centeredItem = PlayerMemory.Instance.startIndexOfMiniGameMenu >= miniGameWindows.Length ? 1 : PlayerMemory.Instance.startIndexOfMiniGameMenu;
        CenterOnItem(miniGameWindows[centeredItem].ButtonRectTransform, false, true, false, null, 0.6f);
    }

    public void PressedReadyToPlayButton()
    {
        if (GameManager.IsNetworkedGame() && LocalPlayer.PlayerInstance != null)
        {
            LocalPlayer.PlayerInstance.CallCmdSetPlayerReady();
            readyToPlayButton.SetActive(false);
        }

    }

    public void PressedMiniGame(MiniGameWagonWindow miniGameWindow)
    {
        // Offline every tap counts; online only a local player who is the game selector may
        // choose, and because && binds tighter than ||, the null check only applies online.
        if (!GameManager.IsNetworkedGame() || LocalPlayer.PlayerInstance != null && LocalPlayer.PlayerInstance.IsGameSelector())
        {
            // Tapping a different window while one is selected only clears the selection and
            // overlay, so the new window needs another tap; tapping the selected window again acts
            // on it; tapping with nothing selected selects it.
            if (selectedMiniGameWindow != null && selectedMiniGameWindow != miniGameWindow)
            {
                selectedMiniGameWindow = null;
                ResetGamesOverlay();
            }
            else if(miniGameWindow == selectedMiniGameWindow)
            {
                // A second tap on a locked game shows the wagon splash, however often it is tapped.
                if (miniGameWindow.IsLocked)
                {
                    ShowWagonSplash(miniGameWindow.wagon.name);
                }
                else
                {
                    ButtonClickSound.PlayButtonSfx();
                    string miniGameSceneName = miniGameWindow.GetMiniGameSceneName();
                    AnimalAnalytics.OnMiniGameStarted(miniGameSceneName);

                    // Both paths remember the menu index for the next visit; online the menu is
                    // locked and the server is asked to load the scene with that index as a short,
                    // while offline the scene loads directly.
                    if (GameManager.IsNetworkedGame())
                    {
                        ShowNextGame();
                        SetGUILocked(true);
                        short gameButtonIndex = (short)miniGameWindow.menuIndex;
						PlayerMemory.Instance.startIndexOfMiniGameMenu = miniGameWindow.menuIndex;
						AnimalAnalytics.OnMultiPlayerGameStarted(miniGameSceneName);
                        LocalPlayer.PlayerInstance.CallCmdLoadScene (miniGameSceneName, gameButtonIndex);
                    }
                    else
                    {
						AnimalAnalytics.OnSinglePlayerGameStarted(miniGameSceneName);
						PlayerMemory.Instance.startIndexOfMiniGameMenu = miniGameWindow.menuIndex; 
                        SceneManager.LoadScene(miniGameSceneName);
                    }
                }
            }
            else
            {
                selectedMiniGameWindow = miniGameWindow;
                SelectMiniGame(miniGameWindow);
            }
        }
    }

    public void SelectMiniGame(MiniGameWagonWindow miniGameWindow)
    {
        ResetGamesOverlay();

        // The overlay appears only when the centring tween completes.
        CenterOnItem(miniGameWindow.ButtonRectTransform, false, true, false, delegate
        {
            ShowGameSelected();
        });
    }

    public void SetGUILocked(bool isLock)
    {
        // Comparing against the current state makes repeated calls with the same value do nothing.
        if (isScrollRectLocked != isLock)
        {
            for (int i = 0; i < miniGameWindows.Length; i++)
            {
                miniGameWindows[i].StartMiniGameButton.interactable = !isLock;
            }

            isScrollRectLocked = isLock;
            scrollRectTransform.GetComponent<ScrollRect>().horizontal = !isLock;
        }
    }

    /// <summary>
    /// Finds the window whose scene name matches and forwards its position in miniGameWindows; an
    /// unknown name does nothing.
    /// </summary>
    public void ShowNextGameFromServer(string selectedMiniGame)
    {
        for (int i = 0; i < miniGameWindows.Length; i++)
        {
            if (miniGameWindows[i].GetMiniGameSceneName() == selectedMiniGame)
            {
                ShowNextGameFromServer((short)i);
                break;
            }
        }
    }

    public void ShowNextGameFromServer(short selectedGameButtonIndex)
    {
        // Centres on the chosen window over 0.3 s, then shows the next-game banner and remembers
        // the index; the someone-else-selecting notice is hidden at once, before the tween ends.
        CenterOnItem(miniGameWindows[(int)selectedGameButtonIndex].ButtonRectTransform, false, true, false, delegate
        {
            ShowNextGame();
			PlayerMemory.Instance.startIndexOfMiniGameMenu = selectedGameButtonIndex;

		}, 0.3f);

        someoneElseSelectingGame.SetActive(false);
    }

    public void ShowNextGame()
    {
        ResetGamesOverlay();
        nextGameIs.SetActive(true);
        gamesOverlay.SetActive(true);

        // The menu stays locked, with buttons and horizontal scrolling off, until
        // SetGUILocked(false) is called.
        SetGUILocked(true);

        nextGameAnimator.SetTrigger("Show");
    }

    public void ResetGamesOverlay()
    {
        if (gamesOverlay.activeSelf)
        {
            gamesOverlay.SetActive(false);
        }

        if (nextGameIs.activeSelf)
        {
            nextGameIs.SetActive(false);
        }

        if (play.activeSelf)
        {
            play.SetActive(false);
        }
        
        if (playSomeUnlocked.activeSelf)
        {
            playSomeUnlocked.SetActive(false);
        }
        
        if (playOnlyYouUnlocked.activeSelf)
        {
            playOnlyYouUnlocked.SetActive(false);
        }

        if (lockedGame.activeSelf)
        {
            lockedGame.SetActive(false);
        }
    }

    public void ShowGameSelected()
    {
        ResetGamesOverlay();
        gamesOverlay.SetActive(true);

        ShowAppropriatePlayButton();
    }

    void ShowAppropriatePlayButton()
    {
        IAPPackage gamePack = selectedMiniGameWindow.wagon.gamePack;

        if (PlayerMemory.HasIAPPackage(gamePack))
        {
            if (GameManager.IsNetworkedGame())
            {   
                // Example with 4 players: 2 unlocked shows playSomeUnlocked, 1 shows
                // playOnlyYouUnlocked and 4 shows play; with a single player and 1 unlocked, play
                // is shown too.
                int unlockedCount = ClientHelper.Instance.HowManyPlayersUnlockedGame(gamePack);
                int playersCount = ClientHelper.Instance.GetPlayersCount();

                if (unlockedCount > 1 && unlockedCount < playersCount)
                {
                    Debug.Log("some unlocked");
                    playSomeUnlocked.SetActive(true);
                }
                else if (unlockedCount == 1 && playersCount > 1)
                {
                    Debug.Log("only you unlocked");
                    playOnlyYouUnlocked.SetActive(true);
                }
                else
                {
                    Debug.Log("play");
                    play.SetActive(true);
                }
            }
            else
            {
                play.SetActive(true);
            }

        }
        else
        {
            Debug.Log("locked");
            lockedGame.SetActive(true);
        }
    }

    public void ShowReadyToPlayButton()
    {
        readyToPlayButton.SetActive(true);
    }



    public void CenterOnItem(RectTransform target, bool lockX, bool lockY, bool useSnap, System.Action onComplete, float duration = 0.3f)
    {

        // The content moves by the gap between the scroll view's rect centre and the target, which
        // brings the target to the centre; with the centre at x 0 and the target at x 300, the
        // content shifts by -300, and zeroing z leaves depth unchanged.
        Vector3 centerPos = scrollRectTransform.position + (Vector3)scrollRectTransform.rect.center;

        Vector3 targetPos = target.position;

        Vector3 offset = centerPos - targetPos;
        offset.z = 0f;


        Vector3 contentPos = contnentRectTransform.position + offset;

        // A locked axis keeps the content's current coordinate, so the lockY true passed
        // throughout this class gives horizontal-only centring.
        if (lockX)
        {
            contentPos.x = contnentRectTransform.position.x;
        }

        if (lockY)
        {
            contentPos.y = contnentRectTransform.position.y;
        }

        // Snapping moves the content at once and never calls onComplete; only the tweened path,
        // eased InOutCubic, invokes it.
        if (useSnap)
        {
            contnentRectTransform.position = contentPos;
        }
        else
        {
            Tweener tweener = contnentRectTransform.transform.DOMove(contentPos, duration);
            tweener.SetEase(Ease.InOutCubic);
            tweener.OnComplete(delegate
            {
                if(onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }

    public void DeselectMiniGame()
    {
        gamesOverlay.SetActive(false);
        selectedMiniGameWindow = null;
    }

    public void ScrollRectBeginDrag()
    {
        if (!isScrollRectLocked)
        {
            DeselectMiniGame();
        }
    }

    public void ScrollRectEndDrag()
    {
    }

    public void ShowIsSelectingGame(string playerName)
    {
        gamesOverlay.SetActive(false);
        someoneElseSelectingGame.SetActive(true);
        selectorNameText.text = playerName;
    }

    public void HideIsSelectingGame()
    {
        someoneElseSelectingGame.SetActive(false);
    }

    public void ShowYouSelectingGame(bool isShow)
    {
        youSelectingGame.SetActive(isShow);
    }

    public void OnBackButton()
    {
        // The flag is set before branching, so every back press raises it, including presses that
        // only open a host or client pop-up.
        GameManager.instance.returningFromGameSelection = true;

        if (GameManager.IsNetworkedGame())
        {
            // NetworkServer.active is true on the hosting device, which gets the host pop-up;
            // other players get the client one.
            if (NetworkServer.active)
            {
                backButtonExitHostPopUp.SetActive(true);
            }
            else
            {
                backButtonExitClientPopUp.SetActive(true);
            }
        }
        else
        {
            SceneManager.LoadScene(Scenes.Start);
        }
    }

    public void NetworkedGameExitToMenu()
    {
        LocalPlayer.PlayerInstance.Disconnect();
    }

    public void ShowWagonSplash(string wagonName)
    {

        Debug.Log("ShowWagonSplash " + wagonName);
        wagonSplashOverlay.SetActive(true);

        for (int i = 0; i < wagonSplashes.Length; i++)
        {
            // Contains is used, so the first splash whose name includes the wagon name is shown
            // and the search stops there.
            bool isWagonSplash = wagonSplashes[i].name.Contains(wagonName);

            if (isWagonSplash)
            {
                wagonSplashes[i].SetActive(true);
                break;
            }
        }

    }

    public void HideWagonSpashes()
    {
        for (int i = 0; i < wagonSplashes.Length; i++)
        {
            wagonSplashes[i].SetActive(false);
        }

        wagonSplashOverlay.SetActive(false);
        DeselectMiniGame();
        ResetGamesOverlay();
    }

    public void ShowMoleAutoSelectScreen(string autoSelectedMiniGame)
    {
        // The menu is locked and the you-are-selecting notice is hidden first; after the 3-second
        // mole screen, the game is shown by scene name as if the server had chosen it.
        SetGUILocked(true);
        ShowYouSelectingGame(false);
        StartCoroutine(ShowMoleAutoSelectScreenRoutine(autoSelectedMiniGame));
    }

    IEnumerator ShowMoleAutoSelectScreenRoutine(string autoSelectedMiniGame)
    {
        moleAutoSelectScreen.SetActive(true);

        yield return new WaitForSeconds(3f);

        moleAutoSelectScreen.SetActive(false);

        ShowNextGameFromServer(autoSelectedMiniGame);
    }
}
