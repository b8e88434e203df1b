// Stand-in for the game's servers (battle server): plain working replacement, not the product's server code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.DbProxy.StaticData;
using StaticData;
using P = MMO.Common.ItemPropertiesName;

namespace Server
{
    /// <summary>
    /// An avatar or a bullet in the match.
    /// </summary>
    class Item
    {
        public string m_id;
        public EItemType m_type;
        public float[] m_pos;
        public float m_fRot;
        public Hashtable m_props = new Hashtable();
        public int m_iRevision;
        public int m_iTeam;
        // avatar
        public ServerPeer m_peer;
        public Account m_account;
        public bool m_bAlive = true;
        public float[] m_target;
        public float m_fRespawnAt;
        public bool m_bShield;
        public Dictionary<int, float> m_lastAttack = new Dictionary<int, float>();
        public Dictionary<int, int> m_ammo = new Dictionary<int, int>();
        public List<Effect> m_effects = new List<Effect>();
        // bullet
        public bullet m_bullet;
        public string m_casterId;
        public float m_fExpireAt;

        public int Int(string name)
        {
            return (int)m_props[name];
        }
    }

    class Effect
    {
        public int m_iInteractor;
        public int m_iInstance;
        public int m_iPower;
        public float m_fEndAt;
    }

    public class Game
    {
        public const float TICK = 0.05f;
        const float SPEED = 10;
        const float VIEW_DIST = 60;
        const float RESPAWN = 10;
        const float PICKUP_DIST = 5;
        const float BASE_SIZE = 5;
        const int AVATAR_HP = 100;
        const int PICKUP_ID = 3;
        // Bases of team 1 and 2, the pickup in the middle; bases at z -60 and 60, team 1 spawns at z -40, team 2 at z 40.
        static readonly float[][] BASE_POS = { null, new float[] { 0, 0, -60 }, new float[] { 0, 0, 60 } };
        static readonly float[] PICKUP_POS = { 0, 0, 0 };

        ServerOptions m_options;
        Reception m_reception;
        PhotonServer m_server;
        Stopwatch m_clock = Stopwatch.StartNew();
        List<Item> m_items = new List<Item>();
        HashSet<string> m_hidden = new HashSet<string>();
        int[] m_baseHp = new int[3];
        bool m_bPickupTaken;
        float m_fMatchStart;
        int m_iNextItem;
        int m_iNextInstance;
        Action m_after;

        public int Port
        {
            get { return m_server.Port; }
        }

        float Now
        {
            get { return (float)m_clock.Elapsed.TotalSeconds; }
        }

        IEnumerable<Item> Avatars
        {
            get { return m_items.Where(i => i.m_type == EItemType.Avatar).ToList(); }
        }

        public Game(ServerOptions options, Reception reception)
        {
            m_options = options;
            m_reception = reception;
            NewMatch();
        }

        public int Start()
        {
            m_server = new PhotonServer(m_options.GamePort);
            m_server.OnPeerConnected = peer =>
            {
                if (peer.ApplicationName != "MMO")
                {
                    peer.Disconnect();
                }
            };
            m_server.OnOperationRequest = OnRequest;
            m_server.OnPeerDisconnected = OnDisconnected;
            m_server.Start();
            return m_server.Port;
        }

        public void Stop()
        {
            m_server.Stop();
        }

        public void Service()
        {
            m_server.Service();
        }

        void NewMatch()
        {
            m_items.Clear();
            m_hidden.Clear();
            m_baseHp[1] = m_baseHp[2] = m_options.BaseHp;
            m_bPickupTaken = false;
            m_fMatchStart = -1;
        }

        //------------------------------ sending

        static void Send(ServerPeer peer, EDataType type, object data)
        {
            if (peer.Connected)
            {
                peer.SendEvent((byte)type, MMO.Common.NetData.Data.WriteData(type, data));
            }
        }

        void ToAll(EDataType type, object data, Item except = null)
        {
            foreach (Item a in Avatars)
            {
                if (a != except)
                {
                    Send(a.m_peer, type, data);
                }
            }
        }

        static float[] Pos(float[] pos)
        {
            return (float[])pos.Clone();
        }

