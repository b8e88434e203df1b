/*
 * Keeps a tank's name and hp bar over its anchor. LateUpdate runs after movement each frame and
 * places the label at the anchor's screen point. Setting IsEnemy recolours both the name and the
 * hp fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A tank's name and hp bar on the canvas, kept over its anchor; enemies get the enemy colour.
    /// </summary>
    public class ObjectLable : MonoBehaviour
    {
        public Text m_name;
        public Image m_hpFill;
        public Color m_enemyColor = Color.red;
        public Color m_friendColor = Color.green;

        public Transform Anchore { get; set; }

        public bool IsEnemy
        {
            get { return m_bEnemy; }
            set
            {
                m_bEnemy = value;
                m_name.color = value ? m_enemyColor : m_friendColor;
                // The hp fill always takes the name's colour.
                m_hpFill.color = m_name.color;
            }
        }
        bool m_bEnemy;

        public void SetHpProgress(float fProgress)
        {
            // Image.fillAmount is clamped by Unity to the range 0 to 1.
            m_hpFill.fillAmount = fProgress;
        }

        void LateUpdate()
        {
            if (Anchore == null)
            {
                return;
            }
            // With no main camera the label stays at its last position.
            if (Camera.main != null)
            {
                transform.position = Camera.main.WorldToScreenPoint(Anchore.position);
            }
        }
    }
}
