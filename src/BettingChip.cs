/*
 * A bet chip that the player moves by clicking or dragging. A click moves its symbol between the
 * chip panel and the player's board. A drag creates a copy under the betting area, hands the drag
 * to that copy and empties the source slot. The copy follows the pointer, puts its symbol into a
 * slot when dropped, and is then destroyed. Slots never take the chip object itself: AddChipToSlot
 * copies its Symbol onto the slot's own chip. PlayWinSequence animates a winning chip and then
 * empties its slot.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BettingChip : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    Text text;
    Image image;
    GameObject mGameObject;
    RectTransform rectTfm;
    BettingChipSlot slot;
    bool hasBeenInitialized;
    bool isCopy;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// The flag lets Init be called from both Awake and CreateCopy without repeating the component
    /// lookups.
    /// </summary>
    void Init()
    {
        if (!hasBeenInitialized)
        {
            hasBeenInitialized = true;
            text = GetComponentInChildren<Text>();
            // Turning off the label's raycast lets pointer events hit the chip image, which is the
            // element Lock switches on and off.
            text.raycastTarget = false;
            image = GetComponent<Image>();
            rectTfm = GetComponent<RectTransform>();
            mGameObject = gameObject;
        }
    }

    /// <summary>
    /// The symbol is stored only as the label text, so changing the text changes the bet.
    /// </summary>
    public string Symbol
    {
        get { return text.text; }
        set
        {
            text.text = value;
        }
    }

    public void Enable(bool enable)
    {
        mGameObject.SetActive(enable);
    }

    public void GreyOut(bool greyout)
    {
        // 140/255 is about 0.55, which tints both the text and the image to a mid grey.
        float greyValue = 140f / 255f;
        Color col = greyout ? new Color(greyValue, greyValue, greyValue) : Color.white;
        text.color = col;
        image.color = col;
    }

    public void Lock(bool lockChip)
    {
        // Once raycasts are off, the image stops getting clicks and drags, so the chip can't be
        // moved.
        image.raycastTarget = !lockChip;
    }

    public void PlayWinSequence(Action onComplete)
    {
        // The chip moves to a fixed world point in 0.5 s, with a coin sound at 0.25 s and another
        // when it arrives, then punches for 0.5 s. After that it spins five turns in 2 s and
        // shrinks for 0.5 s, about 3.5 s in total.
        var seq = DOTween.Sequence()
            .Append(rectTfm.DOMove(new Vector3(0f, -0.8f, -3f), 0.5f).SetEase(Ease.OutQuad))
            .InsertCallback(0.25f, () => AudioCollection.PlaySoundFromCollection("Coin", 1))
            .AppendCallback(() => AudioCollection.PlaySoundFromCollection("Coin", 0))
            .Append(rectTfm.DOPunchAnchorPos(Vector2.one * 0.2f, 0.5f));

        seq
        .Append(rectTfm.DORotate(Vector3.up * 360f * 5f, 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear)) //Spin around
        .AppendCallback(() => AudioCollection.PlaySoundFromCollection("Coin", 2))
        .Append(rectTfm.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // After shrinking, position and scale are restored and the slot is emptied without
            // reporting, so the chip can be reused by a later bet.
            rectTfm.localPosition = Vector3.zero;
            rectTfm.localScale = Vector3.one;
            slot.RemoveChipFromSlot(report: false);
        }));
        // The caller's callback is queued after the shrink, so it runs only once the slot has been
        // emptied.
        if (onComplete != null)
            seq.AppendCallback(() => onComplete.Invoke());
        seq.Play();
    }

    public void PlayParticles()
    {
        var particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Play();
        }
    }

    public void SetSlot(BettingChipSlot parentSlot)
    {
        this.slot = parentSlot;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only the original chip makes a copy; drags that reach the copy skip this. The copy's
        // raycast is off so the drop raycast sees the slot under it. Setting pointerDrag sends the
        // remaining drag events to the copy, and the source slot is then emptied and reported.
        if (!isCopy)
        {
            BettingChip copy = CreateCopy();
            copy.image.raycastTarget = false;
            copy.SetPosition(eventData.position);
            copy.SetSlot(this.slot);
            eventData.pointerDrag = copy.gameObject;
            slot.RemoveChipFromSlot(report: true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        SetPosition(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {	
        BettingChipSlot slot = null;
        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            slot = eventData.pointerCurrentRaycast.gameObject.GetComponent<BettingChipSlot>();
        }

        // A drop on a slot fills that slot. Otherwise the symbol goes back to the source slot if
        // it is still empty, or else to the first empty slot on that board.
        if(slot != null)
        {	
            slot.AddChipToSlot(this);
        }
        else
        {			
            if (this.slot.SlotIsEmpty)
            {			
                this.slot.AddChipToSlot(this);
            }
            else
            {	
                this.slot.GetBettingBoard().GetEmptySlot().AddChipToSlot(this);
            }
        }

        // The dragged copy only carried the symbol, so it is removed once the symbol is placed.
        Destroy(mGameObject);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
		// Ignores clicks that happen during a drag.
		if (!eventData.dragging)
		{			
	        // A chip on the chip panel goes to the player's board, and a chip anywhere else goes
	        // back to the panel.
	        BettingBoard board = (this.slot.GetBettingBoard() == SnakeWheelGameController.ChipPanel) ? SnakeWheelGameController.PlayerBettingBoard : SnakeWheelGameController.ChipPanel;
	        BettingChipSlot betSlot = board.GetEmptySlot();

	        if (betSlot != null)
	        {
	            //Make sure the symbols on the wheel match what you are betting on the board
	            if (board.IsPlayersBettingBoard())
	                FortuneWheel.Instance.OnPlayerSelectedSymbol(Symbol);
	            else
	                FortuneWheel.Instance.OnPlayerDeselectedSymbol(Symbol);

	            // The target slot is filled before the source is emptied, and both report the
	            // change.
	            betSlot.AddChipToSlot(this);	
	            this.slot.RemoveChipFromSlot(report: true);
	        }
		}
    }

    void SetPosition(Vector3 screenPos)
    {
        // The screen point is turned into a world point with z set to 0, so the chip stays on the
        // UI plane.
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
        worldPos.z = 0f;
        rectTfm.position = worldPos;
    }

    BettingChip CreateCopy()
    {
        // The copy is parented to the shared betting area and keeps its world position, so it can
        // move over any board.
        GameObject copy = Instantiate(mGameObject, SnakeWheelGameController.BettingAreaRect, worldPositionStays: true);
        BettingChip chip = copy.GetComponent<BettingChip>();
        chip.Init();
        chip.isCopy = true;
        return chip;
    }
}
