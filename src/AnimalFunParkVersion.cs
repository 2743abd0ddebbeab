/*
 * Exposes the game's domain version from a ScriptableObject asset loaded from Resources, and the
 * app version from Unity's Application settings.
 */
using UnityEngine;

public class AnimalFunParkVersion : ScriptableObject {
    private static AnimalFunParkVersion instance = null;
    public int domainVersion;

    /// <summary>
    /// Loads the asset on first access and caches it. If the load returns null, the next access
    /// tries again. An asset of another type makes the cast throw.
    /// </summary>
    public static AnimalFunParkVersion Instance {
        get {
            if (instance == null) {
                instance = (AnimalFunParkVersion)Resources.Load("GameVersion_AnimalFunPark");
            }
            return instance;
        }
    }

    /// <summary>
    /// Both the getter and the setter go through Instance, so they load the asset if needed.
    /// </summary>
    public static int DomainVersion {
        get {
            return AnimalFunParkVersion.Instance.domainVersion;
        }
        set {
            AnimalFunParkVersion.Instance.domainVersion = value;
        }
    }

    public static string GameVersion {
        get {
            return Application.version;
        }
    }
}
