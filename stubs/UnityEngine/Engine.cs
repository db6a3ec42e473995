// A plain stand-in for the Unity engine, not Unity itself (see Object.cs). This file holds what
// the editor's player loop does: frames on game time, coroutines, input and the end-of-frame
// removal of destroyed objects. host/ drives it through Engine, Input and GUI.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float dueAt;
        }

        internal static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        private static readonly List<Routine> routines = new List<Routine>();

        /// <summary>
        /// One frame: Start once and then Update on each active component, the coroutines that are
        /// due, OnGUI, then the objects whose removal is due.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            GUI.shown.Clear();
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
                Call(b, "Update");
            }
            foreach (Routine r in routines.ToArray())
            {
                if (r.dueAt <= Time.time) Resume(r);
            }
            foreach (MonoBehaviour b in behaviours) Call(b, "OnGUI");
            foreach (var entry in toDestroy.ToArray())
            {
                if (entry.at > Time.time) continue;
                toDestroy.Remove(entry);
                if (!entry.obj.destroyed) entry.obj.Remove();
            }
            Input.EndFrame();
            GUI.EndFrame();
        }

        /// <summary>
        /// Plays frames until that much game time has passed.
        /// </summary>
        public static void Play(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end - Time.deltaTime / 2; ) Frame();
        }

        /// <summary>
        /// Removes every object, routine and pending input, as loading an empty scene would.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject go in GameObject.all.ToArray()) go.Remove();
            routines.Clear();
            toDestroy.Clear();
            Input.EndFrame();
            Input.ReleaseMouse();
            GUI.EndFrame();
        }

        internal static void Resume(Routine r)
        {
            if (r.owner.destroyed || !r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.dueAt = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime);
            if (!routines.Contains(r)) routines.Add(r);
        }

        private static void Call(MonoBehaviour b, string methodName)
        {
            if (b.destroyed) return;
            MethodInfo method = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
            if (method != null) method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode { UpArrow, DownArrow, RightArrow, LeftArrow }

    /// <summary>
    /// Answers from what the host set for the frame: a key or the mouse button pressed in it, the
    /// button held, and where the mouse is.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool buttonDown;
        private static bool button;

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int which)
        {
            return which == 0 && buttonDown;
        }

        public static bool GetMouseButton(int which)
        {
            return which == 0 && button;
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void PressMouse(Vector3 at)
        {
            mousePosition = at;
            buttonDown = true;
            button = true;
        }

        public static void ReleaseMouse()
        {
            button = false;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonDown = false;
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Draws nothing; it keeps the labels of the boxes and buttons shown in the frame, and answers
    /// a click on a button or typing into a field that the host made for the frame.
    /// </summary>
    public static class GUI
    {
        public static GUISkin skin;
        public static readonly List<string> shown = new List<string>();
        private static string clicked;
        private static string typed;

        public static void Box(Rect position, string text)
        {
            shown.Add(text);
        }

        public static bool Button(Rect position, string text)
        {
            shown.Add(text);
            return text == clicked;
        }

        public static string TextField(Rect position, string text)
        {
            return typed ?? text;
        }

        public static void Click(string label)
        {
            clicked = label;
        }

        public static void Type(string text)
        {
            typed = text;
        }

        internal static void EndFrame()
        {
            clicked = null;
            typed = null;
        }
    }

    public class GUISkin : Object
    {
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
    }
}
