/*
 * Drives the local player's tank on the client. It builds the tank model from the item's
 * properties, moves the tank with a CharacterController toward a point picked from the on-screen
 * joystick, aims the cannon and fires through the network avatar. Server data arrives through the
 * Item events subscribed in OnAttachItem. OnUpdate reads input every frame and sets m_vTargetPos,
 * and the UpdateViewDir coroutine sends that target and the cannon direction back as requests
 * every 0.1 s. OnUpdate does nothing until a vehicleId has created m_view and the item is in the
 * Activate state.
 */
using System.Collections;
using Core;
using MMO.Client.Unity;
using MMO.Common;
using UI;
using UnityEngine;
using Utils.Joystick;

namespace LevelObjects
{
    public class Player : ItemView
    {
        public Transform m_explosionEffect;
        public CharacterController m_charController;
        public Transform m_cameraPivotTeam1;
        public Transform m_cameraPivotTeam2;
        public Transform m_laserPrefab;
        public LayerMask m_playerLaserTraceMask;
        public AudioClip m_audioIdle;
        public AudioClip m_audioMove;
        /// <summary>
        /// Tank model made by the factory on the first vehicleId. It is null until then, and
        /// OnUpdate and UpdateViewDir skip their work while it is null.
        /// </summary>
        private TankView m_view;
        /// <summary>
        /// Local position of the model under this object, recorded when the model is set up and
        /// restored on every moving frame.
        /// </summary>
        private Vector3 m_viewOffset;

        /// <summary>
        /// World point the tank drives toward. It is set from joystick input and reset to the
        /// current position on model setup, teleport and respawn.
        /// </summary>
        private Vector3 m_vTargetPos;
        /// <summary>
        /// True from a joystick push until the tank is within 1 unit of m_vTargetPos.
        /// </summary>
        private bool m_bMove;
        private Vector3 m_vOldPos;
        /// <summary>
        /// Gap between the server's position and the local one. It is added as extra velocity while
        /// moving, so the local tank drifts toward the server's position.
        /// </summary>
        private Vector3 m_vPosMistake;
        private EItemStates m_eState;
        private Transform m_playerLaser;
        private AudioSource m_audio;

        /// <summary>
        /// Last target and cannon direction sent to the server; UpdateViewDir compares against
        /// these so that requests go out only after a real change.
        /// </summary>
        private Vector3 m_vOldRequestTarget;
        private Vector3 m_vOldRequestView;
        /// <summary>
        /// Rest position of the cannon, which the recoil animation returns to.
        /// </summary>
        private Vector3 m_vCannonStartLocalPos;
        /// <summary>
        /// Flat heading the model turns toward a little each frame.
        /// </summary>
        private Vector3 m_vNewTargetRotation;

        /// <summary>
        /// Hp as a fraction of max: hp 30 of hp.max 120 gives 0.25. It keeps its last value while
        /// either property is missing.
        /// </summary>
        public float HpProgress { get; private set; }
        public float MoveSpeed { get; private set; }
        /// <summary>
        /// Scales the cannon model uniformly by the multiplier, capped at 1.5: 1.2 gives scale 1.2,
        /// and 2.0 gives 1.5. Nothing happens before the model exists.
        /// </summary>
        public float DamageMult
        {
            set
            {
                float fDamageScale = value;
                if (value >= 1.5f)
                {
                    fDamageScale = 1.5f;
                }
                if (m_view != null)
                {
                    m_view.m_cannon.localScale = new Vector3(fDamageScale, fDamageScale, fDamageScale);
                }
            }
        }

        protected override void OnStart()
        {
            m_audio = GetComponent<AudioSource>();
            base.OnStart();
        }

        protected override void OnAttachItem()
        {
            // These subscriptions are undone one for one in OnDetachItem. Calling OnCreatePlayer
            // makes this object the rules' LocalPlayer.
            Item.Moved += Item_Moved;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.PropertyChanged += Item_PropertyChanged;
            Item.SetProperty += Item_SetProperty;
            StartCoroutine(UpdateViewDir());
            Game.Instance.Rules.OnCreatePlayer(this);
        }

