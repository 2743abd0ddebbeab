/// <summary>
/// The game packs a player can own. Bit flags: owned packs are OR-ed together, and Free (no bits)
/// is owned by everyone.
/// </summary>
[System.Flags]
public enum IAPPackage
{
    Free = 0,
    Package1 = 1
}
