// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Transform, MonoBehaviour, coroutines): plain working replacement, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool bANull = (object)a == null || a.m_destroyed;
            bool bBNull = (object)b == null || b.m_destroyed;
            return bANull || bBNull ? bANull && bBNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && m_destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, true, position, rotation);
        }

        /// <summary>Destroys at the end of the frame, or once t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj != null)
            {
                Engine.s_destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_go : null);
            if (go != null)
            {
                Transform t = go.transform;
                // Climbs to the hierarchy's root and keeps that root, even when called on a child.
                // Unity acts only on root objects (or their components) and warns otherwise.
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                t.m_go.m_keep = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_template;
        internal bool m_keep;

        public string tag { get; set; }
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            // Every object gets a RectTransform, where Unity gives scene objects a plain
            // Transform. Code that tests for a RectTransform finds one on any object here.
            Transform t = new RectTransform();
            t.m_go = this;
            m_components.Add(t);
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.m_parent;
                return m_active && !m_template && !m_destroyed && (p == null || p.m_go.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_active != value)
            {
                m_active = value;
                Engine.SyncTree(transform);
            }
        }

        public static GameObject Find(string name)
        {
            // Names are compared whole, so a '/' path does not walk the hierarchy the way Unity's
            // GameObject.Find does.
            return Engine.s_objects.Find(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_type) == null)
                {
                    AddComponent(r.m_type);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_components.Add(c);
            if (c is MonoBehaviour)
            {
                Engine.Sync((MonoBehaviour)c);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool bInactive, List<T> list)
        {
            if (bInactive || t.m_go.activeInHierarchy)
            {
                list.AddRange(t.m_go.GetComponents<T>());
            }
            foreach (Transform c in t.m_children)
            {
                Collect(c, bInactive, list);
            }
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                // Inactive objects are searched too. Unity's GetComponentInParent skips inactive
                // objects unless asked to include them.
                T c = t.m_go.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go.transform; } }
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
        public override string name { get { return m_go.name; } set { m_go.name = value; } }

        public Component GetComponent(Type type) { return m_go.GetComponent(type); }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
    }

    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_localPosition;
        [SerializeField] internal Quaternion m_localRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition);
            return new Vector3(v.x / m_localScale.x, v.y / m_localScale.y, v.z / m_localScale.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
            {
                m_localRotation = m_localRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Engine.SyncTree(this);
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }
    }

    /// <summary>Every object's transform is one, so UI and scene objects share a single kind.</summary>
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_sizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                if (this is MonoBehaviour)
                {
                    Engine.Sync((MonoBehaviour)this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake;
        internal bool m_on;
        internal bool m_started;

        /// <summary>Runs the routine up to its first yield now; the rest follows in the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_owner = this;
            c.m_stack.Push(routine);
            Engine.s_coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Engine.Send(this, methodName));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.s_coroutines)
            {
                if (ReferenceEquals(c.m_owner, this))
                {
                    c.m_done = true;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T o = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Send(o, "Awake");
            Engine.Send(o, "OnEnable");
            return o;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_until;
        internal int m_frame;
        internal bool m_done;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Fixed values: every operation counts as finished and fully loaded from the start,
        /// whereas Unity reports the real state of the load.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1; } }
    }
}
