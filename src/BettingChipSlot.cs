/*
 * Each slot owns one child chip for its whole life. Filling a slot enables that chip and writes a
 * symbol on it; emptying it hides the chip and sets the empty flag. Both changes can report to the
 * owning board and, on the player's board, to the FortuneWheel. SetBettingBoard must be called
 * before any reporting add or remove.
 */
using UnityEngine;

public class BettingChipSlot : MonoBehaviour
{
    public bool emptyOnStart;
    BettingChip chip;
    BettingBoard bettingBoard;
    bool slotIsEmpty = false;
    string originalSymbolOnChip;

    void Awake()
    {
        chip = GetComponentInChildren<BettingChip>();
    }

    void Start()
    {
        chip.SetSlot(this);
        // The starting symbol is kept so Reset can restore it after AddChipToSlot has overwritten
        // it.
        originalSymbolOnChip = chip.Symbol;
        if (emptyOnStart)
            RemoveChipFromSlot(report: false);
    }

    public void Reset()
    {
        chip.GreyOut(false);
        chip.Lock(false);
        chip.Symbol = originalSymbolOnChip;
        if (emptyOnStart)
            this.RemoveChipFromSlot(report: false);
        else
        {
            chip.Enable(true);
            slotIsEmpty = false;
        }
    }

    public void SetBettingBoard(BettingBoard parentBoard)
    {
        bettingBoard = parentBoard;
    }

    public BettingBoard GetBettingBoard()
    {
        return bettingBoard;
    }

    public void AddChipToSlot(BettingChip chipToCopy)
    {
        chip.Enable(true);
        chip.Symbol = chipToCopy.Symbol;
        // The slot is marked filled before reporting, so the report includes the new symbol.
        slotIsEmpty = false;
        bettingBoard.ReportPlayerBet();
        //Make sure the symbols on the wheel match what you are betting on the board
        if (bettingBoard.IsPlayersBettingBoard())
            FortuneWheel.Instance.OnPlayerSelectedSymbol(chip.Symbol);

        AudioCollection.PlayRandomSoundFromCollection("PokerChips", 1f);
    }

    public void RemoveChipFromSlot(bool report = true)
    {
        // The slot is marked empty before reporting so the report leaves this symbol out. The
        // symbol is still on the hidden chip when the wheel is told which symbol to deselect.
        slotIsEmpty = true;
        if (report)
        {
            bettingBoard.ReportPlayerBet();
            if (bettingBoard.IsPlayersBettingBoard())
                FortuneWheel.Instance.OnPlayerDeselectedSymbol(chip.Symbol);
        }
        chip.Enable(false);
    }

    public bool SlotIsEmpty
    {
        get { return slotIsEmpty; }
    }

    public BettingChip GetChip()
    {
        return chip;
    }
}