        protected override void OnDetachItem()
        {
            Item.Moved -= Item_Moved;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.PropertyChanged -= Item_PropertyChanged;
            Item.SetProperty -= Item_SetProperty;
        }

        public void AnimateShoot(Bullet bullet)
        {
        }

        private void Item_PropertyChanged(Item item, string name, object value)
        {
            // The model is made only once, but every vehicleId still resets speed to 10, the
            // target point and the laser. The old laser is destroyed first, so only one laser
            // hangs under the cannon.
            if (name == "vehicleId")
            {
                // A non-int value leaves iVehicleId empty, and .Value then throws if the model
                // does not exist yet.
                int? iVehicleId = value as int?;
                if (m_view == null)
                {
                    m_view = Factory.Instance.InstanceTankView(iVehicleId.Value, transform);
                }
                m_viewOffset = m_view.transform.localPosition;
                m_vTargetPos = transform.position;
                m_vCannonStartLocalPos = m_view.m_cannon.localPosition;
                MoveSpeed = 10;
                if (m_playerLaser != null)
                {
                    Destroy(m_playerLaser.gameObject);
                }
                // The laser is parented at the cannon's origin with no extra rotation, so it
                // points along the cannon's forward axis, which OnUpdate then stretches.
                m_playerLaser = Instantiate(m_laserPrefab);
                m_playerLaser.parent = m_view.m_cannon;
                m_playerLaser.localPosition = Vector3.zero;
                m_playerLaser.localRotation = Quaternion.identity;
                return;
            }
            if (name == "team")
            {
                int? iTeam = value as int?;
                if (iTeam.HasValue)
                {
                    // Moves the camera to the team's pivot and informs the rules.
                    OnChangeTeam(iTeam.Value);
                }
                else
                {
                    Debug.LogError("Invalid type");
                }

                return;
            }
            if (name == "hp")
            {
                UpdateHpView();
                return;
            }
            if (name == "move_speed")
            {
                // The value is read back from Item.Property rather than from the value argument; a
                // non-int entry makes .Value throw.
                int? iMoveSpeedMult = Item.Property["move_speed"] as int?;
                MoveSpeed = iMoveSpeedMult.Value;
                return;
            }
            if (name == "damage_mult")
            {
                int? iDamageMult = Item.Property["damage_mult"] as int?;
                // damage_mult is a percentage: 150 becomes a multiplier of 1.5.
                DamageMult = (float)iDamageMult.Value / 100;
                return;
            }
        }

        /// <summary>
        /// Handles the full property set: team, move_speed and damage_mult are each applied when
        /// present.
        /// </summary>
        private void Item_SetProperty(Item item)
        {
            // Repeats the vehicleId setup of Item_PropertyChanged for a whole property set. Hp is
            // refreshed last, and UpdateHpView itself skips the refresh when the hp keys are
            // absent.
            if (item.Property.ContainsKey("vehicleId"))
            {
                int? iVehicleId = Item.Property["vehicleId"] as int?;
                if (m_view == null)
                {
                    m_view = Factory.Instance.InstanceTankView(iVehicleId.Value, transform);
                }
                m_viewOffset = m_view.transform.localPosition;
                m_vTargetPos = transform.position;
                m_vCannonStartLocalPos = m_view.m_cannon.localPosition;
                MoveSpeed = 10;
                if (m_playerLaser != null)
                {
                    Destroy(m_playerLaser.gameObject);
                }
                m_playerLaser = Instantiate(m_laserPrefab);
                m_playerLaser.parent = m_view.m_cannon;
                m_playerLaser.localPosition = Vector3.zero;
                m_playerLaser.localRotation = Quaternion.identity;
            }

            if (item.Property.ContainsKey("team"))
            {
                // Team goes through Item_PropertyChanged so that the camera and the rules are
                // updated the same way as for a single change.
                Item_PropertyChanged(item, "team", item.Property["team"]);
            }
            if (item.Property.ContainsKey("move_speed"))
            {
                int? iMoveSpeedMult = Item.Property["move_speed"] as int?;
                MoveSpeed = iMoveSpeedMult.Value;
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                int? iDamageMult = Item.Property["damage_mult"] as int?;
                DamageMult = (float)iDamageMult.Value / 100;
            }

            UpdateHpView();
        }

