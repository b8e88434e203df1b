// Stand-in for the Unity engine (the player loop: messages, coroutines, cloning, destroying, scenes): plain working replacement, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Action> s_nextFrame = new List<Action>();
        internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        internal static string s_level = "";
        internal static string s_pendingLevel;
        internal static bool s_loading;
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>Calls the parameterless method of that name (any access, declared here or in a base class).</summary>
        internal static object Send(object target, string name)
        {
            Type type = target.GetType();
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_methods[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        /// <summary>Brings a behaviour's Awake, OnEnable and OnDisable up to date with its object's state.</summary>
        internal static void Sync(MonoBehaviour b)
        {
            if (s_loading || b.m_destroyed || b.m_go.m_template)
            {
                return;
            }
            bool bActive = b.m_go.activeInHierarchy;
            if (bActive && !b.m_awake)
            {
                b.m_awake = true;
                Send(b, "Awake");
                bActive = b.m_go.activeInHierarchy && !b.m_destroyed;
            }
            bool bOn = bActive && b.enabled;
            if (bOn != b.m_on)
            {
                b.m_on = bOn;
                Send(b, bOn ? "OnEnable" : "OnDisable");
            }
            if (!bActive)
            {
                b.StopAllCoroutines();
            }
        }

        internal static void SyncTree(Transform t)
        {
            foreach (Component c in t.m_go.m_components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Sync((MonoBehaviour)c);
                }
            }
            foreach (Transform child in t.m_children.ToArray())
            {
                SyncTree(child);
            }
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_components)
                    {
                        if (c is MonoBehaviour)
                        {
                            list.Add((MonoBehaviour)c);
                        }
                    }
                }
            }
            return list;
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.m_on && b.m_started)
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>Runs a coroutine until its next yield; a yielded IEnumerator runs nested.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.m_done)
            {
                IEnumerator e = c.m_stack.Peek();
                bool bMore;
                try
                {
                    bMore = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    c.m_done = true;
                    return;
                }
                if (!bMore)
                {
                    c.m_stack.Pop();
                    c.m_done = c.m_stack.Count == 0;
                    continue;
                }
                if (e.Current is IEnumerator)
                {
                    c.m_stack.Push((IEnumerator)e.Current);
                    continue;
                }
                c.m_wait = e.Current;
                c.m_frame = Time.frameCount;
                if (c.m_wait is WaitForSeconds)
                {
                    c.m_until = Time.time + ((WaitForSeconds)c.m_wait).m_seconds;
                }
                return;
            }
        }

        internal static void RunCoroutines(bool bEndOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done)
                {
                    continue;
                }
                if (c.m_owner == null || !c.m_owner.m_go.activeInHierarchy)
                {
                    c.m_done = true;
                    continue;
                }
                object w = c.m_wait;
                bool bReady;
                if (w is WaitForEndOfFrame || bEndOfFrame)
                {
                    bReady = bEndOfFrame && w is WaitForEndOfFrame;
                }
                else if (c.m_frame >= Time.frameCount)
                {
                    bReady = false;
                }
                else if (w is WaitForSeconds)
                {
                    bReady = Time.time >= c.m_until;
                }
                else if (w is Coroutine)
                {
                    bReady = ((Coroutine)w).m_done;
                }
                else
                {
                    bReady = !(w is WWW) || ((WWW)w).isDone;
                }
                if (bReady)
                {
                    Step(c);
                }
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void DestroyDue()
        {
            KeyValuePair<Object, float>[] due = s_destroy.FindAll(p => p.Value <= Time.time).ToArray();
            s_destroy.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
            {
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null)
            {
                return;
            }
            if (o is GameObject)
            {
                Transform t = ((GameObject)o).transform;
                if (t.m_parent != null)
                {
                    t.m_parent.m_children.Remove(t);
                }
                DestroyTree(t);
            }
            else if (o is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            }
            else if (o is Component)
            {
                DestroyComponent((Component)o);
                ((Component)o).m_go.m_components.Remove((Component)o);
            }
            else
            {
                o.m_destroyed = true;
            }
        }

        static void DestroyTree(Transform t)
        {
            foreach (Component c in t.m_go.m_components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in t.m_children.ToArray())
            {
                DestroyTree(child);
            }
            t.m_go.m_destroyed = true;
            s_objects.Remove(t.m_go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                if (b.m_on)
                {
                    b.m_on = false;
                    Send(b, "OnDisable");
                }
                if (b.m_awake)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.m_destroyed = true;
        }

        /// <summary>Destroys the scene (objects kept by DontDestroyOnLoad stay), builds the named one, then wakes it.</summary>
        internal static void LoadScene(string name)
        {
            Action build;
            if (!s_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
                return;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.transform.m_parent == null && !go.m_keep)
                {
                    DestroyNow(go);
                }
            }
            HashSet<GameObject> old = new HashSet<GameObject>(s_objects);
            s_level = name;
            s_loading = true;
            try
            {
                build();
            }
            finally
            {
                s_loading = false;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!old.Contains(go))
                {
                    SyncTree(go.transform);
                }
            }
        }

        /// <summary>
        /// Clones an object, or a whole hierarchy for a GameObject or Component, copying the fields
        /// Unity would serialize; references into the source hierarchy point at the clone's counterparts.
        /// </summary>
        internal static T Clone<T>(T original, bool bPlace, Vector3 pos, Quaternion rot) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? ((object)original is Component ? ((Component)(object)original).m_go : null);
            if (src == null)
            {
                Object o = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = o;
                CopyFields(original, o, map);
                o.name = original.name + "(Clone)";
                return (T)o;
            }
            GameObject root = CloneTree(src, map);
            foreach (KeyValuePair<object, object> p in map)
            {
                if (p.Key is Component)
                {
                    CopyFields(p.Key, p.Value, map);
                }
            }
            root.name = src.name + "(Clone)";
            if (bPlace)
            {
                root.transform.m_localPosition = pos;
                root.transform.m_localRotation = rot;
            }
            SyncTree(root.transform);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_active = src.m_active;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            foreach (Component c in src.m_components)
            {
                Component d;
                if (c is Transform)
                {
                    d = dst.transform;
                }
                else
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.m_go = dst;
                    dst.m_components.Add(d);
                }
                map[c] = d;
            }
            foreach (Transform child in src.transform.m_children)
            {
                Transform t = CloneTree(child.m_go, map).transform;
                t.m_parent = dst.transform;
                dst.transform.m_children.Add(t);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType) && Serializable(f.FieldType))
                    {
                        f.SetValue(dst, Copy(f.GetValue(src), map));
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            // Every value type passes. Unity copies only primitives, enums, its own structs and
            // structs marked Serializable, so a clone here can keep struct fields that Unity would
            // reset.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
                || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            object r;
            // A null field holding a plain serializable class stays null in the clone. Unity's
            // serializer gives such a field a new default instance instead.
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object)
            {
                return map.TryGetValue(v, out r) ? r : v;
            }
            Delegate d = v as Delegate;
            if (d != null)
            {
                return d.Target != null && map.TryGetValue(d.Target, out r) ? Delegate.CreateDelegate(d.GetType(), r, d.Method) : d;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(Copy(a.GetValue(i), map), i);
                }
                return n;
            }
            r = Activator.CreateInstance(v.GetType(), true);
            if (v is IList)
            {
                foreach (object e in (IList)v)
                {
                    ((IList)r).Add(Copy(e, map));
                }
                return r;
            }
            CopyFields(v, r, map);
            return r;
        }
    }
}
