// Stand-in for Unity UI (UnityEngine.UI: Selectable, Button, Toggle, ToggleGroup, Graphic, Image, Text,
// CanvasScaler) and UnityEngine.CanvasGroup: widget state, clicks only on active, interactable widgets.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public void Select()
        {
        }

        /// <summary>Active, enabled, interactable and under no non-interactable CanvasGroup.</summary>
        internal bool IsClickable()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>Not in Unity: a touch on the button. Returns whether onClick ran.</summary>
        public bool Click()
        {
            if (!IsClickable())
            {
                return false;
            }
            try
            {
                m_OnClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>The group this toggle belongs to, or null.</summary>
        public ToggleGroup group;

        [SerializeField]
        private bool m_IsOn;

        /// <summary>
        /// Setting a new value fires onValueChanged. Turning on a toggle of a group turns the group's
        /// other toggles off; the group's last toggle on stays on.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                if (!value && group != null)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
                if (value && group != null)
                {
                    group.TurnOffOthers(this);
                }
            }
        }

        internal void SetOffInGroup()
        {
            m_IsOn = false;
            onValueChanged.Invoke(false);
        }
    }

    /// <summary>Keeps at most one of its toggles on (the toggles name it in their group field).</summary>
    public class ToggleGroup : Behaviour
    {
        internal void TurnOffOthers(Toggle on)
        {
            var others = EngineLoop.AllObjects.SelectMany(o => o.GetComponents<Toggle>())
                .Where(t => t != on && t.group == this && t.isOn).ToList();
            foreach (var toggle in others)
            {
                toggle.SetOffInGroup();
            }
        }
    }

    public class Graphic : Behaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private Material m_Material;

        private Material _defaultMaterial;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>Null sets the default material back.</summary>
        public Material material
        {
            get { return m_Material ?? (_defaultMaterial ?? (_defaultMaterial = new Material { name = "Default UI Material" })); }
            set { m_Material = value; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        private Sprite _overrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Sprite overrideSprite
        {
            get { return _overrideSprite ?? m_Sprite; }
            set { _overrideSprite = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}
