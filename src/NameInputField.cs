/*
 * Collects the player name. When editing ends with non-empty text, the name is saved to
 * PlayerMemory, a user is created and signed in through FirebaseConnection, and OnValidName fires.
 * Being deselected while empty shakes the instruction and reselects the field.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class NameInputField : MonoBehaviour, IDeselectHandler, ISubmitHandler {
    public Transform instructionTransform;
    public InputField inputField;
    public UnityEvent OnValidName;

    void Start() {
        DOTween.Init();
        inputField.onEndEdit.AddListener(ValidateName);
    }

    private bool IsValidName(string inputName) {
        // Only the length is checked, so whitespace alone passes.
        return (inputName != null && inputName.Length > 0);
    }

    private void ValidateName(string inputName) {
        if(IsValidName(inputName)) {
            PlayerMemory.PlayerName = inputName;
            FirebaseConnection.Instance.CreateAndSignInUser(PlayerMemory.PlayerName);
            OnValidName.Invoke();
        }
    }

    public void OnDeselect(BaseEventData eventData) {
        if(!IsValidName(inputField.text)) {
            // Completing any running tween first stops repeated deselects from stacking scale
            // changes.
            instructionTransform.DOKill(true);
            instructionTransform.DOPunchScale(new Vector3(0, 0.5f, 0), 0.3f, 5, 1).OnComplete(Reselect);
        }
    }

    private void Reselect() {
        inputField.Select();
    }

    public void OnSubmit(BaseEventData eventData) {
        EventSystem.current.SetSelectedGameObject(null);
    }
}
