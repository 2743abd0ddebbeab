/*
 * Holds one player's result plus ways to sort lists of results. The static Compare methods order
 * ascending, and the two IComparer classes order descending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ScoreEntry
{
	public int connectionId;
	public int score;
	public byte rank;
	public byte reward;
	public NetworkInstanceId avatarFaceNetId;
	public string playerName;
	
	public ScoreEntry(int connectionId, int score, byte rank, byte reward, string playerName, NetworkInstanceId avatarFaceNetId)
	{
		this.connectionId = connectionId;
		this.score = score;
		this.rank = rank;
		this.reward = reward;
		this.playerName = playerName;
		this.avatarFaceNetId = avatarFaceNetId;
	}

	public static int CompareByScore(ScoreEntry s1, ScoreEntry s2)
	{
		return s1.score.CompareTo(s2.score);
	}

	public static int CompareByRank(ScoreEntry s1, ScoreEntry s2)
	{
		return s1.rank.CompareTo(s2.rank);
	}

}

internal class ScoreEntryScoreSort : IComparer<ScoreEntry> 
{
	#region IComparer<ScoreEntry> implementation
	
	public int Compare (ScoreEntry s1, ScoreEntry s2)
	{
		// There is no tie-break: equal scores compare as 0, so their order after an unstable sort
		// is not fixed. Scores 3, 9, 5 sort to 9, 5, 3.
		int returnVal = s1.score.CompareTo(s2.score);
		
		returnVal = -1 * returnVal; // Swaps the return value so the sort ends up in descending order not ascending
		
		return returnVal;
	}
	
	#endregion
}

internal class ScoreEntryRankSort : IComparer<ScoreEntry> 
{
	#region IComparer<ScoreEntry> implementation
	
	public int Compare (ScoreEntry s1, ScoreEntry s2)
	{
		// Descending rank puts rank 3 ahead of rank 1.
		int returnVal = s1.rank.CompareTo(s2.rank);
		
		returnVal = -1 * returnVal; // Swaps the return value so the sort ends up in descending order not ascending
		
		return returnVal;
	}
	
	#endregion
}
