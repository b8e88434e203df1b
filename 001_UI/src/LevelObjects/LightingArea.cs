/*
 * Fades the scene's ambient ground colour to m_color while a point 25 units ahead of the main
 * camera lies within m_fRadius of this object, measured on the ground plane, and fades back to the
 * stored baseline when it leaves. CheckDist polls once per second and starts FillNewColor on each
 * change. A fade ends early when the active flag flips, so the newer fade continues from the
 * current colour.
 */
using UnityEngine;

namespace LevelObjects
{
    public class LightingArea : MonoBehaviour
    {
        public float m_fRadius;
        public Color m_color;
        /// <summary>
        /// Seconds a full fade takes.
        /// </summary>
        public float m_fChangeTime;
        private bool m_bActive = false;
        private Color m_startColor;

        void OnEnable()
        {
            // Captured on enable unless this area's colour is on, so a colour still fading from
            // another area may be kept as the baseline.
            if (!m_bActive)
                m_startColor = RenderSettings.ambientGroundColor;
            StartCoroutine(CheckDist());
        }

        void OnDisable()
        {
            // Stops both loops but keeps m_bActive, so an area that was active doesn't recapture
            // its baseline on re-enable.
            StopAllCoroutines();
        }

        System.Collections.IEnumerator FillNewColor(Color c, bool bActive)
        {
            yield return null;
            bool bCurrActive = bActive;
            float fStartTime = Time.time;
            Color start = RenderSettings.ambientGroundColor;

            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                // Adding 0.01 keeps the divisor nonzero when m_fChangeTime is 0. With a change
                // time of 2, one second in gives about 0.4975.
                float fProgress = (Time.time - fStartTime)/(m_fChangeTime+0.01f);
                RenderSettings.ambientGroundColor = Color.Lerp(start, c, fProgress > 1.0f ? 1.0f : fProgress);
                if(fProgress > 1.0f)
                    break;
                // Another transition has flipped m_bActive, so this fade yields to the newer one.
                if (m_bActive != bActive)
                    break;
            }
        }

        System.Collections.IEnumerator CheckDist()
        {
            yield return null;
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                // The sample point is 25 units in front of the camera, not the camera itself, with
                // heights zeroed so only horizontal distance counts.
                Vector3 vCamPos = Camera.main.transform.position + Camera.main.transform.forward * 25.0f;
                Vector3 vObjPos = transform.position;
                vCamPos.y = 0.0f;
                vObjPos.y = 0.0f;
                float fDist = Vector3.Distance(vCamPos, vObjPos);
                if (fDist < m_fRadius && !m_bActive)
                {
                    m_bActive = true;
                    StartCoroutine(FillNewColor(m_color, m_bActive));
                }
                else if(fDist >= m_fRadius && m_bActive)
                {
                    m_bActive = false;
                    StartCoroutine(FillNewColor(m_startColor, m_bActive));
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
             
        }
    }
}
