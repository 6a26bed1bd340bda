// Stand-in for Unity's UnityEngine.UI (headless engine stand-in): holds UI state only, nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        /// <summary>
        /// Does nothing here; Unity resizes the RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        /// <summary>
        /// Nothing clicks the button here; the host must call onClick.Invoke, which Unity does on a
        /// pointer click.
        /// </summary>
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class ToggleGroup : MonoBehaviour { }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        readonly ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }
        public ToggleGroup group;
        [SerializeField] bool m_IsOn = true;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // A group keeps one toggle on (allowSwitchOff off): switching off the only one leaves it on.
                if (group && (value || !System.Array.Exists(FindObjectsOfType<Toggle>(), t => t.group == group && t.m_IsOn)))
                {
                    m_IsOn = true;
                    foreach (Toggle t in FindObjectsOfType<Toggle>())
                        if (t != this && t.group == group) t.isOn = false;
                }
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        public class OnChangeEvent : UnityEvent<string> { }
        readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition = new Vector2(0, 1);
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }

    public class CanvasScaler : MonoBehaviour { }
}
