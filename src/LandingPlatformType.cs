/// <summary>
/// The frog's landing platforms. The names are prefab names, and arrays sized by the number of
/// values are indexed by them.
/// </summary>
public enum LandingPlatformType
{
    TeaCup = 0,
    WaterLilyFlower = 1,
    WaterLilyLeaf = 2,
    BathRing = 3,
    MartiniGlass = 4
}
