// Stand-in for the Unity engine's InputField (UnityEngine.UI): text with the onValidateInput check,
// focus through selection, onValueChanged and onEndEdit really raised. Stand-in only:
// TypeText types characters as a user would.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = "";
        bool m_AllowInput;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnValidateInput onValidateInput { get; set; }
        public bool isFocused { get { return m_AllowInput; } }

        // As the engine: null becomes empty, the validator (if any) filters each character.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = (value ?? "").Replace("\0", string.Empty);
                if (onValidateInput != null)
                {
                    string filtered = "";
                    foreach (char ch in v)
                    {
                        char c = onValidateInput(filtered, filtered.Length, ch);
                        if (c != 0) filtered += c;
                    }
                    v = filtered;
                }
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            m_AllowInput = true;
        }

        // Leaving the field ends the edit: onEndEdit gets the text.
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        /// <summary>Stand-in only: types characters into the field as a user would (each through onValidateInput,
        /// onValueChanged per character); a '\n' ends the edit as Enter does.</summary>
        public void TypeText(string typed)
        {
            foreach (char ch in typed ?? "")
            {
                if (ch == '\n' || ch == '\r') { DeactivateInputField(); return; }
                char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, ch) : ch;
                if (c == 0) continue;
                m_Text += c;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
