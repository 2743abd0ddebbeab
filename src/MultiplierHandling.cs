/// <summary>
/// How an EndlessScoreTicker applies the score multiplier to what it ticks.
/// </summary>
public enum MultiplierHandling
{
    Ignore,
    UseMultiplierActiveAtCreation,
    UpdateWhenMultiplierChanges
}
