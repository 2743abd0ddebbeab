/// <summary>
/// The two toppings; the values index the arrays of two that the topping scripts keep.
/// </summary>
public enum HotdogToppings
{
    Ketchup = 0,
    Mustard = 1
}
