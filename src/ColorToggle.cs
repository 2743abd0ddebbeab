/*
 * Shows exactly one of two images for a toggle state, starting with the off image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorToggle : MonoBehaviour
{
    public Image onImg;
    public Image offImg;

    void Start()
    {
        SetImage(false);
    }

    public void SetImage(bool toggleOn)
    {
        onImg.enabled = toggleOn;
        offImg.enabled = !toggleOn;
    }
}
