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
            // Works through Euler angles, so the three axes are applied together rather than one
            // after another.
            var euler = transform.localRotation.eulerAngles;
            transform.localRotation = Quaternion.Euler(euler.x + xangle * Time.deltaTime, euler.y + yangle * Time.deltaTime, euler.z + zangle * Time.deltaTime);
        }
    }
}
