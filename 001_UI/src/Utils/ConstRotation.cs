using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Spins the object by the given degrees per second around each local axis.
    /// </summary>
    public class ConstRotation : MonoBehaviour
    {
        public float xangle = 0;
        public float yangle = 0;
        public float zangle = 0;

        void Update()
        {
            // This frame's turn is added to the rotation itself: Euler angles read back are
            // normalized and would hold x near 90 degrees.
            transform.localRotation = transform.localRotation * Quaternion.Euler(xangle * Time.deltaTime, yangle * Time.deltaTime, zangle * Time.deltaTime);
        }
    }
}