        ItemAdded Added(Item item, Item viewer)
        {
            return new ItemAdded
            {
                m_itemId = item.m_id,
                m_itemType = (byte)item.m_type,
                m_pos = Pos(item.m_pos),
                m_fRotation = item.m_fRot,
                m_bMine = item == viewer || item.m_casterId == viewer.m_id,
                m_properties = (Hashtable)item.m_props.Clone(),
                m_iPropertyRevision = item.m_iRevision,
                m_iBulletId = item.m_bullet != null ? item.m_bullet.id.Value : 0,
                m_casterId = item.m_casterId
            };
        }

        SceneObject Scene(int id)
        {
            if (id == PICKUP_ID)
            {
                return new SceneObject { m_iId = id, m_iHp = m_bPickupTaken ? 0 : 1, m_iHpMax = 1 };
            }
            return new SceneObject { m_iId = id, m_iHp = m_baseHp[id], m_iHpMax = m_options.BaseHp };
        }

        void SetProp(Item item, string name, object value)
        {
            if (Equals(item.m_props[name], value))
            {
                return;
            }
            item.m_props[name] = value;
            item.m_iRevision++;
            ToAll(EDataType.ITEM_PROPERTY, new ItemProperty { m_itemId = item.m_id, m_name = name, m_value = value });
        }

        void Remove(Item item)
        {
            m_items.Remove(item);
            ToAll(EDataType.ITEM_REMOVED, new ItemRemoved { m_itemId = item.m_id });
        }

        Item Find(string id)
        {
            return m_items.FirstOrDefault(i => i.m_id == id);
        }

        static float Dist(float[] a, float[] b)
        {
            float dx = a[0] - b[0], dz = a[2] - b[2];
            return (float)Math.Sqrt(dx * dx + dz * dz);
        }

        //------------------------------ requests

        void OnRequest(ServerPeer peer, byte code, Dictionary<byte, object> p)
        {
            Item a = peer.UserData as Item;
            object response = null;
            m_after = null;
            if ((EType)code == EType.ENTER_WORLD)
            {
                response = OnEnter(peer, ParamTable.FromTable<EnterWorld.Request>(p));
            }
            else if (a != null)
            {
                switch ((EType)code)
                {
                    case EType.MOVE: response = OnMove(a, ParamTable.FromTable<Move.Request>(p)); break;
                    case EType.LOOK_TO_POINT: response = OnLook(a, ParamTable.FromTable<LookToPoint.Request>(p)); break;
                    case EType.GET_PROPERTIES: response = OnGetProperties(peer, ParamTable.FromTable<GetProperties.Request>(p)); break;
                    case EType.TRY_ATTACK: response = OnAttack(a, ParamTable.FromTable<TryAttack.Request>(p)); break;
                    case EType.TRY_CREATE_EXPLOSION: response = OnExplosion(a, ParamTable.FromTable<TryCreateExplosion.Request>(p)); break;
                    case EType.TRY_PICK_UP: response = OnPickUp(a, ParamTable.FromTable<TryPickUp.Request>(p)); break;
                    case EType.CL2SV_CHEATS_DETECTED: response = OnCheats(a, ParamTable.FromTable<CheatsDetected.Request>(p)); break;
                }
            }
            if (response == null)
            {
                peer.SendOperationResponse(code, (short)ReturnCode.InvalidOperation, new Dictionary<byte, object>());
                return;
            }
            peer.SendOperationResponse(code, (short)ReturnCode.OK, ParamTable.ToTable(response));
            if (m_after != null)
            {
                m_after();
            }
        }

        void OnDisconnected(ServerPeer peer)
        {
            Item a = peer.UserData as Item;
            peer.UserData = null;
            if (a != null && m_items.Contains(a))
            {
                Remove(a);
                if (!Avatars.Any())
                {
                    NewMatch();
                }
            }
        }

        float[] SpawnPoint(Item a)
        {
            int iSlot = Avatars.Where(o => o.m_iTeam == a.m_iTeam).ToList().IndexOf(a);
            return new float[] { ((iSlot + 2) % 5 - 2) * 4, 0, a.m_iTeam == 1 ? -40 : 40 };
        }

        // The main weapon is a non-alt row that fires bullets, the alt one an is_alt row, both picked by the vehicle id.
        static int WeaponFor(int iVehicleId, bool bAlt)
        {
            List<weapon> rows = StaticDb.Instance.weapon.Values
                .Where(w => w.is_alt.Value == bAlt && (bAlt || StaticDb.Instance.bullet[w.bullet_id.Value].speed.Value > 0))
                .OrderBy(w => w.id.Value).ToList();
            return rows[Math.Abs(iVehicleId - 2) % rows.Count].id.Value;
        }

