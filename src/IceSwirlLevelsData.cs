/*
 * ScriptableObject asset, created from the editor's asset menu, holding a list of ice swirl
 * levels, each with colors and a swirl node count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "IceSwirlLevelsData", menuName = "MiniGame/IceSwirlLevelsData", order = 1)]
public class IceSwirlLevelsData : ScriptableObject
{
    public List<IceSwirlLevel> levels = new List<IceSwirlLevel>();
}

[Serializable]
public class IceSwirlLevel
{
    public Color32 color;
    public Color32 shadingColor;
    public int nrSwirlNodes;
}
