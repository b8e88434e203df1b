/*
 * Wraps a multicast Action that starts as a private empty delegate, which no caller can remove, so
 * Invoke is never null.
 */
using UnityEngine;
using System;

namespace Utils
{
    public class Event<TProc>
    {
        private Action<TProc> m_action = delegate(TProc a)
        {
            
        }; 

        public Action<TProc> Invoke
        {
            get
            {
                return m_action;
            }
        }

        public void AddListener(Action<TProc> proc)
        {
            m_action += proc;
        }

        public void RemoveListener(Action<TProc> proc)
        {
            m_action -= proc;
        }
    }
}