        EnterWorld.Response OnEnter(ServerPeer peer, EnterWorld.Request req)
        {
            EnterWorld.Response res = new EnterWorld.Response();
            Ticket ticket = m_reception.FindTicket(req.m_token);
            if (ticket == null || peer.UserData != null)
            {
                return res;
            }
            Item a = new Item { m_id = "a" + ++m_iNextItem, m_type = EItemType.Avatar, m_peer = peer, m_account = ticket.m_account };
            a.m_iTeam = Avatars.Count(o => o.m_iTeam == 1) <= Avatars.Count(o => o.m_iTeam == 2) ? 1 : 2;
            a.m_props[P.Name] = ticket.m_account.m_strName;
            a.m_props[P.VehicleId] = ticket.m_iVehicleId;
            a.m_props[P.Team] = a.m_iTeam;
            a.m_props[P.Hp] = AVATAR_HP;
            a.m_props[P.HpMax] = AVATAR_HP;
            a.m_props[P.MoveSpeed] = (int)SPEED;
            a.m_props[P.DamageMult] = 100;
            a.m_props[P.Kills] = 0;
            a.m_props[P.Deaths] = 0;
            a.m_props[P.Xp] = 0;
            a.m_props[P.Weapon] = WeaponFor(ticket.m_iVehicleId, false);
            a.m_props[P.AltWeapon] = WeaponFor(ticket.m_iVehicleId, true);
            m_items.Add(a);
            a.m_pos = SpawnPoint(a);
            a.m_fRot = a.m_iTeam == 1 ? 0 : 180;
            peer.UserData = a;
            if (m_fMatchStart < 0)
            {
                m_fMatchStart = Now;
            }
            res.m_bSuccess = true;
            res.m_avatarId = a.m_id;
            m_after = () =>
            {
                Send(peer, EDataType.ITEM_ADDED, Added(a, a));
                foreach (Item o in m_items.Where(o => o != a))
                {
                    Send(peer, EDataType.ITEM_ADDED, Added(o, a));
                    if (!o.m_bAlive)
                    {
                        Send(peer, EDataType.ITEM_STATE, new ItemState { m_itemId = o.m_id, m_state = 1 });
                    }
                }
                for (int id = 1; id <= PICKUP_ID; id++)
                {
                    Send(peer, EDataType.SCENE_OBJECT, Scene(id));
                }
                foreach (Item o in Avatars.Where(o => o != a))
                {
                    Send(o.m_peer, EDataType.ITEM_ADDED, Added(a, o));
                }
                ToAll(EDataType.ITEM_TELEPORTED, new ItemMoved { m_itemId = a.m_id, m_pos = Pos(a.m_pos), m_fRotation = a.m_fRot });
            };
            return res;
        }

        Move.Response OnMove(Item a, Move.Request req)
        {
            if (a.m_bAlive)
            {
                a.m_target = new float[] { req.m_fTargetPosX, req.m_fTargetPosY, req.m_fTargetPosZ };
            }
            return new Move.Response();
        }

        LookToPoint.Response OnLook(Item a, LookToPoint.Request req)
        {
            ToAll(EDataType.ITEM_LOOK, new ItemLook { m_itemId = a.m_id, m_point = new float[] { req.m_fTargetPosX, req.m_fTargetPosY, req.m_fTargetPosZ } }, a);
            return new LookToPoint.Response();
        }

        GetProperties.Response OnGetProperties(ServerPeer peer, GetProperties.Request req)
        {
            Item item = Find(req.m_itemId);
            if (item != null && req.m_revision < item.m_iRevision)
            {
                m_after = () => Send(peer, EDataType.ITEM_PROPERTIES, new ItemProperties { m_itemId = item.m_id, m_properties = (Hashtable)item.m_props.Clone(), m_iRevision = item.m_iRevision });
            }
            return new GetProperties.Response();
        }

