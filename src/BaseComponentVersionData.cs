/// <summary>
/// Version data of the shared base components; AppSettings holds a reference to it.
/// </summary>
public class BaseComponentVersionData
{
}
