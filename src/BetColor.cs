/// <summary>
/// The colour a player bets on at the snake wheel; None is no colour bet.
/// </summary>
public enum BetColor
{
    None,
    Red,
    Yellow,
    Green
}
