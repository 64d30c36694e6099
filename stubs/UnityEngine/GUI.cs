// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle, GUISkin):
// each OnGUI pass records its labels and buttons; a button the player clicked returns true once.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
        }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
    }

    public static class GUI
    {
        internal static readonly List<string> Labels = new List<string>();
        internal static readonly List<string> Buttons = new List<string>();
        private static readonly List<string> PassLabels = new List<string>();
        private static readonly List<string> PassButtons = new List<string>();
        private static string _clicked;

        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>
        /// Position and style are ignored and nothing is drawn; the button is only recorded by its
        /// text, while Unity draws it in that rect with that style.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return DrawButton(text);
        }

        internal static void DrawLabel(string text)
        {
            PassLabels.Add(text);
        }

        internal static bool DrawButton(string text)
        {
            PassButtons.Add(text);
            if (_clicked != text)
            {
                return false;
            }
            _clicked = null;
            return true;
        }

        internal static bool QueueClick(string text)
        {
            _clicked = text;
            return Buttons.Contains(text);
        }

        internal static void BeginPass()
        {
            PassLabels.Clear();
            PassButtons.Clear();
        }

        /// <summary>The pass's drawing becomes what the player sees; a click on no drawn button is dropped.</summary>
        internal static void EndPass()
        {
            Labels.Clear();
            Labels.AddRange(PassLabels);
            Buttons.Clear();
            Buttons.AddRange(PassButtons);
            _clicked = null;
        }

        internal static void Reset()
        {
            BeginPass();
            EndPass();
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
            GUI.DrawLabel(text);
        }

        public static bool Button(string text)
        {
            return GUI.DrawButton(text);
        }
    }
}
