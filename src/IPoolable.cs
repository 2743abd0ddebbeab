/// <summary>
/// An object an ObjectPool can hold: deactivated when it goes into the pool, activated when it is
/// handed out again.
/// </summary>
public interface IPoolable
{
    void Activate();
    void Deactivate();
}
