/*
 * On Start, stores this avatar's mapper and animator in PlayerMemory and dresses the avatar with
 * the appearance saved there.
 */
using UnityEngine;

public class AvatarUpdatePlayerMemoryInstance : MonoBehaviour
{
    public AvatarMapper avatarMapper;
    public AvatarAnimator avatarAnimator;

    void Start()
    {
        PlayerMemory.Instance.avatarAnimator = avatarAnimator;
        PlayerMemory.Instance.avatarMapper = avatarMapper;
        avatarMapper.EquipAvatar(PlayerMemory.Appearance);
    }
}
