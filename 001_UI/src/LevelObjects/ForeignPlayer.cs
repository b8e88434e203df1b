/*
 * Shows a remote player's tank and drives it from events raised by its attached Item.
 * Item_SetProperty builds the tank model from the "vehicleId" property and sets m_bInited. Before
 * that, move, look and hp events are ignored, and OnUpdate returns early while m_view is null.
 * Move and look events only store targets. Each frame OnUpdate eases the body and cannon toward
 * those targets, drives the CharacterController toward the target position, plays move audio,
 * scrolls the track texture and runs the distance check. State changes hide or restore the tank
 * and its floating label, which is created in OnStart and shows name, hp and enemy status.
 */
using System.Collections.Generic;
using MMO.Client.Unity;
using MMO.Common.Operations;
using UI;
using UnityEngine;
using MMO.Client.Unity.Operations;
using MMO.Common;

namespace LevelObjects
{
    public class ForeignPlayer : ItemView
    {
        /// <summary>
        /// Prefab spawned flat on the ground when the item is destroyed.
        /// </summary>
        public Transform m_explosionEffect;
        /// <summary>
        /// OnUpdate turns this marker on for enemies of the local player and m_radarTeam2 on for
        /// teammates.
        /// </summary>
        public Transform m_radarTeam1;
        public Transform m_radarTeam2;
        /// <summary>
        /// Instantiated once in OnStart and placed on the rules canvas, anchored to
        /// m_uiLableAnchore.
        /// </summary>
        public ObjectLable m_uiViewPrefab;
        public Transform m_uiLableAnchore;
        public CharacterController m_charController;
        public AudioClip m_audioIdle;
        /// <summary>
        /// Move clip used only when the tank model has no m_audioMove of its own.
        /// </summary>
        public AudioClip m_audioMove;

        /// <summary>
        /// Tank model created in Item_SetProperty and parented to this transform.
        /// </summary>
        private TankView m_view = null;
        /// <summary>
        /// The model's local position when it was created; Item_Moved puts the model back there on
        /// every move.
        /// </summary>
        private Vector3 m_viewOffset;
        /// <summary>
        /// Cannon rotation target set by Item_LookingTo; OnUpdate lerps toward it 10% per frame.
        /// </summary>
        private Quaternion m_vTargetLook;
        private bool m_bInited;
        private Vector3 m_vOldPos;
        /// <summary>
        /// Point the controller drives toward; set to the spawn position in OnStart and updated by
        /// Item_Moved.
        /// </summary>
        private Vector3 m_vTargetPos;
        private ObjectLable m_uiView;
        /// <summary>
        /// While true, OnUpdate leaves the radar markers and the enemy flag as they are.
        /// </summary>
        private bool m_bHideFromRadar;
        /// <summary>
        /// Time of the last distance check, used to space checks at least 0.1 s apart.
        /// </summary>
        private float m_fOldCheatCheckTime;
        /// <summary>
        /// Horizontal unit direction of the last move; the body turns toward it.
        /// </summary>
        private Vector3 m_vNewTargetRotation;
        /// <summary>
        /// Units per second handed to SimpleMove, read from the integer "move_speed" property.
        /// </summary>
        public float MoveSpeed { get; private set; }
        /// <summary>
        /// Scales the cannon uniformly by the multiplier, capped at 1.5: 1.2 gives scale 1.2, while
        /// 2.0 gives 1.5. It has no effect before the model exists, which is why Item_SetProperty
        /// applies it again.
        /// </summary>
        public float DamageMult
        {
            set
            {
                float f = value;
                if (value >= 1.5f)
                {
                    f = 1.5f;
                }
                
                if (m_view != null)
                {
                    m_view.m_cannon.localScale = new Vector3(f, f, f);
                }
            }
        }
        private AudioSource m_audio;
    
