using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Text that reacts to clicks like a button.
/// </summary>
[AddComponentMenu("UI/EventEater", 30)]
public class EventEater : Text, IPointerClickHandler {
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the field name onClick.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("onClick")]
    private Button.ButtonClickedEvent m_OnClick = new Button.ButtonClickedEvent();

    /// <summary>
    /// UnityEvent that is triggered when the text is clicked.
    /// </summary>
    public Button.ButtonClickedEvent onClick {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    public void Press() {
        // Does nothing while the component or its object is inactive.
        if (!IsActive())
            return;

        m_OnClick.Invoke();
    }

    public virtual void OnPointerClick(PointerEventData eventData) {
        // Only primary-button clicks count, matching Unity's Button.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        Press();
    }
}
