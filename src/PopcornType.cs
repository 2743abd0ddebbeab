/// <summary>
/// A kernel is a seed until it pops.
/// </summary>
public enum PopcornType
{
    Seed,
    Popped
}