        TryAttack.Response OnAttack(Item a, TryAttack.Request req)
        {
            TryAttack.Response res = new TryAttack.Response();
            int w = req.m_iWeaponId;
            weapon row;
            bullet b;
            if (!a.m_bAlive || (w != a.Int(P.Weapon) && w != a.Int(P.AltWeapon))
                || !StaticDb.Instance.weapon.TryGetValue(w, out row) || !StaticDb.Instance.bullet.TryGetValue(row.bullet_id.Value, out b))
            {
                return res;
            }
            float fLast;
            if (a.m_lastAttack.TryGetValue(w, out fLast) && Now - fLast < row.cooldown.Value)
            {
                return res;
            }
            int iPer = row.bullets_per_attack.Value;
            int iAmmo;
            if (!a.m_ammo.TryGetValue(w, out iAmmo))
            {
                iAmmo = row.bullets_count.Value;
            }
            if (row.bullets_count.Value > 0 && iAmmo < iPer)
            {
                return res;
            }
            a.m_ammo[w] = iAmmo - iPer;
            a.m_lastAttack[w] = Now;
            res.m_bSuccess = true;
            if (b.speed.Value > 0 || b.bullet_type_id.Value == (int)EBulletType.MINE)
            {
                float[] from = { req.m_fSpawnPosX, req.m_fSpawnPosY, req.m_fSpawnPosZ };
                float fYaw = (float)Math.Atan2(req.m_fSpawnDirX, req.m_fSpawnDirZ);
                float fScatter = row.scatter.Value * (float)Math.PI / 180;
                m_after = () =>
                {
                    for (int i = 0; i < iPer; i++)
                    {
                        Item bl = new Item { m_id = "b" + ++m_iNextItem, m_type = EItemType.Bullet, m_pos = Pos(from), m_iTeam = a.m_iTeam };
                        bl.m_fRot = iPer > 1 ? fYaw - fScatter / 2 + fScatter * i / (iPer - 1) : fYaw;
                        bl.m_bullet = b;
                        bl.m_casterId = a.m_id;
                        bl.m_fExpireAt = Now + b.life_time.Value + 1;
                        bl.m_props[P.Team] = a.m_iTeam;
                        m_items.Add(bl);
                        foreach (Item v in Avatars)
                        {
                            Send(v.m_peer, EDataType.ITEM_ADDED, Added(bl, v));
                        }
                    }
                };
            }
            else if (b.explosion_radius.Value < 0 && StaticDb.Instance.interactor.ContainsKey(b.interactor_id.Value))
            {
                m_after = () => AddEffect(a, b);
            }
            return res;
        }

        void AddEffect(Item a, bullet b)
        {
            interactor row = StaticDb.Instance.interactor[b.interactor_id.Value];
            Effect e = new Effect { m_iInteractor = row.id.Value, m_iInstance = ++m_iNextInstance, m_iPower = b.power.Value, m_fEndAt = Now + row.max_time.Value };
            a.m_effects.Add(e);
            ToAll(EDataType.ITEM_INTERACTOR_ADDED, new ItemInteractor { m_itemId = a.m_id, m_iInteractorId = e.m_iInteractor, m_iInstanceId = e.m_iInstance });
            if (e.m_iInteractor == (int)EInteractorTypes.ADD_HP)
            {
                SetProp(a, P.Hp, Math.Min(a.Int(P.HpMax), a.Int(P.Hp) + e.m_iPower));
            }
            else if (e.m_iInteractor == (int)EInteractorTypes.REVIVE_OBJ)
            {
                m_baseHp[a.m_iTeam] = Math.Min(m_options.BaseHp, m_baseHp[a.m_iTeam] + e.m_iPower);
                ToAll(EDataType.SCENE_OBJECT, Scene(a.m_iTeam));
            }
            ApplyEffects(a);
        }

        // move_speed is units per second (SPEED, +power*10 %), damage_mult a percent (+power); a shield blocks damage while its interactor lasts.
        void ApplyEffects(Item a)
        {
            int iSpeed = 100, iDamage = 100;
            a.m_bShield = false;
            foreach (Effect e in a.m_effects)
            {
                switch ((EInteractorTypes)e.m_iInteractor)
                {
                    case EInteractorTypes.SPEED: iSpeed += e.m_iPower * 10; break;
                    case EInteractorTypes.DAMAGE_MULT: iDamage += e.m_iPower; break;
                    case EInteractorTypes.SHIELD: a.m_bShield = true; break;
                }
            }
            SetProp(a, P.MoveSpeed, (int)SPEED * iSpeed / 100);
            SetProp(a, P.DamageMult, iDamage);
        }

