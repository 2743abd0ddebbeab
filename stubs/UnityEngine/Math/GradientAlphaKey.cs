// Stand-in for the Unity engine's GradientAlphaKey (UnityEngine): an alpha value at a time from 0 to 1.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
}
