// Stand-in for UnityEngine.UI and UnityEngine.Events: Text, Image, Button, Toggle and ScrollRect
// keep their state, and their events call listeners as Unity's do. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events call a copy of their listener list, so a listener added or removed during an Invoke
    /// counts from the next call; clones get fresh, empty events.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void RemoveListener(UnityAction a) => listeners.Remove(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) => listeners.Add(a);
        public void RemoveListener(UnityAction<T> a) => listeners.Remove(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        /// <summary>Sizes the rect to the sprite, as Unity does.</summary>
        public void SetNativeSize() { if (sprite && rectTransform != null) rectTransform.sizeDelta = sprite.size; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IClonePart
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
        /// <summary>A tap: only an interactable, active button reacts.</summary>
        public void Click() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
        void IClonePart.AfterClone(GameObject go) => onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable, IClonePart
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();
        /// <summary>
        /// Setting group here does not register the toggle, unlike Unity, whose setter registers
        /// it; only Register lets a group turn this toggle off.
        /// </summary>
        public ToggleGroup group { get; set; }
        bool _isOn;
        /// <summary>Listeners run only when the value really changes; a group turns the others off.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                if (value && group != null) group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
        void IClonePart.AfterClone(GameObject go) => onValueChanged = new ToggleEvent();
    }

    public class ToggleGroup : Behaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public void Register(Toggle t) { toggles.Add(t); t.group = this; }
        internal void TurnOthersOff(Toggle on) { foreach (var t in toggles) if (t != on) t.isOn = false; }
    }

    public class ScrollRect : Behaviour, IClonePart
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged { get; private set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        Vector2 _normalizedPosition;
        public Vector2 normalizedPosition
        {
            get => _normalizedPosition;
            set { if (_normalizedPosition == value) return; _normalizedPosition = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition = new Vector2(value, normalizedPosition.y); }
        void IClonePart.AfterClone(GameObject go) => onValueChanged = new ScrollRectEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    /// <summary>Scene loads unload the current objects and run the scene builder registered for the name.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        public static readonly List<string> Loaded = new List<string>();
        static Scene active;
        public static void Register(string name, Action build) => builders[name] = build;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string name)
        {
            // Unity loads at the end of the frame, after the caller's Update has finished.
            Engine.AtEndOfFrame(() =>
            {
                Loaded.Add(name);
                active = new Scene { name = name };
                Engine.UnloadScene();
                // A name with no registered builder still unloads the current objects and is
                // recorded as loaded, unlike Unity, which logs an error and loads nothing.
                if (builders.TryGetValue(name, out var build)) build();
            });
        }
    }
}
