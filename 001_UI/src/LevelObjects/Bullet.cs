using MMO.Client.Unity;
using MMO.Client.Unity.World;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace LevelObjects
{
    /// <summary>
    /// Scene view of a networked projectile. Once attached to its item, it flies along its forward
    /// axis at the record's speed until life_time runs out, then requests an explosion. Type 1
    /// explodes on any collision and spawns a hit effect when it strikes another item view. Type 2
    /// behaves as a mine: it stays at its start position, blinks, is hidden from players on other
    /// teams, and explodes only when touched by an enemy item view. Only the owning client sends
    /// explosion requests, and detaching the item spawns the explosion effect.
    /// </summary>
    public class Bullet : ItemView
    {
        public Transform m_explosionEffect;
        public Transform m_hitExplosionEffect;
        public Transform m_mineBipBipView;

        Vector3 m_vOldPos;
        bool m_bExplosion;
        /// <summary>
        /// Set both on start and on waking from the pool, so lifetime and mine position restart
        /// with each use.
        /// </summary>
        float m_fStartTime;
        Vector3 m_vStartPos;
        AudioSource m_audio;

        public MMO.Client.Unity.Items.Bullet ItemBullet
        {
            get
            {
                return this.Item as MMO.Client.Unity.Items.Bullet;
            }
        }
        /// <summary>
        /// Game.OnItemRemoved uses this as the delay in seconds before the object is freed, so a
        /// bullet lingers one second after removal.
        /// </summary>
        public override float DestroyDelay
        {
            get
            {
                return 1;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Subscribes to the pool's wake event so a reused bullet resets; the object needs an
            // ObjectInPool component, or this throws.
            GetComponent<Utils.ObjectInPool>().onAwake += OnAwakeFromPool;
            m_bExplosion = false;
            m_fStartTime = Time.time;
            m_vStartPos = transform.position;
        }

        protected void OnAwakeFromPool(bool bAwake)
        {
            if (bAwake)
            {
                m_bExplosion = false;
                m_fStartTime = Time.time;
                m_vStartPos = transform.position;
                Rigidbody rb = GetComponent<Rigidbody>();
                if (rb != null)
                {
                    // Clears physics motion left over from the previous use.
                    rb.angularVelocity = Vector3.zero;
                    rb.velocity = Vector3.zero;
                }
            }
        }

        protected override void OnUpdate()
        {
            // The explosion flag latches: once set, the bullet neither moves nor requests again
            // until the pool resets it.
            if (m_bExplosion)
                return;
            if (ItemBullet == null)
                return;
            if (ItemBullet.DbRecord == null)
                return;
            if (Core.Game.Instance.Rules.LocalPlayer == null)
                return;
            // With life_time 2 and speed 10, the bullet travels about 20 units and then calls
            // Explosion at its current position.
            if (Time.time - m_fStartTime < ItemBullet.DbRecord.life_time.Value)
            {
                if (!m_bExplosion)
                    transform.position += transform.forward * ItemBullet.DbRecord.speed.Value * Time.deltaTime;
            }
            else
            {
                Explosion(transform.position);
            }
            // Mines move like other bullets and are then snapped back to their start point, so
            // they stay put; for a local player on another team they are also deactivated.
            if (ItemBullet != null && ItemBullet.DbRecord.bullet_type_id.Value == 2)
            {
                if (Core.Game.Instance.Rules.LocalPlayer.Item.Team != this.Item.Team)
                    gameObject.SetActive(false);
                transform.position = m_vStartPos;
            }
        }

        protected override void OnAttachItem()
        {
            base.Item.Moved += new Action<Item>(Item_Moved);
            base.Item.LookingTo += Item_LookingTo;
            // The item's rotation is in radians about the Y axis, converted to degrees here.
            transform.rotation = Quaternion.Euler(0, base.Item.Rotation * Mathf.Rad2Deg, 0);

            if (ItemBullet.DbRecord.bullet_type_id.Value == 2)
            {
                StartCoroutine(AnimateMine());
            }
            // Requires an AudioSource on the object.
            m_audio = GetComponent<AudioSource>();
            m_audio.Play();

            // The caster's scene object is looked up through its ItemUserData so a ForeignPlayer
            // shooter can animate the shot; objects without ForeignPlayer are skipped.
            if (ItemBullet.Caster != null)
            {
                Core.ItemUserData data = ItemBullet.Caster.UserData as Core.ItemUserData;
                if (data.m_unityObject != null)
                {
                    ForeignPlayer fp = data.m_unityObject.GetComponent<ForeignPlayer>();
                    if (fp != null)
                    {
                        fp.AnimateShoot(this);
                    }
                }
            }
        }

        protected override void OnDetachItem()
        {
            base.OnDetachItem();
            base.Item.Moved -= new Action<Item>(Item_Moved);
            base.Item.LookingTo -= Item_LookingTo;

            // The explosion effect is laid flat just above the ground at the bullet's x and z.
            Factory.Instance.SpawnEffect(m_explosionEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), Quaternion.Euler(90,0,0), 7);

            m_bExplosion = true;
        }

        protected override void OnCollision(Collision col)
        {
            if (base.Item == null) return;

            if (ItemBullet.DbRecord.bullet_type_id.Value == 1)
            {
                if (col.collider.GetComponent<ItemView>() != null)
                {
                    // The reverse heading is flattened onto the ground plane, so the hit effect
                    // sits one unit back from the contact point and faces that way.
                    Vector3 vSpawnPos = -transform.forward;
                    vSpawnPos.y = 0;
                    vSpawnPos.Normalize();
                    if (m_hitExplosionEffect != null)
                    {
                        Utils.ObjectInPool hit = Factory.Instance.SpawnEffect(m_hitExplosionEffect
                            , col.contacts[0].point + vSpawnPos, Quaternion.LookRotation(vSpawnPos), 5 );
                    }
                }
                Explosion(col.contacts[0].point);
            }
            else if (ItemBullet.DbRecord.bullet_type_id.Value == 2)
            {
                ItemView itemView = col.collider.GetComponent<ItemView>();
                if (itemView == null)
                {
                    // The collider may sit on a child object, so the parent is checked for the
                    // ItemView too.
                    if (col.collider.transform.parent != null)
                        itemView = col.collider.transform.parent.GetComponent<ItemView>();
                }

                if (itemView != null && itemView.Item.Team != ItemBullet.Team)
                {
                    Explosion(transform.position);
                }
            }
        }

        IEnumerator AnimateMine()
        {
            // Waits one frame, then toggles the blink object every 0.4 seconds for as long as the
            // coroutine runs.
            yield return null;

            while (true)
            {
                yield return new WaitForSeconds(0.4f);
                m_mineBipBipView.gameObject.SetActive(!m_mineBipBipView.gameObject.activeInHierarchy);
            }
        }

        void Explosion( Vector3 vPos )
        {
            // Only the owner's client requests the explosion, and the flag limits it to one
            // request per use.
            if (!m_bExplosion && this.Item != null && this.Item.IsMine)
            {
                Core.Game.Instance.NetGame.Avatar.TryCreateExplosion(vPos, this.Item.Id);
                m_bExplosion = true;
            }
        }

        void Item_Moved(Item item)
        {
            m_vOldPos = transform.position;
        }

        void Item_LookingTo(Item item, Vector3 point)
        {
        }
    }
}
