/*
 * Holds the UI references for one player's row on the mini-game score screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarMiniGameScore : MonoBehaviour
{
    public GameObject rankShineParticles;
    public Text playerNameText;
    public Text scoreText;
    public Text rewardText;
    public Transform avatarFaceParent;
}