        private void Item_Teleported(Item item)
        {
            // Snaps position and yaw, then clears the target and the correction, so the tank
            // neither drives back toward its old point nor drifts.
            transform.position = item.Position;
            transform.rotation = Quaternion.Euler(0, item.Rotation, 0);
            m_vTargetPos = transform.position;
            m_vPosMistake = Vector3.zero;
        }

        private void Item_Moved(Item item)
        {
            m_vOldPos = transform.position;
            // A server position 2 units ahead adds 2 units per second toward it while moving. Gaps
            // over 5 units are snapped at once instead.
            m_vPosMistake = item.Position - transform.position;
            if (m_vPosMistake.magnitude > 5)
            {
                transform.position = item.Position;
                m_vPosMistake = Vector3.zero;
            }
        }

        private void OnChangeTeam(int iTeam)
        {
            // Team 1 gets the first pivot and any other team value the second. The main camera is
            // reparented and zeroed, so it takes the pivot's pose exactly.
            if (iTeam == 1)
            {
                Camera.main.transform.parent = m_cameraPivotTeam1;
                Camera.main.transform.localPosition = Vector3.zero;
                Camera.main.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Camera.main.transform.parent = m_cameraPivotTeam2;
                Camera.main.transform.localPosition = Vector3.zero;
                Camera.main.transform.localRotation = Quaternion.identity;
            }
            // The rules then set the minimap team and raise onChangeLocalPlayerTeam.
            Game.Instance.Rules.OnCangePlayerTeam(this, iTeam);
        }

        private IEnumerator UpdateViewDir()
        {
            while (true)
            {
                // Polls every 0.1 s and sends nothing while the model is missing.
                yield return new WaitForSeconds(0.1f);
                if (m_view == null)
                {
                    continue;
                }
                // A look request goes out for a point 10 units along the cannon once its direction
                // has moved more than 0.1 from the last request.
                if ((m_vOldRequestView - m_view.m_cannon.forward).magnitude > 0.1f)
                {
                    m_vOldRequestView = m_view.m_cannon.forward;
                    Item.RequestLookToPoint(transform.position + m_view.m_cannon.forward * 10.0f);
                }

                // A move request goes out once the target has moved more than 0.5 units from the
                // last one sent. It carries the raw Vertical and Horizontal axes.
                if (Vector3.Distance(m_vOldRequestTarget, m_vTargetPos) > 0.5f)
                {
                    m_vOldRequestTarget = m_vTargetPos;
                    var vControls = new Vector3(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"),0);
                    Item.RequestMove(m_vTargetPos, vControls);
                }
            }
        }

        private void Item_StateChanged(EItemStates newState, EItemStates oldState)
        {
            // The stored state gates OnUpdate and TryAltAttack.
            m_eState = newState;
            if (newState == EItemStates.Deactivate)
            {
                m_audio.Stop();
                m_view.gameObject.SetActive(false);
                // The explosion is placed on the ground at height 0.1, rotated to lie flat, and
                // removed after 10 seconds.
                Transform oExplosion = Instantiate(m_explosionEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), Quaternion.Euler(90, 0, 0)) as Transform;
                Destroy(oExplosion.gameObject, 10);
                Game.Instance.OnDeathLocalPlayer();
                // Colliders are switched off so that the dead tank no longer collides.
                Collider[] arColiders = GetComponents<Collider>();
                foreach (var oCol in arColiders)
                {
                    oCol.enabled = false;
                }
            }
            if (newState == EItemStates.Activate)
            {
                m_view.gameObject.SetActive(true);
                // On respawn the tank snaps to the server position. The last requested target is
                // set equal to the new target, so UpdateViewDir sends no move until the player
                // steers.
                transform.position = Item.Position;
                m_vTargetPos = transform.position;
                m_vOldRequestTarget = m_vTargetPos;
                m_vPosMistake = Vector3.zero;
                m_bMove = false;

                Collider[] arColliders = GetComponents<Collider>();
                foreach (var oCol in arColliders)
                {
                    oCol.enabled = true;
                }
            }
        }

