/*
 * Highlights the selected store tab by activating the tabButtonsActive object whose index equals
 * the MenuTab value and deactivating the rest. HideTab does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreTabManager : MonoBehaviour 
{
	public Button[] tabButtons;
	public GameObject[] tabButtonsActive;

	public void SelectTab(MenuTab tab)
	{
        for (int i = 0; i < tabButtonsActive.Length; i++)
        {
            tabButtonsActive[i].SetActive(i == (int)tab);
        }
	}

    public void HideTab(MenuTab tab)
    {

    }
}
