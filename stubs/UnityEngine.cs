// Plain stand-in for the Unity engine: only what the plug-in and its host touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Time
    {
        // The host advances it by one frame's time each frame.
        public static float unscaledTime;
    }

    public static class Input
    {
        // Keys that went down this frame; the host fills it before Update and clears it after.
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public static class GUI
    {
        // Renderer stand-in: the text drawn this frame, which the host shows and then clears.
        public static readonly List<string> Drawn = new List<string>();

        public static void Label(Rect position, string text)
        {
            Drawn.Add(text);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image
    {
        public float fillAmount;
    }
}
