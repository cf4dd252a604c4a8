// Stand-in for UnityEngine.Events and UnityEngine.UI: events, graphics (a blank Graphic is
// white), Text, Image, Button, Toggle with its group, Slider, CanvasScaler, layout helpers that
// answer from text metrics or the rect, and the mesh helper that CircleImage fills.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform.rect;
            foreach (var p in new[] { new Vector2(r.x, r.y), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y + r.height), new Vector2(r.x + r.width, r.y) })
                vh.AddVert(new UIVertex { position = p, color = color });
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        Sprite overridden;
        public Sprite overrideSprite { get { return overridden ?? sprite; } set { overridden = value; } }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; } = new Font();
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff { get; set; }
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        ToggleGroup toggleGroup;
        bool on;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                toggleGroup?.toggles.Add(this);
            }
        }

        /// <summary>Fires only on a change; with a group the others are turned off first.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                // allowSwitchOff is never read here: in Unity a group that forbids switching off
                // keeps its last toggle on, while this stub lets isOn go false with no toggle of
                // the group left on.
                if (on && toggleGroup != null)
                    foreach (var other in toggleGroup.toggles.Where(t => t != this && t.isOn).ToList()) other.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        float current;
        /// <summary>
        /// Values are clamped to 0 to 1 in this stub; Unity clamps to the slider's minValue and
        /// maxValue, which this stub does not have.
        /// </summary>
        public float value { get { return current; } set { current = float.IsNaN(value) ? value : Math.Clamp(value, 0, 1); } }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which rebuilds the layout under the given root
        /// immediately.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    /// <summary>Sizes from the text metrics of a Text, else from the rect.</summary>
    public static class LayoutUtility
    {
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            var text = rect.gameObject.GetComponents<Text>().FirstOrDefault();
            if (text == null) return axis == 0 ? rect.rect.width : rect.rect.height;
            var lines = (text.text ?? "").Split('\n');
            if (axis == 1) return lines.Length * text.fontSize;
            return lines.Max(l => l.Sum(ch => { text.font.GetCharacterInfo(ch, out var info, text.fontSize); return info.advance; }));
        }

        public static float GetMinSize(RectTransform rect, int axis)
        {
            return rect.gameObject.GetComponents<Text>().Any() ? 0 : GetPreferredSize(rect, axis);
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount { get { return vertices.Count; } }
        public int currentIndexCount { get { return indices.Count; } }
        public void Clear() { vertices.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) { vertices.Add(v); }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }
}
