// A plain stand-in for the Unity engine, not Unity itself: only the members that the game's
// scripts in src/, host/ and tests/ call, written from those callers, so that the scripts build
// and run outside the editor. This file holds the objects: Object, GameObject, Component,
// Transform and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = (object)a == null || a.destroyed;
            bool bGone = (object)b == null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies a GameObject with its components and children; a reference inside the original
        /// that points at a part of it points at the same part of the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = ((GameObject)original).Copy(map);
            foreach (Object made in map.Values)
            {
                for (Type type = made.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(made) is Object value && map.TryGetValue(value, out Object inCopy))
                        {
                            field.SetValue(made, inCopy);
                        }
                    }
                }
            }
            copy.transform.position = position;
            return copy;
        }

        /// <summary>
        /// Removes the object, with its components and children, at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.toDestroy.Add((obj, Time.time + t));
        }

        /// <summary>
        /// The components of that type on active objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.all)
            {
                if (go.activeInHierarchy) found.AddRange(go.components.FindAll(c => c is T).ConvertAll(c => (T)c));
            }
            return found.ToArray();
        }

        internal virtual void Remove()
        {
            destroyed = true;
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public void SetActive(bool value)
        {
            _active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(c => c is T);
        }

        public void SendMessage(string methodName)
        {
            Send(methodName, new object[0]);
        }

        public void SendMessage(string methodName, object value)
        {
            Send(methodName, new[] { value });
        }

        // Calls the method of that name, public or not, on each component; one that no component
        // takes is an error.
        private void Send(string methodName, object[] args)
        {
            bool taken = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
                    taken = true;
                }
            }
            if (!taken)
            {
                throw new MissingMethodException("No component of " + name + " takes the message " + methodName);
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name);
            copy._active = _active;
            copy.transform.position = transform.position;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                var made = (Component)c.Clone();
                made.gameObject = copy;
                if (made is MonoBehaviour b) b.started = false;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(map).transform.parent = copy.transform;
            }
            return copy;
        }

        internal override void Remove()
        {
            base.Remove();
            all.Remove(this);
            foreach (Component c in components) c.Remove();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove();
            transform.parent = null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    /// <summary>
    /// Position is kept in world space; the parent only places the object in the hierarchy.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if ((object)_parent != null) _parent.children.Remove(this);
                _parent = value;
                if ((object)value != null) value.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; Engine.Frame resumes it when it is due.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this, body = routine });
        }
    }
}
