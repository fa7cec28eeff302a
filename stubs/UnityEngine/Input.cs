// Stand-in for Unity's UnityEngine.Input and KeyCode (engine): the state the host feeds in through Host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A key pressed through Host counts as down for the next frame only. Unlike Unity, GetAxis
    /// returns the value last set, with no smoothing, and an unknown axis gives 0 instead of an
    /// error.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingDowns = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> downs = new HashSet<KeyCode>();
        internal static readonly Dictionary<int, bool> mouseHeld = new Dictionary<int, bool>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => downs.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld.TryGetValue(button, out var held) && held;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        internal static void BeginFrame()
        {
            downs.UnionWith(pendingDowns);
            pendingDowns.Clear();
        }

        internal static void EndFrame() => downs.Clear();

        internal static void Clear()
        {
            pendingDowns.Clear();
            downs.Clear();
            mouseHeld.Clear();
            axes.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftBracket = 91, Backslash = 92, RightBracket = 93,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }
}
