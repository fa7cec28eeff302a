// Stand-in for Unity's player loop (engine): the frame step, thread-safe posting, input feeding and a full reset.
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, frames advance only when the caller runs Step or RunFor. Each step advances
    /// Time and runs only the posted actions queued before it began. It then calls Start on newly
    /// live behaviours, then Update, then resumes coroutines. Reset clears every object and all
    /// static state.
    /// </summary>
    public static class Host
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        public static event Action Resetting;

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            Time.frameCount++;
            Input.BeginFrame();
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            var behaviours = Component.all.OfType<MonoBehaviour>().ToList();
            foreach (var mb in behaviours)
                if (!mb.started && mb.live)
                {
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            foreach (var mb in behaviours)
                if (mb.started && mb.live) Messages.Call(mb, "Update");
            Coroutines.ResumeAll();
            Input.EndFrame();
        }

        public static void RunFor(float seconds, float deltaTime = 1f / 30f)
        {
            for (int i = (int)Math.Ceiling(seconds / deltaTime - 1e-4); i > 0; i--) Step(deltaTime);
        }

        public static void Post(Action action) => posted.Enqueue(action);

        public static void Reset()
        {
            for (int pass = 0; pass < 10 && GameObject.all.Count > 0; pass++)
                foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToList()) go.DestroyTree();
            GameObject.all.Clear();
            Component.all.Clear();
            Coroutines.running.Clear();
            PlayerPrefs.DeleteAll();
            Resources.Clear();
            posted.Clear();
            Input.Clear();
            Time.now = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Resetting?.Invoke();
        }

        public static void PressKey(KeyCode key) => Input.pendingDowns.Add(key);
        public static void SetMouseButton(int button, bool held) => Input.mouseHeld[button] = held;
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;

        public static void MouseDown(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (var mb in target.components.OfType<MonoBehaviour>().ToList()) Messages.Call(mb, "OnMouseDown");
        }
    }
}
