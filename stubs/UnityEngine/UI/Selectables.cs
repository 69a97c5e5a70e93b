// Stand-in for the Unity engine: UI Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar,
// InputField (UnityEngine.UI), with their events fired as Unity fires them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public float colorMultiplier { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        // Enabled selectables in the order they were enabled (navigation and toggle groups use it).
        internal static readonly List<Selectable> s_Enabled = new List<Selectable>();

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, colorMultiplier = 1f };

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnRight() { return FindSelectable(transform.rotation * Vector3.right); }
        public Selectable FindSelectableOnDown() { return FindSelectable(transform.rotation * Vector3.down); }

        // The usable selectable lying most nearly in that direction, nearer ones first.
        Selectable FindSelectable(Vector3 dir)
        {
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in s_Enabled)
            {
                if (s == null || s == this || !s.IsActive() || !s.interactable) continue;
                Vector3 v = s.transform.position - transform.position;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        // A user's action: an exception in a listener is logged, as the event system does.
        protected static void UserAction(Action action)
        {
            try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        protected override void OnEnable() { s_Enabled.RemoveAll(s => s == null); if (!s_Enabled.Contains(this)) s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // The user clicks the button: onClick runs if the button is active and interactable.
        public void Press()
        {
            if (IsActive() && interactable) UserAction(onClick.Invoke);
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (m_IsOn && value != null && IsActive()) value.NotifyToggleOn(this); }
        }

        // A real change fires onValueChanged; turning one on turns the rest of its group off; the
        // last one on in a group that does not allow switching off stays on.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.IsActive() && IsActive() && s_Enabled.Contains(this))
                {
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                    else if (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn()) { m_IsOn = true; return; }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        // The user clicks the toggle: it flips if active and interactable.
        public void Press()
        {
            if (IsActive() && interactable) UserAction(() => isOn = !isOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_IsOn && m_Group != null && m_Group.IsActive()) m_Group.NotifyToggleOn(this);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        List<Toggle> Toggles()
        {
            return Selectable.s_Enabled.OfType<Toggle>().Where(t => t != null && t.group == this).ToList();
        }

        public bool AnyTogglesOn() { return Toggles().Any(t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Toggles()) if (t != toggle) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in Toggles()) t.isOn = false;
            allowSwitchOff = keep;
        }

        // At start a group that does not allow switching off has exactly one toggle on.
        protected virtual void Start()
        {
            List<Toggle> toggles = Toggles();
            if (allowSwitchOff || toggles.Count == 0) return;
            Toggle first = toggles.FirstOrDefault(t => t.isOn) ?? toggles[0];
            first.isOn = true;
            NotifyToggleOn(first);
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        float m_Min, m_Max = 1f, m_Value;
        bool m_WholeNumbers;

        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_Min, m_Max);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        float m_Value, m_Size = 0.2f;

        public float value
        {
            get { return m_Value; }
            set { float v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public Text textComponent { get; set; }

        string m_Text = "";

        // A real change shows the text in textComponent and fires onValueChanged.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        // A click focuses the field.
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) Select();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (textComponent != null) textComponent.text = m_Text;
        }
    }
}
