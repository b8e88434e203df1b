/*
 * Observable value: each set stores the value and calls every listener with it, even when the
 * value is unchanged. AddListener with bInitCall true also calls the new listener at once with the
 * current value.
 */
using System;

namespace Utils
{
    public class PropValue<T>
    {
        private T m_value;
        private Action<T> m_listeners;

        public T Value
        {
            set
            {
                m_value = value;

                if (m_listeners != null)
                    m_listeners(m_value);
            }
            get
            {
                return m_value;
            }
        }

        public void AddListener(Action<T> action)
        {
            m_listeners += action;
        }

        public void AddListener(Action<T> action, bool bInitCall)
        {
            AddListener(action);
            if (bInitCall)
                action(Value);
        }

        public void RemoveListener(Action<T> action)
        {
            m_listeners -= action;
        }
    }
}