        private void UpdateHpView()
        {
            // Both keys must be present before the division.
            if (!Item.Property.ContainsKey("hp.max") || !Item.Property.ContainsKey("hp"))
            {
                return;
            }
            int? iHpMax = Item.Property["hp.max"] as int?;
            int? iHp = Item.Property["hp"] as int?;
            HpProgress = (float)iHp.Value / iHpMax.Value;
        }

        /// <summary>
        /// Recoil: pushes the cannon 0.5 units back along its forward axis and then returns it to
        /// rest over about half a second.
        /// </summary>
        private IEnumerator AnimateCannon()
        {
            float fStartTime = Time.time;
            m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
            m_view.m_cannon.position -= m_view.m_cannon.transform.forward * 0.5f;
            while (true)
            {
                yield return null;
                // fDt grows from 0 to past 1 over 0.5 s. Because each lerp starts from the current
                // position, the return eases in faster than a straight line, and the final
                // assignment lands exactly on rest.
                float fDt = (Time.time - fStartTime) / 0.5f;

                m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fDt);
                if (fDt > 1)
                {
                    break;
                }
            }
            m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
        }

        public void TryAltAttack()
        {
            // Ignored while dead; otherwise the avatar is asked to fire from the bullet spawn
            // along the cannon.
            if (m_eState == EItemStates.Deactivate)
            {
                return;
            }
            Game.Instance.NetGame.Avatar.TryAltAttack(m_view.m_bulletSpawn.position, m_view.m_cannon.forward);
        }

