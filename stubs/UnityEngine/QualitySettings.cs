// Stand-in for the Unity engine's QualitySettings: values only, nothing is rendered.
namespace UnityEngine
{
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    public static class QualitySettings
    {
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        static int level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
    }
}
