/*
 * Extends an item with a tank's kills, deaths and xp, each read from the property table and 0 when
 * absent. The main and alt weapons are built on demand from the weapon row ids in the properties.
 * Each is cached in its own field, so its state carries over between reads. Attacks go through the
 * current weapon, and explosions are sent as a server request.
 */
using MMO.Common;
using MMO.Client.Unity.Weapon;
using UnityEngine;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A player's tank: its stats and its main and alt weapons, taken from the "weapon" and
    /// "alt_weapon" properties.
    /// </summary>
    public class AvatarItem : Item
    {
        BaseWeapon m_weapon;
        BaseWeapon m_altWeapon;

        public int KillsStats
        {
            get
            {
                return IntProperty(ItemPropertiesName.Kills);
            }
        }
        public int DeathStats
        {
            get
            {
                return IntProperty(ItemPropertiesName.Deaths);
            }
        }
        public int Xp
        {
            get
            {
                return IntProperty(ItemPropertiesName.Xp);
            }
        }
        public BaseWeapon Weapon
        {
            get
            {
                return GetWeapon(ItemPropertiesName.Weapon, ref m_weapon);
            }
        }
        public BaseWeapon AltWeapon
        {
            get
            {
                return GetWeapon(ItemPropertiesName.AltWeapon, ref m_altWeapon);
            }
        }

        public AvatarItem(NetGame game, string strId, bool bMine)
            : base(game, strId, EItemType.Avatar, bMine)
        {
        }

        public bool TryAttack(Vector3 vFrom, Vector3 vDir)
        {
            // Without a weapon this returns false and nothing is attempted.
            return Weapon != null && Weapon.TryAttack(vFrom, vDir);
        }

        public bool TryAltAttack(Vector3 vFrom, Vector3 vDir)
        {
            return AltWeapon != null && AltWeapon.TryAttack(vFrom, vDir);
        }

        public void TryCreateExplosion(Vector3 vPos, string strBulletItemId)
        {
            // Only sends the request; any explosion arrives later through server events.
            Operations.TryCreateExplosion.SendRequest(Game, strBulletItemId, vPos);
        }

        /// <summary>
        /// A weapon keeps its ammo and cooldown until the property names another row.
        /// </summary>
        BaseWeapon GetWeapon(string strName, ref BaseWeapon weapon)
        {
            int? iId = Property[strName] as int?;
            if (!iId.HasValue)
            {
                // A missing or non-int id gives no weapon, and the cached one is left as it is.
                return null;
            }
            // Example: a cached weapon with Id 3 and a property that now reads 5 produces a new
            // BaseWeapon(5), and weapon 3's state is dropped. A property that still reads 3
            // returns the cached weapon.
            if (weapon == null || weapon.Id != iId.Value)
            {
                weapon = new BaseWeapon(iId.Value, this);
            }
            return weapon;
        }
    }
}
