/*
 * Rejects listed characters as they are typed: onValidateInput receives '\0' for any character in
 * restrictedChars, and InputField then adds nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldRestriction : MonoBehaviour {
    public InputField inputField;
    public char[] restrictedChars;

    void Awake() {
        inputField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return ValidatedChar(addedChar); };
    }

    private char ValidatedChar(char character) {
        foreach (char restrictedChar in restrictedChars) {
            if (character == restrictedChar) {
                return '\0';
            }
        }
        return character;
    }
}
