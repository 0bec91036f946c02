// Part of the engine's stand-in (UnityEngine): Input, fed by the host's typed keys and mouse; no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity's numbering (the host names keys by these names).
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Keys and buttons are sampled once a frame, at HostBeginFrame: what the host held or pressed
        // since the last frame is "down" this frame, and what was down last frame and no longer is,
        // is "up". A press (HostPressKey, or a button put down and up between two frames) counts as
        // down for exactly one frame.
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Tapped = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Now = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Before = new HashSet<KeyCode>();

        static readonly bool[] s_MouseHeld = new bool[3];
        static readonly bool[] s_MouseTapped = new bool[3];
        static bool[] s_MouseNow = new bool[3];
        static bool[] s_MouseBefore = new bool[3];

        static Vector3 s_MouseTarget;
        static Vector3 s_MousePosition;
        static Vector3 s_MouseDelta;

        static readonly Dictionary<string, float> s_AxisPending = new Dictionary<string, float>();
        static Dictionary<string, float> s_AxisNow = new Dictionary<string, float>();

        public static void HostBeginFrame()
        {
            HashSet<KeyCode> swap = s_Before;
            s_Before = s_Now;
            s_Now = swap;
            s_Now.Clear();
            s_Now.UnionWith(s_Held);
            s_Now.UnionWith(s_Tapped);
            s_Tapped.Clear();

            bool[] mswap = s_MouseBefore;
            s_MouseBefore = s_MouseNow;
            s_MouseNow = mswap;
            for (int i = 0; i < 3; i++)
            {
                s_MouseNow[i] = s_MouseHeld[i] || s_MouseTapped[i];
                s_MouseTapped[i] = false;
            }

            s_MouseDelta = s_MouseTarget - s_MousePosition;
            s_MousePosition = s_MouseTarget;

            s_AxisNow = new Dictionary<string, float>(s_AxisPending);
            s_AxisPending.Clear();
        }

        public static void HostPressKey(KeyCode key) { s_Tapped.Add(key); }

        public static void HostHoldKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_Held.Add(key);
                s_Tapped.Add(key);
            }
            else
            {
                s_Held.Remove(key);
            }
        }

        // button 0..2 is put down or up at pos; any other button only moves the mouse.
        public static void HostSetMouse(Vector3 pos, int button, bool down)
        {
            s_MouseTarget = pos;
            if (button < 0 || button > 2) return;
            s_MouseHeld[button] = down;
            if (down) s_MouseTapped[button] = true;
        }

        // Host side (not in CONTRACTS.md): an axis value (e.g. "Mouse ScrollWheel") for the next frame only.
        public static void HostSetAxis(string axisName, float value) { s_AxisPending[axisName] = value; }

        public static bool GetKey(KeyCode key) { return s_Now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Now.Contains(key) && !s_Before.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Now.Contains(key) && s_Before.Contains(key); }

        public static bool GetMouseButton(int button) { return ValidButton(button) && s_MouseNow[button]; }
        public static bool GetMouseButtonDown(int button) { return ValidButton(button) && s_MouseNow[button] && !s_MouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return ValidButton(button) && !s_MouseNow[button] && s_MouseBefore[button]; }

        static bool ValidButton(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return button < 3;
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static float GetAxis(string axisName)
        {
            float v;
            if (s_AxisNow.TryGetValue(axisName, out v)) return v;
            switch (axisName)
            {
                case "Horizontal":
                    return KeyAxis(KeyCode.RightArrow, KeyCode.D) - KeyAxis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return KeyAxis(KeyCode.UpArrow, KeyCode.W) - KeyAxis(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X":
                    return s_MouseDelta.x * 0.1f;
                case "Mouse Y":
                    return s_MouseDelta.y * 0.1f;
                case "Mouse ScrollWheel":
                    return 0f;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float KeyAxis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }
}
