// Stand-in for the Unity engine: the frame loop, Time and Input. Host is what the engine does on its
// own; the example and the tests call it to load the scene, hand in input and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static List<GameObject> objects = new List<GameObject>();
        /// <summary>The scene that a script asked for with Application.LoadLevel, and whether it quit.</summary>
        public static string sceneAsked;
        public static bool quit;
        static List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

        /// <summary>A new run: no scene, no kept objects, no saved prefs, the clock at 0.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToArray()) Object.Destroy(o);
            PlayerPrefs.values.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            quit = false;
            LoadScene("", 0);
        }

        /// <summary>Unloads the scene, keeping the objects marked DontDestroyOnLoad.</summary>
        public static void LoadScene(string name, int index)
        {
            foreach (GameObject o in objects.ToArray()) if (!o.kept) Object.Destroy(o);
            Application.loadedLevelName = name;
            Application.loadedLevel = index;
            sceneAsked = null;
        }

        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            return go;
        }

        /// <summary>Input for the next frame: one touch at a screen point, or a left click.</summary>
        public static void Touch(float x, float y, TouchPhase phase)
        {
            Input.touches = new[] { new Touch { position = new Vector2(x, y), phase = phase } };
        }

        public static void Click(float x, float y)
        {
            Input.mouseDown = true;
            Input.mousePosition = new Vector3(x, y);
        }

        /// <summary>One frame: Start before a behaviour's first Update, Update, then coroutines.</summary>
        public static void Frame(float step = 1 / 60f)
        {
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (GameObject o in objects.ToArray())
            {
                foreach (Component c in o.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || !b || !o.activeInHierarchy) continue;
                    if (!b.started)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
                    Call(b, "Update");
                }
            }
            foreach (var r in routines.ToArray())
            {
                routines.Remove(r);
                if (r.owner && Time.time < r.until) routines.Add(r);
                else if (r.owner) Resume(r.owner, r.routine);
            }
            Input.touches = new Touch[0];
            Input.mouseDown = false;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Call(object o, string method)
        {
            MethodInfo m = o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            m?.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
    }
}
