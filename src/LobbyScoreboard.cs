/*
 * Fills a fixed pool of scoreboard rows from the client's player list each time the component is
 * enabled. PopulateList sorts the players with PlayerTotalScoreSort, skips any whose player,
 * Avatar or avatarMapper is missing, and writes name, total score, owned packages, local-player
 * shine and face into the next free row. Rows past the shown players are hidden, and all rows are
 * hidden when ClientHelper or its player list is unavailable.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScoreboard : MonoBehaviour {

    public List<AvatarLobbyScore> lobbyScoreEntrys;

    readonly PlayerTotalScoreSort sortPlayersByTotalScore = new PlayerTotalScoreSort();

    void Awake() {
        foreach (var lobbyScoreEntry in lobbyScoreEntrys) {
            // Awake runs before OnEnable, so every row's face is initialised before PopulateList
            // first equips faces.
            lobbyScoreEntry.playerFace.Init(null, false);
        }
    }

    void OnEnable() {
        PopulateList();
    }

    public void PopulateList() {
        var emptyList = true;
        if (ClientHelper.Instance != null) {
            var players = ClientHelper.Instance.GetPlayers();
            if (players != null) {
                // Sorting happens before culling, so skipped players leave the order of the
                // remaining rows unchanged.
                players.Sort(sortPlayersByTotalScore);
                emptyList = false;
                int lobbyScoreEnties = 0;
                for (var i = 0; i < players.Count; i++) {
                    // Cull players that have left the room.
                    bool disableMe = false;
                    if (players[i] == null || players[i].Avatar == null || players[i].Avatar.avatarMapper == null)
                        disableMe = true;
                    if (disableMe) continue;

                    // lobbyScoreEnties is the index of the next free row; players beyond the row
                    // count still increment it but get no row, e.g. 6 valid players with 4 rows
                    // fill rows 0–3 and the hide loop then starts at 6, hiding nothing.
                    if (lobbyScoreEnties < lobbyScoreEntrys.Count) {
                        lobbyScoreEntrys[lobbyScoreEnties].gameObject.SetActive(true);
                        lobbyScoreEntrys[lobbyScoreEnties].playerNameText.text = players[i].playerName;
                        lobbyScoreEntrys[lobbyScoreEnties].rankPointsText.text = players[i].totalScore.ToString();
                        lobbyScoreEntrys[lobbyScoreEnties].playerNameText.text = players[i].playerName;
                        lobbyScoreEntrys[lobbyScoreEnties].rankPointsText.text = players[i].totalScore.ToString();
                        lobbyScoreEntrys[lobbyScoreEnties].ShowOwnedPackages(players[i]);
                        if (players[i].isLocalPlayer) lobbyScoreEntrys[lobbyScoreEnties].rankShineParticles.SetActive(true);
                        else lobbyScoreEntrys[lobbyScoreEnties].rankShineParticles.SetActive(false);
                        lobbyScoreEntrys[lobbyScoreEnties].playerFace.gameObject.SetActive(true);
                        lobbyScoreEntrys[lobbyScoreEnties].playerFace.EquipFace(
                            players[i].faceItemLower,
                            players[i].faceItemUpper,
                            players[i].facePaint,
                            players[i].hair,
                            players[i].hat,
                            players[i].skin);
                    }
                    lobbyScoreEnties++;
                }
                for (var i = lobbyScoreEnties; i < lobbyScoreEntrys.Count; i++)
                    lobbyScoreEntrys[i].gameObject.SetActive(false);
            } else {
                Debug.Log("Could not populate scoreBoard, ClientHelper return null players list");
            }
        } else {
            Debug.LogWarning("Could not populate scoreBoard, ClientHelper.Instance is null");
        }

        // emptyList stays true only when no player list was obtained, so every row is hidden.
        if (emptyList) {
            for (var i = 0; i < lobbyScoreEntrys.Count; i++) lobbyScoreEntrys[i].gameObject.SetActive(false);
        }
    }
}
