/*
 * Marks a child spawned for an item interactor, holding its ids, and spawns its start effect once,
 * if one is set.
 */
using UnityEngine;

namespace LevelObjects
{
    public class InteractorView : MonoBehaviour
    {
        public Transform m_effect;

        public int InteractorId { get; set; }
        public int InstanceId { get; set; }

        void Start()
        {
            if (m_effect != null)
            {
                Factory.Instance.SpawnEffect(m_effect, transform.position, transform.rotation, 3.0f);
            }
        }
    }
}
