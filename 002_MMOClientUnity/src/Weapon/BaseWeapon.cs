/*
 * Client-side weapon state built from a static weapon record. TryAttack checks cooldown, the
 * bullet record and ammo locally, then sends a TryAttack request for the owning item. Only a
 * successful response spends ammo and restarts the cooldown through TryAttack_Response. Owner must
 * carry the NetGame used for sending.
 */
using UnityEngine;
using MMO.Client.Unity.Operations;
using MMO.Common;
using StaticData;

namespace MMO.Client.Unity.Weapon
{
    public class BaseWeapon
    {
        StaticData.weapon m_record;
        /// <summary>
        /// Starts at 0, so the first attack needs Time.time to reach Cooldown. Example: with a
        /// cooldown of 2, an attack at time 1.5 is refused.
        /// </summary>
        float m_fOldAttackTime = 0.0f;
        int m_iCurrBulletsCount;

        public int MaxBulletsCount
        {
            get
            {
                return m_record.bullets_count.Value;
            }
        }
        public int CurrBulletsCount
        {
            get
            {
                return m_iCurrBulletsCount;
            }
        }
        public float Cooldown
        {
            get
            {
                return m_record.cooldown.Value;
            }
        }
        public int Id
        {
            get
            {
                return m_record.id.Value;
            }
        }
        public int BulletId
        {
            get
            {
                return m_record.bullet_id.Value;
            }
        }
        public float CooldownProgress
        {
            get
            {
                // Not clamped: with a cooldown of 2, one second after the last attack gives 0.5,
                // and five seconds gives 2.5.
                float fPast = Time.time - m_fOldAttackTime;
                return fPast / m_record.cooldown.Value;
            }
        }
        public Item Owner
        {
            get;
            private set;
        }



        //----------------------------------
        public BaseWeapon(int iId, Item owner)
        {
            // Looks the record up in StaticDb by id; every getter above reads from it.
            m_record = StaticDb.Instance.weapon[iId];
            this.Owner = owner;
            // A new weapon starts with a full magazine.
            m_iCurrBulletsCount = MaxBulletsCount;
        }

        public virtual bool TryAttack(Vector3 vFrom, Vector3 vTo)
        {
            float fCurrTime = Time.time;
            if (fCurrTime - m_fOldAttackTime < this.Cooldown)
            {
                return false;
            }
            var bulletRecord = StaticDb.Instance.bullet[m_record.bullet_id.Value];
            if(bulletRecord == null)
            {
                return false;
            }
            // A maximum of 0 or less skips the ammo check. Example: max 30, 3 per attack and 2
            // left means the attack is refused.
            if (MaxBulletsCount > 0 
                && m_record.bullets_per_attack.Value > m_iCurrBulletsCount)
            {
                return false;
            }

            // A true result means the request was sent, not that the attack succeeded.
            Operations.TryAttack.SendRequest(this.Owner.Game, this.Owner, this.Id, vFrom, vTo, TryAttack_Response);

            return true;
        }

        private void TryAttack_Response(MMO.Common.IOperationHandler handler, EOpRet retCore)
        {
            var response = handler.GetResponse() as Operations.TryAttack.Response;
            if(response.m_bSuccess)
            {
                // Ammo and the cooldown clock change only here, once the server reports success.
                m_iCurrBulletsCount -= m_record.bullets_per_attack.Value;
                m_fOldAttackTime = Time.time;
            }
        }
    }
}
