// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events, UnityEngine.Advertisements, UnityEngine.CrashLog): plain working replacement, not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners are kept through Instantiate, pointed at the clone when they belong to it.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<Delegate> m_calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in m_calls.ToArray())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in m_calls.ToArray())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int pointerId { get; set; } = -1;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_color = Color.white;

        public Color color { get { return m_color; } set { m_color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_text = "";

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] float m_fillAmount = 1;

        public Sprite sprite;
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_interactable = true;

        public bool interactable { get { return m_interactable; } set { m_interactable = value; } }
        /// <summary>
        /// Empty handlers, so nothing changes colour or sprite here, while Unity's Selectable
        /// changes its visual state on these events.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_onClick; } set { m_onClick = value; } }

        /// <summary>
        /// Any pointer click invokes onClick here, while Unity's Button ignores clicks that are not
        /// from the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                m_onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn != value)
                {
                    m_isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] int m_value;
        [SerializeField] List<OptionData> m_options = new List<OptionData>();
        [SerializeField] DropdownEvent m_onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_options; } set { m_options = value; } }
        public DropdownEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }

        /// <summary>Kept within the options when there are any; a change raises onValueChanged.</summary>
        public int value
        {
            get { return m_value; }
            set
            {
                int v = m_options.Count > 0 ? Mathf.Clamp(value, 0, m_options.Count - 1) : value;
                if (v != m_value)
                {
                    m_value = v;
                    m_onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_text = "";

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        [SerializeField] float m_horizontal;

        public float horizontalNormalizedPosition { get { return m_horizontal; } set { m_horizontal = Mathf.Clamp01(value); } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>Supported and always ready; a shown video finishes on the next frame.</summary>
    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        /// <summary>
        /// Contacts no ad service: appId and testMode are ignored, and the class only marks itself
        /// initialized.
        /// </summary>
        public static void Initialize(string appId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null)
        {
            return true;
        }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            Debug.Log("Advertisement.Show: " + placementId);
            if (options != null && options.resultCallback != null)
            {
                // Only a callback given through options is called, one frame later and always with
                // Finished, whatever the placementId.
                Engine.s_nextFrame.Add(delegate { options.resultCallback(ShowResult.Finished); });
            }
        }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        /// <summary>
        /// Empty here, so nothing is reported, unlike Unity's crash reporting, which starts
        /// capturing exceptions on Init.
        /// </summary>
        public static void Init(string projectId, string version, string userId)
        {
        }
    }
}
