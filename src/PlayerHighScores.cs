/*
 * Keeps one best score per mini-game name in a serializable list and reports each new best through
 * FirebaseConnection. Get instances from CreateNewPlayerHighScores, because the parameterless
 * constructor leaves entrys null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerHighScores
{
    public List<MiniGameHighScore> entrys;

    public PlayerHighScores()
    { }

    public static PlayerHighScores CreateNewPlayerHighScores()
    {
        PlayerHighScores highScores = new PlayerHighScores();
        highScores.entrys = new List<MiniGameHighScore>();
        return highScores;
    }

    /// <summary>
    /// Checks if new score is higher than current high score
    /// </summary>
    public bool AddNewHighScoreIfBetterThanOldOne(string miniGameName, int score)
    {
        bool isNewHighScore = false;

        // Zero and negative scores are never stored or reported, and they return false.
        if (score > 0)
        {
            bool hasHighScoreForGame = false;

            for (int i = 0; i < entrys.Count; i++)
            {
                if (entrys[i].miniGame == miniGameName)
                {
                    hasHighScoreForGame = true;

                    // Only a strictly higher score replaces the old one. With 10 stored, a score
                    // of 10 returns false, while 12 is stored, reported and returns true.
                    if (score > entrys[i].highScore)
                    {
                        entrys[i].highScore = score;
                        FirebaseConnection.Instance.SetMiniGameHighScore(miniGameName, score);
                        isNewHighScore = true;
                    }

                    break;
                }
            }

            // A game with no entry yet takes any positive score as its first best, and that counts
            // as a new high score.
            if (!hasHighScoreForGame)
            {
                //First time playing this game
                entrys.Add(new MiniGameHighScore(miniGameName, score));

				FirebaseConnection.Instance.SetMiniGameHighScore(miniGameName, score);

                isNewHighScore = true;
            }
        }

        return isNewHighScore;
    }

    public int GetHighScoreForMiniGame(string miniGameName)
    {
        for (int i = 0; i < entrys.Count; i++)
        {
            if (entrys[i].miniGame == miniGameName)
                return entrys[i].highScore;
        }
        // Games with no entry read as 0, a value the add method never stores.
        return 0;
    }
}

[Serializable]
public class MiniGameHighScore
{
    public string miniGame;
    public int highScore;

    public MiniGameHighScore()
    {}

    public MiniGameHighScore(string miniGame, int highScore)
    {
        this.miniGame = miniGame;
        this.highScore = highScore;
    }
}
