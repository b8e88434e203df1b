/*
 * Raises its inspector-assigned onClick event when the object's collider is clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UI;


namespace UI
{
    public class Thimble : MonoBehaviour
    {
        public UnityEvent onClick;

        public void OnMouseDown()
        {
            onClick.Invoke();
        }
    }
}
