/*
 * Loads one MiniGameData asset from Resources on first access and looks up per-scene settings in
 * its list of entries. Each lookup takes the first entry whose scene name matches. An entry's
 * optimal score yields the ticket reward and a pass-or-fail experience point, and entries can be
 * filtered by their required purchase package.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "MiniGameData", menuName = "MiniGame/MiniGameData", order = 1)]
public class MiniGameData : ScriptableObject
{
	private static MiniGameData instance = null;

	public int maxTicketsRecieved = 100;

	public List<MiniGameEntry> miniGameEntrys = new List<MiniGameEntry>();

	public static MiniGameData Instance
	{
		get
		{
			if (instance == null)
				instance = (MiniGameData)Resources.Load("MiniGameData");

			return instance;
		}
	}

	public List<MiniGameEntry> GetAllMiniGamesInPackage (IAPPackage package)
	{
		List<MiniGameEntry> list = new List<MiniGameEntry>();

		for (int i = 0; i < miniGameEntrys.Count; i++)
		{
			if (miniGameEntrys[i].requiredPackage == package)
			{
				list.Add(miniGameEntrys[i]);
			}
		}

		return list;
	}

	public IAPPackage GetIAPPackageRequiredForMiniGame (string sceneName)
	{
		// A scene with no entry counts as Free.
		IAPPackage package = IAPPackage.Free;

		for (int i = 0; i < miniGameEntrys.Count; i++)
		{
			if (miniGameEntrys[i].sceneName == sceneName)
			{
				package = miniGameEntrys[i].requiredPackage;
				break;
			}
		}

		return package;
	}

	public int GetTicketsRewardFromMiniGameAndScore (string sceneName, int score)
	{
		// A missing entry or a non-positive optimal score still yields 1 ticket, after an error is
		// logged.
		int tickets = 1;

		MiniGameEntry entry = null;

		for (int i = 0; i < miniGameEntrys.Count; i++)
		{
			if (miniGameEntrys[i].sceneName == sceneName)
			{
				entry = miniGameEntrys[i];
				break;
			}
		}

		if (entry != null)
		{
			if (entry.optimalScore > 0)
			{
				// The score's share of optimalScore is clamped to 0..1, scaled, truncated and kept
				// at least 1; a score of 450 out of 600 with a maximum of 100 gives 75, and a
				// score of 0 or below still gives 1.
				tickets = Mathf.Max((int)(Mathf.Clamp01((float)score / (float)entry.optimalScore) * maxTicketsRecieved), 1);
			}
			else
			{
				Debug.LogError("The MiniGameData for " + sceneName + " has an 'Optimal score' that is <= 0, this is not allowed!", this);
			}
		}
		else
		{
			Debug.LogError("No MiniGameData for scene: " + sceneName + ". this will be needed to be able to recieve tickets for this minigame.", this);
		}

		return tickets;
	}


	public int GetExperienceEarnedFromMiniGame (string sceneName, int score, bool sendAnalyticsEvent = false)
	{
		int xp = 0;

		MiniGameEntry entry = null;

		for (int i = 0; i < miniGameEntrys.Count; i++)
		{
			if (miniGameEntrys[i].sceneName == sceneName)
			{
				entry = miniGameEntrys[i];
				break;
			}
		}

		if (entry != null && entry.optimalScore > 0)
		{
			float scorePercent = (float)score / (float)entry.optimalScore;
			Debug.LogFormat("Scored {0}% of optimal score ({1})", scorePercent, entry.optimalScore);
			// XP is all or nothing: 1 at a tenth of the optimal score or more (60 out of 600),
			// otherwise 0; a missing entry or a non-positive optimal score gives 0 and sends no
			// analytics.
			if (scorePercent >= 0.1f)
			{
				xp = 1;
			}
			if (sendAnalyticsEvent)
			{
				AnimalAnalytics.OnScoredGame(sceneName, score, scorePercent, xp > 0);
			}
		}

		return xp;

	}
}

[System.Serializable]
public class MiniGameEntry
{
	public string sceneName;
	public int optimalScore;
	public IAPPackage requiredPackage;
}
