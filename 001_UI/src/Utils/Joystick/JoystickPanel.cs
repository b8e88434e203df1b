/*
 * Background panel for one Joystick, with two roles. In edit mode a press moves the joystick to
 * that spot and saves its local position under PlayerPrefs keys built from m_strName, which Start
 * reads back. With m_bTapControll and outside edit mode, it tracks one pointer. Each Update then
 * publishes that pointer's screen position to Joystick's shared table under m_strName, with z set
 * to 1 while held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Utils.Joystick
{
    public class JoystickPanel : Button
    {
        public Joystick m_joystick;
        public string m_strName;
        public bool m_bTapControll;

        private bool m_bEdit;
        private Vector2 m_value;
        private int m_iPointerId;
        private bool m_bDown;

        public void SwitchEditMode()
        {
            m_bEdit = !m_bEdit;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (m_bEdit == false)
            {
                if (m_bTapControll == true)
                {
                    m_value = eventData.position;
                    m_iPointerId = eventData.pointerId;
                    m_bDown = true;
                }
                return;
            }

            // The joystick is not moved while its own stick is being held.
            if (m_joystick.IsUsing == false)
            {
                m_joystick.transform.position = eventData.position;
                PlayerPrefs.SetFloat("Joystick." + m_strName + ".x", m_joystick.transform.localPosition.x);
                PlayerPrefs.SetFloat("Joystick." + m_strName + ".y", m_joystick.transform.localPosition.y);
                PlayerPrefs.Save();
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.pointerId == m_iPointerId)
                m_bDown = false;
        }

        protected override void Start()
        {
            base.Start();

            Vector2 pos = new Vector2();
            pos.x = PlayerPrefs.GetFloat("Joystick." + m_strName + ".x", m_joystick.transform.localPosition.x);
            pos.y = PlayerPrefs.GetFloat("Joystick." + m_strName + ".y", m_joystick.transform.localPosition.y);
            m_joystick.transform.localPosition = pos;
        }

        public void Update()
        {
            if (m_bTapControll == false)
                return;

            Vector4 val = Joystick.GetValue(m_strName);
            // Pointer id -1 reads the mouse, otherwise the matching touch. When not held, x and y
            // keep the last published value and z drops to 0.
            if (m_bDown == true)
            {
                if (m_iPointerId == -1)
                {
                    val = Input.mousePosition;
                }
                else
                {
                    foreach (Touch t in Input.touches)
                    {
                        if (t.fingerId == m_iPointerId)
                            val = t.position;
                    }
                }
                val.z = 1;
            }
            else
            {
                val.z = 0;
            }
            // w = -1 marks a tap position; values Joystick writes come from a Vector3 and carry w
            // = 0.
            val.w = -1;
            Joystick.SetValue(m_strName, val);
        }
    }
}
