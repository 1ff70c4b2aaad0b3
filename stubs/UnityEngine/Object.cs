// Stand-in for the Unity engine: objects, game objects, components and behaviours, written from
// the scripts' calls. The scene is Host.objects; a prefab is an object kept out of it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // As in Unity, a destroyed object equals null and converts to false.
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>Clones a GameObject and each of its components into the scene.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            // The clone keeps the original's name, whereas Unity appends "(Clone)" to it.
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                Component copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Component c in clone.components.ToArray()) Host.Call(c, "Awake");
            return clone;
        }

        public static void Destroy(Object o)
        {
            // The object counts as destroyed at once, while Unity delays destruction until after
            // the current Update loop.
            o.destroyed = true;
            if (o is GameObject go)
            {
                Host.objects.Remove(go);
                foreach (Component c in go.components) c.destroyed = true;
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
        }

        /// <summary>
        /// Only a GameObject is accepted here, since the cast throws for a component, while Unity
        /// keeps a component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { ((GameObject)o).kept = true; }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool kept;
        bool _active = true;

        /// <summary>A new object is in the scene, as in Unity.</summary>
        public GameObject(string name)
        {
            this.name = name;
            // The transform is not put in components, so GetComponent<Transform>() returns null in
            // this stub, unlike Unity.
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { _active = value; }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Host.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T t) return t;
            return null;
        }

        public static GameObject Find(string name)
        {
            return Host.objects.Find(o => o.activeInHierarchy && o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.objects.FindAll(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the coroutine to its first yield now; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) { Host.Resume(this, routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