        TryCreateExplosion.Response OnExplosion(Item a, TryCreateExplosion.Request req)
        {
            TryCreateExplosion.Response res = new TryCreateExplosion.Response();
            Item bl = Find(req.m_bulletItemId);
            if (bl == null || bl.m_type != EItemType.Bullet || bl.m_casterId != a.m_id)
            {
                return res;
            }
            res.m_bSuccess = true;
            float[] pos = { req.m_fPosX, req.m_fPosY, req.m_fPosZ };
            m_after = () => Explode(bl, a, pos);
            return res;
        }

        void Explode(Item bl, Item caster, float[] pos)
        {
            Remove(bl);
            int iDamage = bl.m_bullet.power.Value * caster.Int(P.DamageMult) / 100;
            float fRadius = Math.Max(1, bl.m_bullet.explosion_radius.Value);
            foreach (Item v in Avatars)
            {
                if (v.m_bAlive && v.m_iTeam != bl.m_iTeam && !v.m_bShield && Dist(v.m_pos, pos) <= fRadius)
                {
                    int iHp = Math.Max(0, v.Int(P.Hp) - iDamage);
                    SetProp(v, P.Hp, iHp);
                    if (iHp == 0)
                    {
                        Kill(v, caster);
                    }
                }
            }
            int iEnemy = 3 - bl.m_iTeam;
            if (m_baseHp[iEnemy] > 0 && Dist(BASE_POS[iEnemy], pos) <= fRadius + BASE_SIZE)
            {
                m_baseHp[iEnemy] = Math.Max(0, m_baseHp[iEnemy] - iDamage);
                ToAll(EDataType.SCENE_OBJECT, Scene(iEnemy));
                if (m_baseHp[iEnemy] == 0)
                {
                    EndMatch(bl.m_iTeam);
                }
            }
        }

        void Kill(Item v, Item killer)
        {
            v.m_bAlive = false;
            v.m_target = null;
            v.m_fRespawnAt = Now + RESPAWN;
            ToAll(EDataType.ITEM_STATE, new ItemState { m_itemId = v.m_id, m_state = 1 });
            ToAll(EDataType.KILL, new Kill { m_killer = (string)killer.m_props[P.Name], m_target = (string)v.m_props[P.Name] });
            SetProp(v, P.Deaths, v.Int(P.Deaths) + 1);
            SetProp(killer, P.Kills, killer.Int(P.Kills) + 1);
            SetProp(killer, P.Xp, killer.Int(P.Xp) + 10);
        }

        TryPickUp.Response OnPickUp(Item a, TryPickUp.Request req)
        {
            TryPickUp.Response res = new TryPickUp.Response();
            if (req.m_iSceneObjectId == PICKUP_ID && !m_bPickupTaken && a.m_bAlive && Dist(a.m_pos, PICKUP_POS) <= PICKUP_DIST)
            {
                m_bPickupTaken = true;
                res.m_bSuccess = true;
                m_after = () =>
                {
                    SetProp(a, P.Hp, a.Int(P.HpMax));
                    ToAll(EDataType.SCENE_OBJECT, Scene(PICKUP_ID));
                };
            }
            return res;
        }

        CheatsDetected.Response OnCheats(Item a, CheatsDetected.Request req)
        {
            Console.WriteLine("cheat " + (ECheatType)req.m_cheatType + " reported by " + a.m_id + " on " + req.m_itemId
                + " at " + req.m_fPosX + ", " + req.m_fPosY + ", " + req.m_fPosZ);
            return new CheatsDetected.Response();
        }

        //------------------------------ tick

