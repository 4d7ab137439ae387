// Engine stand-in: TextMeshPro's text and input field as the game's scripts use them (text, colour,
// colour gradient, input events). Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0; topRight = color1; bottomLeft = color2; bottomRight = color3;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private VertexGradient m_fontColorGradient = new(Color.white);
        public float fontSize = 36;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        public SubmitEvent onEndEdit = new();
        public SubmitEvent onSubmit = new();
        public OnChangeEvent onValueChanged = new();
        public SubmitEvent onDeselect = new();

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetTextWithoutNotify(string input) => m_Text = input ?? "";
    }
}
