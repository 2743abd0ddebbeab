using UnityEngine;

/// <summary>
/// The two colours of a text's vertical gradient: firstColor at the top, secondColor at the bottom.
/// </summary>
public class GradientColor : MonoBehaviour {

    public Color firstColor = Color.white;
    public Color secondColor = Color.white;

}
