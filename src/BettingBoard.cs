/*
 * Runs one board of bet slots. Init works out whether this is the local player's board, keeps a
 * number of its child slots, destroys the rest and links each kept slot back to the board. Slots
 * call ReportPlayerBet whenever a chip is added or removed. On the player's board that call
 * gathers the symbols of the filled slots and sends them to SnakeWheelGameController. The other
 * methods run during a round: they lock chips and colour toggles, grey out losing chips, play the
 * win sequence and reset everything. Init must run first, because every method that uses slots
 * reads the list it builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BettingBoard : MonoBehaviour
{
    public BettingColor[] colorIndicators;
    public ToggleGroup toggleGroup;
    public Animator lightsAnimator; //Only the opposing players betting board have this to "dip down the lights"

    private List<BettingChipSlot> slots;
    private bool isPlayersBettingBoard; //Only the current player should report his bets

    public void Init()
    {
        // The controller's static PlayerBettingBoard must already be set when Init runs, or this
        // comparison is false for every board.
        isPlayersBettingBoard = (this == SnakeWheelGameController.PlayerBettingBoard);

        BettingChipSlot[] allSlotsOnBoard = GetComponentsInChildren<BettingChipSlot>();
        // The player's board keeps only as many slots as the session allows, and other boards keep
        // all of them. For example, with 3 players the player's board keeps 4 slots.
        int nrofBettingSlots = isPlayersBettingBoard ? GetNrofPlayerSlots() : allSlotsOnBoard.Length;

        slots = new List<BettingChipSlot>();
        for (int i = 0; i < allSlotsOnBoard.Length; i++)
        {
            // Slots are kept in GetComponentsInChildren order, so the first slots in the hierarchy
            // stay and the later ones are destroyed.
            if (i < nrofBettingSlots)
            {
                slots.Add(allSlotsOnBoard[i]);
                allSlotsOnBoard[i].SetBettingBoard(this);
            }
            else
            {
                Destroy(allSlotsOnBoard[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Does nothing if this board isn't an opponents board
    /// </summary>
    /// <param name="trigger"></param>
    public void AnimateLights(string trigger)
    {
        if (lightsAnimator != null)
        {
            lightsAnimator.SetTrigger(trigger);
        }
    }   

    public bool IsPlayersBettingBoard()
    {
        return isPlayersBettingBoard;
    }
    
    /// <summary>
    /// With 1–2 players this returns 5, with 3–4 players 4, and with 5 or more 3. It reads the
    /// session's player count, so that count must be set before Init.
    /// </summary>
    public static int GetNrofPlayerSlots()
    {
        int nrofPlayers = MiniGameController.Current.NumberOfPlayersInSession;
        if (nrofPlayers <= 2)
            return 5; //Best player can bet on all colors
        else if (nrofPlayers <= 4)
            return 4; //Colors + Lucky 7 or Snake Eyes
        else
            return 3; //Only Colors
    }

    /// <summary>
    /// Returns the first empty slot in list order, or null when every slot holds a chip.
    /// </summary>
    public BettingChipSlot GetEmptySlot()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].SlotIsEmpty)
                return slots[i];
        }
        return null;
    }

    public void ReportPlayerBet()
    {
        if (isPlayersBettingBoard)
        {
            // Symbols are listed in slot order. If no slot is filled, an empty list is still sent.
            List<string> bets = new List<string>();
            for (int i = 0; i < slots.Count; i++)
            {
                if (!slots[i].SlotIsEmpty)
                    bets.Add(slots[i].GetChip().Symbol);
            }
            SnakeWheelGameController.SetPlayerSymbolBets(bets);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].Reset();
        }

        // Only boards with a toggle group have colour bets. They are unlocked before being
        // switched off, so the next round starts with no colour selected.
        if (toggleGroup != null)
        {
            LockColorToggles(false);
            toggleGroup.SetAllTogglesOff();
        }
    }

    /// <summary>
    /// This affects every slot's chip, including empty ones, because each slot keeps its own chip
    /// object and only hides it.
    /// </summary>
    public void LockAllChipsInPlace(bool lockChips)
    {
        for(int i = 0; i < slots.Count; i++)
        {
            slots[i].GetChip().Lock(lockChips);
        }
    }

    public void LockColorToggles(bool lockToggles)
    {
        if(toggleGroup != null)
        {
            // Every colour toggle under the group, not only the one that is on, so the colour bet
            // cannot change while locked.
            IEnumerable<Toggle> toggles = toggleGroup.GetComponentsInChildren<Toggle>();
            foreach (Toggle tog in toggles)
            {
                tog.interactable = !lockToggles;
            }
        }
    }

    public void GreyOutLosingBets(string winningSymbol, bool playerWon)
    {
        // A winning player keeps the winning chip lit and only the others turn grey at once. A
        // losing player gets every chip greyed one after another.
        if (playerWon)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (!slots[i].SlotIsEmpty && slots[i].GetChip().Symbol != winningSymbol)
                {
                    slots[i].GetChip().GreyOut(true);
                }
            }
        }
        else
        {
            StartCoroutine(GreyOutAllBetsRoutine());
        }
    }

    /// <summary>
    /// Waits 0.1 s after each filled slot and none after empty ones. For example, three chips
    /// finish greying over about 0.3 s.
    /// </summary>
    IEnumerator GreyOutAllBetsRoutine()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (!slots[i].SlotIsEmpty)
            {
                slots[i].GetChip().GreyOut(true);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// onComplete goes to every matching chip. It runs once per chip that carries the winning
    /// symbol, and never runs if none does.
    /// </summary>
    public void PlayWinSequenceForWinningBet(string winningSymbol, Action onComplete)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (!slots[i].SlotIsEmpty && slots[i].GetChip().Symbol == winningSymbol)
            {
                slots[i].GetChip().PlayWinSequence(onComplete);
            }
        }
    }

    /// <summary>
    /// Returns the first indicator whose colour matches, or null if none does.
    /// </summary>
    public BettingColor GetBettingColor(BetColor color)
    {
        for (int i = 0; i < colorIndicators.Length; i++)
        {
            if (colorIndicators[i].color == color)
                return colorIndicators[i];
        }
        return null;
    }
}
