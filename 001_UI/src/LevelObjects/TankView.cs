/*
 * Holds references to a tank model's parts for Player. EnableParticles shows or hides only the
 * direct children that carry a ParticleSystem; deeper descendants are left alone.
 */
using UnityEngine;

namespace LevelObjects
{
    public class TankView : MonoBehaviour
    {
        public Transform m_cannon;
        public Transform m_body;
        public Renderer m_bodyRenderer;
        public Transform m_bulletSpawn;
        public AudioClip m_audioMove;
        public Transform m_addBulletEffect;

        public void EnableParticles(bool bEnable)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var oSystem = transform.GetChild(i).GetComponent<ParticleSystem>();
                if (oSystem != null)
                {
                    oSystem.gameObject.SetActive(bEnable);
                }
            }
        }
    }
}
