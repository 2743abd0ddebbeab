/// <summary>
/// The target kinds of the shooting gallery. The names are prefab names and pool keys.
/// </summary>
public enum ShootingTargetType
{
    None,
    Bird,
    Bomb,
    Bunny,
    Cactus,
    Cloud,
    Coyote,
    Gangster,
    Skillshot
}
