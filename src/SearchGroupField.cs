/*
 * While searching, asks the lobby for matches every 4 seconds, filtered by the last committed
 * search string. Once the field's text no longer matches that string, it asks unfiltered.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchGroupField : MonoBehaviour 
{
	public InputField inputField;
	public Lobby lobby;
	
	private static float retryTime = 4.0f;
	private string searchString;

	private bool isSearching = false;
	private float searchTimer = 0;
	
	void Update () 
	{
		if (isSearching)
		{
			if (searchTimer >= retryTime)
			{
				if (inputField.text != searchString)
				{
					lobby.ListMatches(string.Empty);
				} 
				else
				{
					lobby.ListMatches(searchString);
				}
				
				searchTimer = 0;
			} 	

			searchTimer += Time.deltaTime;
		}
	}

	void OnDisable()
	{
		EndTrySearchMatches();
	}

	public void StartTrySearchMatches()
	{
		// Setting the timer to the retry time makes the next Update query at once;
		// UpdateSearchString does the same.
		searchTimer = retryTime;
		isSearching = true;
	}

	public void EndTrySearchMatches()
	{
		searchString = string.Empty;
		inputField.text = string.Empty;
		searchTimer = 0;
		isSearching = false;
	}

	public void UpdateSearchString(string setSearchString)
	{
		searchString = setSearchString;
		searchTimer = retryTime;
	}
}
