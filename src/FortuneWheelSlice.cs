/*
 * Controls one slice of the wheel: its symbol text, symbol circle, symbol highlight and a row of
 * color highlight objects, all found by fixed child positions in Awake. Each frame it asks
 * FortuneWheel.Instance which color, if any, is under the arrow for this slice and shows only the
 * matching highlight. FortuneWheel calls GreyOut, HighlightSymbol and Reset as bets change.
 */
using UnityEngine;
using UnityEngine.UI;

public class FortuneWheelSlice : MonoBehaviour
{
    Text text;
    Image circle;
    SpriteRenderer sliceSprite;
    GameObject symbolHighLight;
    GameObject[] colorHighLights;

    
    private void Awake()
    {
        sliceSprite = GetComponent<SpriteRenderer>();
        text = GetComponentInChildren<Text>();
        // Expects child 0 to hold the symbol at its child 0, with an Image and the highlight as
        // its first child, and the color highlights under its child 3; a different hierarchy
        // throws here.
        Transform symbol = transform.GetChild(0).GetChild(0);
        circle = symbol.GetComponent<Image>();
        symbolHighLight = symbol.GetChild(0).gameObject;

        Transform colorHighLightParent = transform.GetChild(0).GetChild(3);
        colorHighLights = new GameObject[colorHighLightParent.childCount];
        for (int i = 0; i < colorHighLights.Length; i++)
        {
            colorHighLights[i] = colorHighLightParent.GetChild(i).gameObject;
        }
    }

    void Start ()
    {
        HighlightSymbol(false);
        HighLightColor(BetColor.None);
	}

    private void Update()
    {
        // Needs a FortuneWheel instance; it gets None unless this slice is under the arrow.
        HighLightColor(FortuneWheel.Instance.GetColorUnderArrowOfWheelSlice(this));
    }

    public string GetText()
    {
        return text.text;
    }

    public void HighlightSymbol(bool highlight)
    {
        symbolHighLight.SetActive(highlight);
    }

    public void GreyOut(bool greyOut)
    {
        circle.color = greyOut ? FortuneWheel.Instance.circleDarkColor : FortuneWheel.Instance.circleNormalColor;
        text.color = greyOut ? FortuneWheel.Instance.symbolDarkColor : FortuneWheel.Instance.symbolNormalColor;
    }

    public void HighLightColor(BetColor color)
    {
        // Green, Yellow and Red map to highlights 0, 1 and 2; any other color gives -1, which
        // turns every highlight off.
        int index = BetColorToColorHighLightIndex(color);

        for (int i = 0; i < colorHighLights.Length; i++)
        {
            colorHighLights[i].SetActive(i == index);
        }
    }

    public void Reset()
    {
        HighlightSymbol(false);
        HighLightColor(BetColor.None);
        GreyOut(true);
    }

    int BetColorToColorHighLightIndex(BetColor color)
    {

        switch (color)
        {
            case BetColor.Green: return 0;
            case BetColor.Yellow: return 1;
            case BetColor.Red: return 2;
            default: return -1;
        }
    }

    /// <summary>
    /// Unlike GreyOut, this changes only the circle color, and it also clears the symbol highlight.
    /// </summary>
    public void Darken(bool darken)
    {
        HighlightSymbol(false);

        if (darken)
        {
            circle.color = FortuneWheel.Instance.circleDarkColor;
        }
        else
        {
            circle.color = FortuneWheel.Instance.circleNormalColor;
        }
    }
}
