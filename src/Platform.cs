/// <summary>
/// The store platform a build targets, as AppSettings.DetectPlatform finds it.
/// </summary>
public enum Platform
{
    Unknown,
    Apple,
    Android,
    WSA,
    Tizen
}
