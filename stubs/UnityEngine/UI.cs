// Stand-in for the Unity engine's events and UI (UnityEngine.Events, UnityEngine.UI): listeners,
// Text, Image (fillAmount clamped to 0..1), RawImage, Button, Toggle, Slider and InputField.
// Setting a new slider or toggle value invokes onValueChanged, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Persistent listeners stand for the scene's inspector wiring and survive RemoveAllListeners;
    /// an exception in a listener is logged and the others still run.
    /// </summary>
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        readonly List<TAction> persistent = new List<TAction>();
        readonly List<TAction> runtime = new List<TAction>();

        public void AddListener(TAction call) => runtime.Add(call);
        public void RemoveListener(TAction call) => runtime.Remove(call);
        public void RemoveAllListeners() => runtime.Clear();
        public void AddPersistentListener(TAction call) => persistent.Add(call);

        protected void InvokeAll(Action<TAction> call)
        {
            var all = new List<TAction>(persistent);
            all.AddRange(runtime);
            foreach (TAction listener in all)
            {
                try { call(listener); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() => InvokeAll(a => a());
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => InvokeAll(a => a(arg0));
    }
}

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        /// <summary>Clamped to 0..1, as Unity does.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        bool on;
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue leaves the current value unclamped here, so it can sit
        /// outside the new range; Unity's Slider clamps the value into the new range when either
        /// bound changes.
        /// </summary>
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        float current;
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
