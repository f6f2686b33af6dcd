// Stand-in for UnityEngine.UI (uGUI): Graphic, Image, Text, Selectable, Button and InputField,
// with the state the game's scripts read and write and nothing drawn. Host-facing:
// Button.SimulateClick() and InputField.SimulateTyping(text) do what a player's click and typing
// would do.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // Base of every UI element that draws something; here it only keeps its colour.
    public class Graphic : Behaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        [SerializeField]
        private float m_AlphaHitTestMinimumThreshold;

        public Sprite sprite
        {
            get
            {
                return m_Sprite;
            }
            set
            {
                m_Sprite = value;
            }
        }

        // Kept within 0..1, as in Unity.
        public float fillAmount
        {
            get
            {
                return m_FillAmount;
            }
            set
            {
                m_FillAmount = Mathf.Clamp01(value);
            }
        }

        public float alphaHitTestMinimumThreshold
        {
            get
            {
                return m_AlphaHitTestMinimumThreshold;
            }
            set
            {
                m_AlphaHitTestMinimumThreshold = value;
            }
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        // Null is stored as the empty string.
        public virtual string text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value ?? string.Empty;
            }
        }
    }

    // Base of the UI controls a player can use.
    public class Selectable : Behaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get
            {
                return m_Interactable;
            }
            set
            {
                m_Interactable = value;
            }
        }

        // True when a player could use the control now: active, enabled and interactable.
        protected bool IsUsable()
        {
            return isActiveAndEnabled && m_Interactable;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get
            {
                return m_OnClick;
            }
            set
            {
                m_OnClick = value;
            }
        }

        // Host-facing: a player's click. Fires onClick only when the button is active, enabled
        // and interactable; returns whether it fired.
        public bool SimulateClick()
        {
            if (!IsUsable())
            {
                return false;
            }
            if (m_OnClick != null)
            {
                m_OnClick.Invoke();
            }
            return true;
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private Graphic m_Placeholder;

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        // Setting a different value fires onValueChanged with it; the same value does nothing.
        // The placeholder is shown only while the text is empty.
        public string text
        {
            get
            {
                return m_Text;
            }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                UpdatePlaceholder();
                if (m_OnValueChanged != null)
                {
                    m_OnValueChanged.Invoke(m_Text);
                }
            }
        }

        public Graphic placeholder
        {
            get
            {
                return m_Placeholder;
            }
            set
            {
                m_Placeholder = value;
                UpdatePlaceholder();
            }
        }

        public OnChangeEvent onValueChanged
        {
            get
            {
                return m_OnValueChanged;
            }
            set
            {
                m_OnValueChanged = value;
            }
        }

        public SubmitEvent onEndEdit
        {
            get
            {
                return m_OnEndEdit;
            }
            set
            {
                m_OnEndEdit = value;
            }
        }

        // Host-facing: a player types text into the field and leaves it. The text is set (firing
        // onValueChanged if it differs), then onEndEdit fires with the field's text. Does nothing
        // and returns false unless the field is active, enabled and interactable.
        public bool SimulateTyping(string typed)
        {
            if (!IsUsable())
            {
                return false;
            }
            text = typed;
            if (m_OnEndEdit != null)
            {
                m_OnEndEdit.Invoke(m_Text);
            }
            return true;
        }

        private void UpdatePlaceholder()
        {
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }
}
