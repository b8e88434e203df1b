/*
 * Base destruction rules. Every frame the two flag hp bars are filled from the flags' hp. Which
 * flag each bar shows depends on the local player's team. When the watched bar drops, an alert
 * sound plays and the bar flashes, at most once every 5 seconds.
 */
using Core;
using MMO.Client.Unity.World.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace Rules
{
    public class DestroyBase : GameRules
    {
        public Destroyable m_redFlag;
        public Destroyable m_blueFlag;
        public Image m_redFlagHpView;
        public Image m_blueFlagHpView;
        public AudioSource m_audioBaseAttaked;

        private float m_fOldAttackTime;

        protected override void Init()
        {
        }

        /// <summary>
        /// Waits one frame, then alternates a reddish tint and white every 0.3 s while under 4 s
        /// have passed. That makes seven cycles, ending near 4.2 s, so flashes never overlap under
        /// the 5 s cooldown.
        /// </summary>
        private System.Collections.IEnumerator AnimateBaseHp()
        {
            yield return null;
            float fStartTime = Time.time;
            while (Time.time - fStartTime < 4)
            {
                m_blueFlagHpView.color = new Color(1, 0.4f, 0.5f);
                yield return new WaitForSeconds(0.3f);
                m_blueFlagHpView.color = Color.white;
                yield return new WaitForSeconds(0.3f);
            }
            m_blueFlagHpView.color = Color.white;
        }

        protected override void OnUpdate()
        {
            bool bBaseAttacked = false;
            // Nothing updates until the rules have a local player.
            if (Game.Instance.Rules.LocalPlayer != null)
            {
                // Team 2 sees each flag in its own bar. Any other team sees the two swapped, so
                // the blue bar, the one watched for drops, shows the red flag.
                if (Game.Instance.Rules.LocalPlayer.Item.Team == 2)
            {
                float fOldBlueHp = m_blueFlagHpView.fillAmount;
                m_redFlagHpView.fillAmount = ((float) m_redFlag.hp)/m_redFlag.hpMax;
                m_blueFlagHpView.fillAmount = ((float) m_blueFlag.hp)/m_blueFlag.hpMax;
                if (m_blueFlagHpView.fillAmount < fOldBlueHp)
                {
                    bBaseAttacked = true;
                }
            }
            else
            {
                float fOldBlueHp = m_blueFlagHpView.fillAmount;
                m_redFlagHpView.fillAmount = ((float) m_blueFlag.hp)/m_blueFlag.hpMax;
                m_blueFlagHpView.fillAmount = ((float) m_redFlag.hp)/m_redFlag.hpMax;
                if (m_blueFlagHpView.fillAmount < fOldBlueHp)
                {
                    bBaseAttacked = true;
                }
            }
            }
            if (bBaseAttacked)
            {
                // A drop within 5 s of the last alert is ignored.
                if (Time.time - m_fOldAttackTime > 5)
                {
                    m_fOldAttackTime = Time.time;
                    m_audioBaseAttaked.Play();
                    StartCoroutine(AnimateBaseHp());
                }
            }
        }
    }
}
