/*
 * A component whose only state is the inspector flag m_bEnable; its Unity callbacks do nothing.
 */
using UnityEngine;

namespace Utils
{
    public class GameCameraFromEditor : MonoBehaviour
    {
        public bool m_bEnable;

        void Start()
        {

        }

        void OnDrawGizmos()
        {
            

        }


        void Update()
        {
        }
    }
}
