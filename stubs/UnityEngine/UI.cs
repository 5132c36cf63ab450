// Part of the plain stand-in of the Unity engine: UnityEngine.UI (Graphic, Text, Image, Button, Slider, InputField, Shadow); they hold values, nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        /// <summary>A click: onClick runs when the button is active and interactable.</summary>
        internal void Press()
        {
            if (!isActiveAndEnabled || !interactable) return;
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

        /// <summary>Clamped to 0..maxValue.</summary>
        public float value { get { return m_Value; } set { Set(value); } }

        /// <summary>
        /// Unlike Unity's Slider, the lower bound is fixed at 0, and setting a value raises no
        /// change event.
        /// </summary>
        void Set(float input) { m_Value = Mathf.Clamp(input, Math.Min(0f, m_MaxValue), Math.Max(0f, m_MaxValue)); }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
#pragma warning disable CS0649 // set by the assets
        [SerializeField] int m_CharacterLimit;
        [SerializeField] Text m_TextComponent;
#pragma warning restore CS0649
        /// <summary>Cut to the character limit; the text component shows it.</summary>
        public string text
        {
            get { return m_Text; }
            // Unlike Unity's InputField, no content-type validation runs here and no value-changed
            // event is raised.
            set
            {
                string v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if ((object)m_TextComponent != null) m_TextComponent.text = v;
            }
        }

        /// <summary>
        /// Empty in this stub, whereas Unity gives the field keyboard focus here.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class Shadow : MonoBehaviour
    {
    }
}
