/*
 * On-screen stick built on a Button. It follows one pointer, moves the m_stick image, and each
 * Update publishes the result as Value and in a static table keyed by m_name, which other code
 * reads with GetValue. With m_bReturn the stick springs back to centre on release, and the length
 * of Value's x,y stays between 0 and 1. Otherwise the stick is pinned to the rim, and x,y hold the
 * direction scaled by m_fSize. The z component flags a press: past m_ZThreshold in border mode, or
 * inside the inner zone otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Utils.Joystick
{
    public class Joystick : Button
    {
        public Image m_stick;
        public string m_name;
        public bool m_bReturn = false;
        public float m_ZThreshold;
        public bool m_bZBorder = false;

        /// <summary>
        /// Pointer being followed: -1 is the left mouse button, otherwise a touch fingerId.
        /// </summary>
        private int m_iPointerId;
        private bool m_bDown;
        private float m_fSize;
        private bool m_bLookUpPointer = false;

        /// <summary>
        /// Shared by every instance and by JoystickPanel; joysticks with the same name write the
        /// same entry.
        /// </summary>
        private static Dictionary<string, Vector4> s_Values = new Dictionary<string, Vector4>();

        public bool IsUsing { get { return m_bDown; } }

        /// <summary>
        /// An unknown name gives Vector4.zero.
        /// </summary>
        public static Vector4 GetValue(string name)
        {
            Vector4 v;
            if (s_Values.TryGetValue(name, out v))
                return v;
            return Vector4.zero;
        }

        public static void SetValue(string name,Vector4 val)
        {
            if (s_Values.ContainsKey(name))
                s_Values[name] = val;
            else
                s_Values.Add(name, val);
        }

        public Vector3 Value
        {
            get;
            private set;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            bool bDeltaPosition = false;

            if (m_bZBorder == false)
            {
                Vector3 delta = transform.position - (Vector3)eventData.position;
                // Treats transform.position as screen pixels. A press within m_ZThreshold of the
                // radius counts as the inner zone and leaves the stick in place; for example, 20
                // pixels with m_fSize 100 and threshold 0.3 gives 0.2 < 0.3.
                if (delta.magnitude / m_fSize < m_ZThreshold)
                    bDeltaPosition = true;
            }
           
            m_bDown = true;
            if (bDeltaPosition == false)
            {
                if (m_bReturn == false)
                {
                    m_stick.transform.position = eventData.position;
                }
                else
                {
                    m_stick.transform.position = eventData.position;
                    // In return mode the stick jumps to the rim along the press direction; Update
                    // then lets it move inside the rim.
                    m_stick.transform.localPosition = m_stick.transform.localPosition.normalized * m_fSize;
                }
            }

            m_iPointerId = eventData.pointerId;
            m_bLookUpPointer = false;
        }

        /// <summary>
        /// In non-return mode, a pointer dragged onto the stick takes control as if it had pressed
        /// here.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (m_bReturn == true)
                return;
            OnPointerDown(eventData);
            m_bLookUpPointer = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (m_iPointerId == eventData.pointerId)
            {
                OnEndInteract();
            }
            
        }

  
        protected override void Start()
        {
            base.Start();

            RectTransform bgTransform = transform as RectTransform;
            RectTransform stickTransform = m_stick.transform as RectTransform;

            // Radius of stick travel is half the background's diagonal less a quarter of the
            // stick's. A 200x200 background and an 80x80 stick give 141.4 - 28.3 = 113.1.
            m_fSize = bgTransform.sizeDelta.magnitude * 0.5f - stickTransform.sizeDelta.magnitude * 0.25f;

            // Registers the name so GetValue finds it; a name already present keeps its stored
            // value.
            if (s_Values.ContainsKey(m_name) == false)
                s_Values.Add(m_name, Value);
        }

        void OnEndInteract()
        {
            m_bDown = false;
            if (m_bReturn == true)
            {
                m_stick.transform.localPosition = new Vector3(0, 0, 0);
            }
            m_bLookUpPointer = false;
        }

        public void Update()
        {
            // A stick taken over on enter gets no release of its own: it ends once that pointer is up.
            if (m_bLookUpPointer == true && (m_iPointerId == -1 ? Input.GetMouseButton(0) : System.Array.Exists(Input.touches, t => t.fingerId == m_iPointerId)) == false)
                OnEndInteract();

            if (m_bDown == true)
            {
                Vector3 pos = Vector3.zero;
                if (m_iPointerId == -1)
                {
                    pos = Input.mousePosition;
                }
                else
                {
                    foreach (Touch t in Input.touches)
                    {
                        if (t.fingerId == m_iPointerId)
                            pos = t.position;
                    }
                }
                bool bDeltaPosition = false;

                if (m_bZBorder == false)
                {
                    Vector3 delta = transform.position - pos;
                    if (delta.magnitude / m_fSize < m_ZThreshold)
                        bDeltaPosition = true;
                }
                

                if (bDeltaPosition == false)
                {
                    m_stick.transform.position = pos;

                    if (m_bReturn == true)
                    {
                        if (m_stick.transform.localPosition.magnitude > m_fSize)
                            m_stick.transform.localPosition = m_stick.transform.localPosition.normalized * m_fSize;

                        // Value scales with distance: a stick 56.6 from centre with m_fSize 113.1
                        // gives length 0.5.
                        Value = m_stick.transform.localPosition.normalized * (m_stick.transform.localPosition.magnitude / m_fSize);
                    }
                    else
                    {
                        m_stick.transform.localPosition = m_stick.transform.localPosition.normalized * m_fSize;
                        // Here Value has length m_fSize rather than 1, or 0 if the stick sits
                        // exactly at centre.
                        Value = m_stick.transform.localPosition.normalized * m_fSize;
                    }
                }
                
                // Border mode sets z when Value's length exceeds the threshold. Otherwise z marks
                // a pointer inside the inner zone.
                if (m_bZBorder == true)
                {
                    if (Value.magnitude > m_ZThreshold)
                        Value = new Vector3(Value.x, Value.y, 1);
                    else
                        Value = new Vector3(Value.x, Value.y, 0);
                }
                else
                {
                    if (bDeltaPosition == true)
                        Value = new Vector3(Value.x, Value.y, 1);
                    else
                        Value = new Vector3(Value.x, Value.y, 0);
                }
            }
            else
            {
                // On release, return mode clears the value; otherwise the last x,y stay and only z
                // drops to 0.
                if (m_bReturn == true)
                {
                    Value = Vector3.zero;
                }
                else
                {
                    Value = new Vector3(Value.x, Value.y, 0);
                }
            }
            // Written every frame, so it replaces whatever another writer of the same name stored
            // earlier in the frame.
            s_Values[m_name] = Value;
        }
    }
}