        /// <summary>
        /// Markers change only when a local player exists and is on another team; teammates'
        /// markers are left alone.
        /// </summary>
        public override void HideFromRadar(bool bHide)
        {
            m_bHideFromRadar = bHide;
            if (Core.Game.Instance.Rules.LocalPlayer == null) return;
            if (Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
            {
                m_radarTeam1.gameObject.SetActive(!bHide);
                m_radarTeam2.gameObject.SetActive(!bHide);
            }
        }

        public void AnimateShoot(Bullet bullet)
        {
            // Unity won't start a coroutine on an inactive object, so a hidden tank skips the
            // recoil.
            if (!gameObject.activeInHierarchy) return;

            StartCoroutine(AnimateCannon());
        }

        Vector3 m_vCannonStartLocalPos;

        /// <summary>
        /// Recoil: the cannon is kicked 0.5 units back along its forward axis, then eased home each
        /// frame. The lerp factor fDt grows from 0 to 1 over half a second, so after 0.25 s each
        /// step covers half the remaining gap. It ends snapped exactly at rest.
        /// </summary>
        System.Collections.IEnumerator AnimateCannon()
        {
            if (m_view != null && m_view.m_cannon != null)
            {
                float fStartTime = Time.time;
                // Starting from the rest position stops a recoil that is still running from
                // stacking its offset onto this one.
                m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
                m_view.m_cannon.position -= m_view.m_cannon.transform.forward * 0.5f;
                while (true)
                {
                    yield return null;
                    float fDt = (Time.time - fStartTime)/0.5f;
                    m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fDt);
                    if (fDt > 1.0f) break;
                }
                m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
            }
        }

        
        protected override void OnStart()
        {
            m_uiView = (ObjectLable)Instantiate(m_uiViewPrefab);
            m_uiView.Anchore = m_uiLableAnchore;
            // worldPositionStays false keeps the label's own UI layout when it is moved under the
            // canvas.
            m_uiView.transform.SetParent(Core.Game.Instance.Rules.m_canvas.transform, false);
            // Starting the target at the current position keeps the tank still until its first
            // move event.
            m_vTargetPos = transform.position;
            m_audio = GetComponent<AudioSource>();
        }

        protected override void OnUpdate()
        {
            if (m_view == null)
            {
                return;
            }
            if (!m_bHideFromRadar)
            {
                if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
                {
                    m_uiView.IsEnemy = true;
                    m_radarTeam1.gameObject.SetActive(true);
                    m_radarTeam2.gameObject.SetActive(false);
                }
                else
                {
                    m_uiView.IsEnemy = false;
                    m_radarTeam1.gameObject.SetActive(false);
                    m_radarTeam2.gameObject.SetActive(true);
                }
            }
            // Lerps by a fixed factor per frame, so the easing speed depends on frame rate.
            m_view.m_cannon.transform.rotation = Quaternion.Lerp(m_view.m_cannon.transform.rotation, m_vTargetLook, 0.1f);
      
            // The body's forward blends 20% toward the move direction each frame.
            m_view.transform.rotation = Quaternion.LookRotation(Vector3.Lerp(m_view.transform.forward, m_vNewTargetRotation, 0.2f));
            // Within 0.51 units the tank counts as arrived: it stops moving and its audio stops.
            if ((transform.position - m_vTargetPos).magnitude > 0.51f)
            {
                // хак, если расстояние между игроками больше 5 метров - он едет вдвое быстрее
                float spd = MoveSpeed;
                if (Vector3.Distance(m_vTargetPos, transform.position) > 5f) spd *= 2f;
                if (!m_audio.isPlaying)
                {
                    if (m_view.m_audioMove != null)
                    {
                        m_audio.clip = m_view.m_audioMove;
                    }
                    else
                    {
                        m_audio.clip = m_audioMove;
                    }

                    m_audio.Play();
                }
                // Unity's SimpleMove ignores the y part of the speed and applies gravity, so the
                // tank stays on the ground.
                m_charController.SimpleMove((m_vTargetPos - transform.position).normalized * spd);
                
                if (m_view.m_bodyRenderer != null)
                {
                    // While the controller moves faster than 0.5, each body material's main
                    // texture offset scrolls 9 units per second to animate the tracks.
                    if(m_charController.velocity.magnitude > 0.5f)
                    foreach (var material in m_view.m_bodyRenderer.materials)
                    {
                        Vector2 offset = material.GetTextureOffset("_MainTex");
                        offset.y += 9f * Time.deltaTime;
                        material.SetTextureOffset("_MainTex", offset);
                    }

                }

                // The check runs only while the tank is still travelling to its target.
                AntiCheatCheck();
                
            }
            else
            {
                if (m_audio.isPlaying)
                    m_audio.Stop();
            }

        }

        /// <summary>
        /// At most once per 0.1 s, reports a speed cheat with the item's id and current position
        /// when the target is more than 10 units away.
        /// </summary>
        protected void AntiCheatCheck()
        {
            if (Time.time - m_fOldCheatCheckTime < 0.1f) return;
            m_fOldCheatCheckTime = Time.time;

            float fDist = Vector3.Distance(m_vTargetPos, transform.position);
            if (fDist > 10.0f)
            {
                Cl2Sv_CheatsDetected.SendRequest(Item.Game, Item.Id, ECheatType.Speed, transform.position, null);
            }
        }