        public void Tick()
        {
            foreach (Item a in Avatars)
            {
                if (!a.m_bAlive && Now >= a.m_fRespawnAt)
                {
                    a.m_bAlive = true;
                    a.m_pos = SpawnPoint(a);
                    a.m_fRot = a.m_iTeam == 1 ? 0 : 180;
                    SetProp(a, P.Hp, a.Int(P.HpMax));
                    ToAll(EDataType.ITEM_TELEPORTED, new ItemMoved { m_itemId = a.m_id, m_pos = Pos(a.m_pos), m_fRotation = a.m_fRot });
                    ToAll(EDataType.ITEM_STATE, new ItemState { m_itemId = a.m_id, m_state = 0 });
                }
                if (a.m_bAlive && a.m_target != null)
                {
                    float dx = a.m_target[0] - a.m_pos[0], dy = a.m_target[1] - a.m_pos[1], dz = a.m_target[2] - a.m_pos[2];
                    float fDist = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    float fStep = a.Int(P.MoveSpeed) * TICK;
                    if (fStep >= fDist)
                    {
                        a.m_pos = Pos(a.m_target);
                        a.m_target = null;
                    }
                    else
                    {
                        a.m_pos = new float[] { a.m_pos[0] + dx / fDist * fStep, a.m_pos[1] + dy / fDist * fStep, a.m_pos[2] + dz / fDist * fStep };
                    }
                    if (dx * dx + dz * dz > 1e-6f)
                    {
                        a.m_fRot = (float)(Math.Atan2(dx, dz) * 180 / Math.PI);
                    }
                    ToAll(EDataType.ITEM_MOVED, new ItemMoved { m_itemId = a.m_id, m_pos = Pos(a.m_pos), m_fRotation = a.m_fRot });
                }
                List<Effect> ended = a.m_effects.Where(e => Now >= e.m_fEndAt).ToList();
                foreach (Effect e in ended)
                {
                    a.m_effects.Remove(e);
                    ToAll(EDataType.ITEM_INTERACTOR_REMOVED, new ItemInteractor { m_itemId = a.m_id, m_iInteractorId = e.m_iInteractor, m_iInstanceId = e.m_iInstance });
                }
                if (ended.Count > 0)
                {
                    ApplyEffects(a);
                }
            }
            foreach (Item bl in m_items.Where(i => i.m_type == EItemType.Bullet && Now >= i.m_fExpireAt).ToList())
            {
                Remove(bl);
            }
            foreach (Item viewer in Avatars)
            {
                foreach (Item target in Avatars.Where(t => t != viewer))
                {
                    bool bVisible = Dist(viewer.m_pos, target.m_pos) <= VIEW_DIST;
                    string key = viewer.m_id + "|" + target.m_id;
                    if (bVisible == m_hidden.Contains(key))
                    {
                        if (bVisible)
                        {
                            m_hidden.Remove(key);
                        }
                        else
                        {
                            m_hidden.Add(key);
                        }
                        Send(viewer.m_peer, EDataType.ITEM_VISIBILITY, new ItemVisibility { m_itemId = target.m_id, m_bVisible = bVisible });
                    }
                }
            }
            if (m_fMatchStart >= 0 && Now - m_fMatchStart >= m_options.MatchSeconds)
            {
                int iKills1 = Avatars.Where(a => a.m_iTeam == 1).Sum(a => a.Int(P.Kills));
                int iKills2 = Avatars.Where(a => a.m_iTeam == 2).Sum(a => a.Int(P.Kills));
                int iScore = m_baseHp[1] != m_baseHp[2] ? m_baseHp[1] - m_baseHp[2] : iKills1 - iKills2;
                EndMatch(iScore > 0 ? 1 : iScore < 0 ? 2 : 0);
            }
        }

        // Winners get 100 gold, the others 25; xp is 10 per kill plus 20 for a win. A draw is winner 0.
        void EndMatch(int iWinner)
        {
            List<Item> avatars = Avatars.ToList();
            GameEnd end = new GameEnd { m_iWinnerTeam = iWinner };
            end.m_playerNames = avatars.Select(a => (string)a.m_props[P.Name]).ToArray();
            end.m_playerTeams = avatars.Select(a => a.m_iTeam).ToArray();
            end.m_playerKills = avatars.Select(a => a.Int(P.Kills)).ToArray();
            end.m_playerDeaths = avatars.Select(a => a.Int(P.Deaths)).ToArray();
            foreach (Item a in avatars)
            {
                bool bWin = a.m_iTeam == iWinner;
                int iGold = bWin ? 100 : 25;
                int iXp = a.Int(P.Kills) * 10 + (bWin ? 20 : 0);
                end.m_arAddGolds[a.m_id] = iGold;
                end.m_arXp[a.m_id] = iXp;
                a.m_account.m_iGolds += iGold;
                a.m_account.m_iXp += iXp;
            }
            ToAll(EDataType.GAME_END, end);
            foreach (Item a in avatars)
            {
                a.m_peer.UserData = null;
            }
            NewMatch();
        }
    }
}