        protected override void OnUpdate()
        {
            if (m_view == null)
            {
                return;
            }

            if (m_eState != EItemStates.Activate)
            {
                return;
            }

            if (m_playerLaser != null)
            {
                RaycastHit oLaserTraceHit;
                // At scale 1 the laser spans 18 units, so a hit at 9 units sets the z scale to
                // 0.5. Hits within 5 units keep the last scale, and no hit restores full length.
                if (Physics.Raycast(m_view.m_bulletSpawn.position, m_view.m_cannon.forward, out oLaserTraceHit, 18, m_playerLaserTraceMask.value))
                {
                    if (oLaserTraceHit.distance > 5)
                    {
                        m_playerLaser.localScale = new Vector3(1, 1, oLaserTraceHit.distance / 18.0f);
                    }
                }
                else
                {
                    m_playerLaser.localScale = new Vector3(1, 1, 1);
                }
            }


            // A tank that falls below -2 is lifted back to height 3 at the same x and z.
            if (transform.position.y < -2)
            {
                transform.position = new Vector3(transform.position.x, 3, transform.position.z);
            }


            bool bTouchControl = false;
            float dx = Joystick.GetValue("move").x;
            float dy = Joystick.GetValue("move").y;
            float attackX = Joystick.GetValue("attack").x;
            float attackY = Joystick.GetValue("attack").y;
            float attackIsDown = Joystick.GetValue("attack").z;
            float attackCancel = Joystick.GetValue("attack").w;
            bTouchControl = true;

            // dy steers along the flattened camera forward and dx along camera right. A full push
            // up (dx 0, dy 1) puts the target 3 units ahead in the camera's view.
            if (dx != 0 || dy != 0)
            {
                Vector3 vCamForwardNorm = Camera.main.transform.forward;
                vCamForwardNorm.y = 0;
                vCamForwardNorm.Normalize();
                var dir_to = new Vector3(dy, 0, dx);
                dir_to.Normalize();
                m_vTargetPos = transform.position + vCamForwardNorm * dir_to.x * 3 + Camera.main.transform.right * dir_to.z * 3;
                var tmp = (m_vTargetPos - transform.position);
                tmp.y = 0;
                tmp.Normalize();
                m_vNewTargetRotation = tmp;
                m_bMove = true;
            }
            // The model turns 20% of the way toward the new heading each frame.
            m_view.transform.rotation = Quaternion.LookRotation(Vector3.Lerp(m_view.transform.forward, m_vNewTargetRotation, 0.2f));
            if (m_bMove)
            {
                Vector3 vNormMove = (m_vTargetPos - transform.position).normalized;
                // SimpleMove takes units per second and applies gravity itself; the server
                // correction is added directly to the velocity.
                m_charController.SimpleMove(vNormMove * MoveSpeed + m_vPosMistake);
                m_view.transform.localPosition = m_viewOffset;
                // Movement stops once the tank is within 1 unit of the target.
                m_bMove = Vector3.Distance(transform.position, m_vTargetPos) > 1;
                if (m_view.m_bodyRenderer != null)
                {
                    // Above 0.5 units per second the track texture scrolls 9 units per second,
                    // forward or backward depending on whether the motion points along the model's
                    // facing.
                    if (m_charController.velocity.magnitude > 0.5f)
                    {
                        foreach (var oMat in m_view.m_bodyRenderer.materials)
                        {
                            Vector2 vOffset = oMat.GetTextureOffset("_MainTex");
                            if (Vector3.Dot(vNormMove, m_view.transform.forward) > 0)
                            {
                                vOffset.y = vOffset.y + 9 * Time.deltaTime;
                            }
                            else
                            {
                                vOffset.y = vOffset.y - 9 * Time.deltaTime;
                            }
                            oMat.SetTextureOffset("_MainTex", vOffset);
                        }
                    }
                }
            }
            // The model's own move clip is preferred over the default one. The sound starts when
            // movement begins and stops when it ends.
            if (m_bMove && !m_audio.isPlaying)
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
            else if (!m_bMove && m_audio.isPlaying)
            {
                m_audio.Stop();
            }

            Vector3 vCamForward = Camera.main.transform.forward;
            vCamForward.y = 0;
            vCamForward.Normalize();
            // A negative w means attackX and attackY are a screen position. The cannon turns
            // horizontally toward where that point's ray meets the ground plane at y = 0.
            if (attackCancel < 0)
            {
                Vector3 vScreenPoint = new Vector3(attackX, attackY, 0);
                var oPlane = new Plane(Vector3.up, 0);
                var oRay = Camera.main.ScreenPointToRay(vScreenPoint);
                float fDist = 0;
                if (oPlane.Raycast(oRay, out fDist))
                {
                    var vDir = oRay.GetPoint(fDist) - m_view.m_cannon.position;
                    vDir.y = 0;
                    m_view.m_cannon.rotation = Quaternion.LookRotation(vDir.normalized);
                }
            }
            else
            {
                // Otherwise they are stick values giving an aim point 5 units per full deflection
                // in camera space. Deflections of 0.1 or less leave the cannon where it is.
                Vector3 vAimTarget = transform.position + vCamForward * attackY * 5 + Camera.main.transform.right * attackX * 5;
                var vDir = new Vector3(attackX, 0, attackY);
                if (vDir.magnitude > 0.1f)
                {
                    m_view.m_cannon.rotation = Quaternion.LookRotation((vAimTarget - transform.position).normalized);
                }
            }

            // Fires while the attack press level is above 0.9. The recoil plays only when the
            // avatar reports that a shot was made.
            if (attackIsDown > 0.9f || (Input.GetMouseButton(0) && !bTouchControl))
            {
                if (Game.Instance.NetGame.Avatar.TryAttack(m_view.m_bulletSpawn.position, m_view.m_cannon.forward))
                {
                    StartCoroutine(AnimateCannon());
                }
            }
            if (Input.GetMouseButton(1) && !bTouchControl)
            {
                TryAltAttack();
            }
        }


    }
}
