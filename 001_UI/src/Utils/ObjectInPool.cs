using System;
using System.Collections;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Marks a pooled object. SetNoUse hands it back to its pool after the delay; onAwake(true) tells
    /// each reuse, onAwake(false) each return.
    /// </summary>
    public class ObjectInPool : MonoBehaviour
    {
        public Action<bool> onAwake;

        public bool InUse { get; private set; }

        public void SetUse()
        {
            InUse = true;
            gameObject.SetActive(true);
            if (onAwake != null)
            {
                onAwake(true);
            }
        }

        public void SetNoUse(float fSeconds)
        {
            if (gameObject.activeInHierarchy && fSeconds > 0)
            {
                StartCoroutine(ReturnAfter(fSeconds));
            }
            else
            {
                Return();
            }
        }

        IEnumerator ReturnAfter(float fSeconds)
        {
            yield return new WaitForSeconds(fSeconds);
            Return();
        }

        void Return()
        {
            InUse = false;
            if (onAwake != null)
            {
                onAwake(false);
            }
            gameObject.SetActive(false);
        }
    }
}
