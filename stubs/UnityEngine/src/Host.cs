// Not Unity's: the stand-in's own host API, with which a start plays the Unity host's part (scenes, assets, frame loop, input).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>build makes the scene's objects when it loads; they wake (Awake, OnEnable) after build returns.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.s_scenes[name] = build;
        }

        /// <summary>
        /// Registers what Resources.Load(path) gives. A GameObject becomes a prefab: a template that
        /// is never updated or woken and that scene loads leave alone; build its root inactive so
        /// nothing runs on it. Its clones come out active.
        /// </summary>
        public static void RegisterAsset(string path, Object asset)
        {
            Engine.s_assets[path] = asset;
            GameObject go = asset as GameObject;
            if (go != null)
            {
                MarkTemplate(go.transform);
                go.m_active = true;
            }
        }

        static void MarkTemplate(Transform t)
        {
            t.m_go.m_template = true;
            Engine.s_objects.Remove(t.m_go);
            foreach (Transform c in t.m_children)
            {
                MarkTemplate(c);
            }
        }

        /// <summary>Loads the scene now.</summary>
        public static void LoadScene(string name)
        {
            Engine.LoadScene(name);
        }

        /// <summary>
        /// One frame of dt seconds: Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame
        /// coroutines, due destroys, then a level load asked for by Application.LoadLevel.
        /// </summary>
        public static void RunFrame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.NewFrame();
            Action[] actions = Engine.s_nextFrame.ToArray();
            Engine.s_nextFrame.Clear();
            foreach (Action a in actions)
            {
                a();
            }
            foreach (MonoBehaviour b in Engine.Behaviours())
            {
                if (b.m_on && !b.m_started)
                {
                    b.m_started = true;
                    System.Collections.IEnumerator e = Engine.Send(b, "Start") as System.Collections.IEnumerator;
                    if (e != null)
                    {
                        b.StartCoroutine(e);
                    }
                }
            }
            Engine.Broadcast("FixedUpdate");
            Engine.Broadcast("Update");
            Engine.RunCoroutines(false);
            Engine.Broadcast("LateUpdate");
            Engine.RunCoroutines(true);
            Engine.DestroyDue();
            if (Engine.s_pendingLevel != null)
            {
                string level = Engine.s_pendingLevel;
                Engine.s_pendingLevel = null;
                Engine.LoadScene(level);
            }
        }

        public static void SetKey(KeyCode key, bool down) { Input.Set((int)key, down); }
        public static void SetMouseButton(int button, bool down) { Input.Set(-1 - button, down); }
        public static void SetMousePosition(Vector2 position) { Input.mousePosition = position; }
        public static void SetAxis(string name, float value) { Input.s_axes[name] = value; }

        /// <summary>The first active scene object of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>The active scene objects, each root followed by its children; read their components with GetComponents&lt;Component&gt;().</summary>
        public static List<GameObject> ActiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (go.transform.m_parent == null)
                {
                    AddActive(go.transform, list);
                }
            }
            return list;
        }

        static void AddActive(Transform t, List<GameObject> list)
        {
            if (t.m_go.activeInHierarchy)
            {
                list.Add(t.m_go);
                foreach (Transform c in t.m_children)
                {
                    AddActive(c, list);
                }
            }
        }

        /// <summary>Mouse button 0 goes down at pos: pointer enter and down handlers, then OnMouseDown. False when no such active object.</summary>
        public static bool PointerDown(string name, Vector2 pos)
        {
            GameObject go = Pointer(name, pos);
            if (go == null)
            {
                return false;
            }
            Input.Set(-1, true);
            Dispatch<IPointerEnterHandler>(go, pos, (h, e) => h.OnPointerEnter(e));
            Dispatch<IPointerDownHandler>(go, pos, (h, e) => h.OnPointerDown(e));
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                Engine.Send(b, "OnMouseDown");
            }
            return true;
        }

        public static bool Drag(string name, Vector2 pos)
        {
            GameObject go = Pointer(name, pos);
            if (go != null)
            {
                Dispatch<IDragHandler>(go, pos, (h, e) => h.OnDrag(e));
            }
            return go != null;
        }

        /// <summary>Mouse button 0 goes up at pos: pointer up and exit handlers.</summary>
        public static bool PointerUp(string name, Vector2 pos)
        {
            return Up(name, pos, false);
        }

        /// <summary>PointerDown, then up, click (Button.onClick, Toggle) and exit handlers.</summary>
        public static bool Click(string name, Vector2 pos)
        {
            return PointerDown(name, pos) && Up(name, pos, true);
        }

        static bool Up(string name, Vector2 pos, bool bClick)
        {
            GameObject go = Pointer(name, pos);
            if (go == null)
            {
                return false;
            }
            Input.Set(-1, false);
            Dispatch<IPointerUpHandler>(go, pos, (h, e) => h.OnPointerUp(e));
            if (bClick)
            {
                Dispatch<IPointerClickHandler>(go, pos, (h, e) => h.OnPointerClick(e));
            }
            Dispatch<IPointerExitHandler>(go, pos, (h, e) => h.OnPointerExit(e));
            return true;
        }

        static GameObject Pointer(string name, Vector2 pos)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                Debug.LogWarning("Host: no active object '" + name + "'");
                return null;
            }
            Input.mousePosition = pos;
            return go;
        }

        /// <summary>Calls the handlers on the nearest object, from go up its parents, that has any.</summary>
        static void Dispatch<T>(GameObject go, Vector2 pos, Action<T, PointerEventData> call)
        {
            PointerEventData data = new PointerEventData();
            data.position = pos;
            for (Transform t = go.transform; t != null; t = t.m_parent)
            {
                List<T> handlers = new List<T>();
                foreach (T h in t.m_go.GetComponents<T>())
                {
                    Behaviour b = h as Behaviour;
                    if (b == null || b.isActiveAndEnabled)
                    {
                        handlers.Add(h);
                    }
                }
                foreach (T h in handlers)
                {
                    call(h, data);
                }
                if (handlers.Count > 0)
                {
                    return;
                }
            }
        }

        /// <summary>Sends OnApplicationQuit to the active behaviours.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Engine.Behaviours())
            {
                Engine.Send(b, "OnApplicationQuit");
            }
            QuitRequested = true;
        }
    }
}
