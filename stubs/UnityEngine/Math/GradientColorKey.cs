// Stand-in for the Unity engine's GradientColorKey (UnityEngine): a colour at a time from 0 to 1.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
}