        /// <summary>
        /// OnDetachItem must remove exactly this set of handlers.
        /// </summary>
        protected override void OnAttachItem()
        {
            Item.Moved += Item_Moved;
            Item.LookingTo += Item_LookingTo;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.SetProperty += Item_SetProperty;
            Item.VisibilityChanged += Item_VisibilityChanged;
            Item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void OnDetachItem()
        {
            Item.Moved -= Item_Moved;
            Item.LookingTo -= Item_LookingTo;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.SetProperty -= Item_SetProperty;
            Item.VisibilityChanged -= Item_VisibilityChanged;
            Item.PropertyChanged -= Item_PropertyChanged;
        }

        /// <summary>
        /// Values are read back from Item.Property as int. damage_mult is a percentage, so 150
        /// becomes a 1.5 multiplier.
        /// </summary>
        private void Item_PropertyChanged(Item item, string strName, object value)
        {
            if (strName == "hp")
            {
                UpdateHpView();
            }
            else if (strName == "move_speed")
            {
                int? spd = Item.Property["move_speed"] as int?;
                MoveSpeed = spd.Value;
            }
            else if (strName == "damage_mult")
            {
                int? dmg = Item.Property["damage_mult"] as int?;
                DamageMult = dmg.Value/100f;
            }
        }

        private void Item_VisibilityChanged(Item item, bool bIsVisible)
        {
            // Deactivating the whole object also halts OnUpdate and any running recoil.
            gameObject.SetActive(bIsVisible);
        }

        /// <summary>
        /// Initialization point: the name is localized, the model is built from vehicleId, and the
        /// cannon's rest position is captured for the recoil. Speed and damage are applied when
        /// present, and hp is shown.
        /// </summary>
        private void Item_SetProperty(Item item)
        {
            m_uiView.m_name.text = Core.Game.Instance.LocalizeString(item.Property[ItemPropertiesName.Name] as string);
            int? vehicleId = Item.Property["vehicleId"] as int?;
            m_view = Factory.Instance.InstanceTankView(vehicleId.Value, transform);
            m_viewOffset = m_view.transform.localPosition;
            m_bInited = true;
            m_vCannonStartLocalPos = m_view.m_cannon.localPosition;
            if (item.Property.ContainsKey("move_speed"))
            {
                int? spd = Item.Property["move_speed"] as int?;
                MoveSpeed = spd.Value;
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                int? dmg = Item.Property["damage_mult"] as int?;
                DamageMult = dmg.Value / 100f;
            }
            
            UpdateHpView();
        }

        private void Item_Teleported(Item item)
        {
            transform.position = item.Position;
            transform.rotation = Quaternion.Euler(0, item.Rotation, 0);
        }

        /// <summary>
        /// The move direction is flattened onto the ground plane: going from (0,0,0) to (3,1,4)
        /// gives (0.6,0,0.8).
        /// </summary>
        void Item_Moved(Item item)
        {
            if (!m_bInited) return;
            m_vOldPos = transform.position;
            m_vTargetPos = Item.Position;
            var relPos = Item.Position - m_vOldPos;
            relPos.y = 0f;
            relPos.Normalize();
            m_vNewTargetRotation = relPos;

            if (m_view != null)
            {
                m_view.transform.localPosition = m_viewOffset;
            }
        }

        private void Item_LookingTo(Item item, Vector3 point)
        {
            if (!m_bInited) return;
            // The cannon aims along the direction from the item's reported position to the point.
            m_vTargetLook = Quaternion.LookRotation((point -item.Position ).normalized);
        }

        /// <summary>
        /// Destroyed hides the label and tank and spawns the explosion at y 0.1, rotated 90° about
        /// x. Idle restores both, refreshes hp and snaps to the item's position.
        /// </summary>
        private void Item_StateChanged(EItemStates newState, EItemStates oldState)
        {
            if (newState == EItemStates.Destroyed)
            {
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(false);
                }
                gameObject.SetActive(false);
                Factory.Instance.SpawnEffect(m_explosionEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), Quaternion.Euler(90, 0, 0), 5);
            }
            if (newState == EItemStates.Idle)
            {
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(true);
                }

                UpdateHpView();
                gameObject.SetActive(true);
                transform.position = Item.Position;
            }
        }

        /// <summary>
        /// Shows the hp fraction on the label: 30 of a 120 maximum gives 0.25.
        /// </summary>
        private void UpdateHpView()
        {
            if (!m_bInited) return;
            int? mh = Item.Property["hp.max"] as int?;
            int? cur = Item.Property["hp"] as int?;
            m_uiView.SetHpProgress((float)cur / (float)mh);
            
        }
    }
}
