/// <summary>
/// Where a multiplier or bonus message shows on screen; Custom goes with a float position.
/// </summary>
public enum MessagePosition
{
    High,
    Mid,
    Low,
    Custom
}
