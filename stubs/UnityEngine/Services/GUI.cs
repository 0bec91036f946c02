// Part of the engine's stand-in (UnityEngine): the immediate-mode GUI (GUI, GUILayout and their
// style types). Nothing is drawn; a button returns true in the OnGUI pass after the host pressed it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin : ScriptableObject
    {
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        static readonly List<string> s_Pending = new List<string>();
        static readonly List<string> s_Armed = new List<string>();
        static readonly List<string> s_Drawing = new List<string>();

        // Host side (not in CONTRACTS.md): the texts the last finished OnGUI pass showed (buttons,
        // labels, boxes, fields), in order.
        public static readonly List<string> HostDrawnTexts = new List<string>();

        public static void HostPressButton(string label) { s_Pending.Add(label); }

        public static void HostBeginOnGUI()
        {
            s_Armed.Clear();
            s_Armed.AddRange(s_Pending);
            s_Pending.Clear();
            s_Drawing.Clear();
        }

        // A press that no button of the pass took is dropped.
        public static void HostEndOnGUI()
        {
            s_Armed.Clear();
            HostDrawnTexts.Clear();
            HostDrawnTexts.AddRange(s_Drawing);
            s_Drawing.Clear();
        }

        internal static void Shown(string text) { s_Drawing.Add(text ?? ""); }

        // The host types a label without its outer spaces.
        internal static bool Pressed(string text)
        {
            Shown(text);
            return s_Armed.Remove((text ?? "").Trim());
        }

        public static bool Button(Rect position, string text) { return Pressed(text); }
        public static void Label(Rect position, string text) { Shown(text); }
        public static void Box(Rect position, string text) { Shown(text); }
        // A press on a toggle's label flips it.
        public static bool Toggle(Rect position, bool value, string text) { return Pressed(text) ? !value : value; }
        public static string TextField(Rect position, string text) { Shown(text); return text; }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Shown(text); }
    }
}
