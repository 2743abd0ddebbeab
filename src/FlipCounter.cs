using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flip-digit counter, such as the eaten dogs or the built blocks; each digit flips (its
/// animator's "Flip" trigger) when the number it shows changes.
/// </summary>
public class FlipCounter : MonoBehaviour
{
    /// <summary>
    /// One Text per digit, ones first, each with an Animator on its object.
    /// </summary>
    public Text[] digits;

    int count;

    /// <summary>
    /// Starts the count again from zero; the digits keep showing the old count until the next flip.
    /// </summary>
    public void Initialize()
    {
        count = 0;
    }

    public void ShowColor(Color color)
    {
        foreach (Text digit in digits)
        {
            digit.color = color;
        }
    }

    /// <summary>
    /// Flips the digits that differ from the count to show it.
    /// </summary>
    public void Flip()
    {
        int rest = count;
        foreach (Text digit in digits)
        {
            string number = (rest % 10).ToString();
            rest /= 10;
            if (digit.text != number)
            {
                digit.text = number;
                digit.GetComponent<Animator>().SetTrigger("Flip");
            }
        }
    }

    public void CountUp()
    {
        count++;
        Flip();
    }
}
