/*
 * Holds the UI references for one player's row on the lobby score board. It shows or hides each
 * package wagon depending on whether the given player owns that wagon's game package.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarLobbyScore : MonoBehaviour
{
    public GameObject rankShineParticles;
    public Text playerNameText;
    public Text rankPointsText;
    public Transform avatarFaceParent;
    public GameObject[] rankObjects;

    public AvatarFace playerFace;
    private PackageWagon[] packageWagons;

    public void ShowOwnedPackages(Player owner)
    {
        // Wagons are found once and cached. owner must be non-null whenever any wagon exists.
        if (packageWagons == null) { packageWagons = GetComponentsInChildren<PackageWagon>(); }

        if (packageWagons != null)
        {
            for (int i = 0; i < packageWagons.Length; i++)
            {
                packageWagons[i].ShowWagon(owner.HasIAPPackage(packageWagons[i].gamePackage));
            }
        }
    }
}
