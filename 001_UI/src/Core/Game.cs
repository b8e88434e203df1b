/*
 * Holds the single client game session. Init builds a NetGame and a UDP Peer from the given
 * settings, OnUpdate pumps the network each tick, and EndGame disconnects and drops both, along
 * with the pooled destructible-environment clone. The NetGame is given this object as its
 * IGameListener, so network callbacks land here. Added items are spawned through
 * LevelObjects.Factory and linked back through an ItemUserData stored on the item, and removed
 * items are returned to their pool or destroyed. Connection, kill, death and game-end notices are
 * passed on to the public Action fields. Members that read m_netProxy need Init to have run and
 * EndGame not yet.
 */
using Core;
using ExitGames.Client.Photon;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public class Game : ScriptableObject, IGameListener
    {
        /// <summary>
        /// Cache filled lazily by Instance; once set, the same object is returned for the rest of
        /// the run.
        /// </summary>
        static Game s_game = null;

        GameSettings m_settings;
        /// <summary>
        /// NonSerialized keeps the live connection objects out of the asset's saved data.
        /// </summary>
        [NonSerialized]
        NetGame m_netProxy;
        [NonSerialized]
        Peer m_peer;

        /// <summary>
        /// Receives killer and target names from ShowKillInfo; null means no listener, and every
        /// invoke here checks for that first.
        /// </summary>
        public Action<string, string> GameRules_OnKill = null;
        public Action<bool> OnConnectingResult;
        
        public Action<int, List<MMO.Client.Unity.World.Rules.PlayerInfo>> OnGameEndResult = null;
        public Action OnLocalPlayerDeath;
        public Action<int> OnChangeControlsMode;
        public Action<MMO.Client.Unity.Item> OnConnectPlayer;

        public LevelObjects.DestructibleEnvPoolObj m_destructablePoolPerf;
        /// <summary>
        /// Clone of m_destructablePoolPerf made on first access to DestructibleEnvPool; null means
        /// no clone exists, which DestructibleEnvPoolObjReleased reports.
        /// </summary>
        LevelObjects.DestructibleEnvPoolObj m_poolInstance = null;

        /// <summary>
        /// Kills credited to the local user since their last death; ShowKillInfo raises it and
        /// resets it.
        /// </summary>
        int m_iLocalPlayerKillCount;

        /// <summary>
        /// Protected, so instances come from Instance through Resources.Load or
        /// ScriptableObject.CreateInstance.
        /// </summary>
        protected Game()
        {

        }
        public int Gift { get; set; }

        public MMO.Client.Unity.NetGame NetGame
        {
            get
            {
                return m_netProxy;
            }
        }

        public Vector3 LocalPlayerPos
        {
            get
            {
                // Returns Vector3.zero whenever there are no rules or no local player yet, so
                // callers need no null checks.
                if ( Rules == null )
                    return Vector3.zero;

                if ( Rules.LocalPlayer == null )
                    return Vector3.zero;

                return Rules.LocalPlayer.transform.position;
            }
        }

        public Rules.GameRules Rules { set; get; }

        public GameSettings Settings
        {
            get
            {
                return m_settings;
            }
        }

        public GameStates.GameState State
        {
            get
            {
                // Reads straight from m_netProxy, so it throws a NullReferenceException before
                // Init or after EndGame.
                return m_netProxy.State;
            }
        }

        public bool IsDebugLogEnabled
        {
            get
            {
                return false;
            }
        }

        public bool DestructibleEnvPoolObjReleased { get { return m_poolInstance == null; } }
        public LevelObjects.DestructibleEnvPoolObj DestructibleEnvPool
        {
            get
            {
                // The prefab is cloned once and that clone is returned until EndGame destroys it
                // and clears the field.
                if (m_poolInstance == null)
                {
                    m_poolInstance = (LevelObjects.DestructibleEnvPoolObj)Instantiate(m_destructablePoolPerf);
                }
                return m_poolInstance; 
            }
        }

        public static Game Instance
        {
            get
            {
                if (s_game == null)
                {
                    // A "Game" asset in a Resources folder is preferred; a blank instance is
                    // created only when none loads, and it has no pool prefab assigned.
                    s_game = Resources.Load("Game") as Game;
                    if (s_game == null)
                    {
                        s_game = ScriptableObject.CreateInstance<Game>();
                    }
                }

                return s_game;
            }

        }

        /// <summary>
        /// Order matters: NetGame needs this listener and the settings, the Peer needs the NetGame,
        /// and the factory is assigned before NetGame.Init runs. The return value is whatever
        /// NetGame.Init reports.
        /// </summary>
        public bool Init( GameSettings settings )
        {
            m_settings = settings;
            m_netProxy = new NetGame( this, m_settings );
            m_peer = new Peer( m_netProxy, ConnectionProtocol.Udp, false );

            m_netProxy.PoolObjectsFactory = LevelObjects.Factory.Instance;
            return m_netProxy.Init(m_peer);
        }

        public void EndGame()
        {
            // Needs a live session, because m_netProxy is dereferenced before any null check; the
            // disconnect is sent before the references are cleared.
            m_netProxy.SetDisconnected(StatusCode.Disconnect);

            m_netProxy = null;
            m_peer = null;
            m_settings = null;
            if (m_poolInstance != null)
            {
                Destroy(m_poolInstance);
            }

            m_poolInstance = null;
        }

        public void OnUpdate()
        {
            if ( m_netProxy != null )
                m_netProxy.OnUpdate();
        }

        public void OnApplicationQuit()
        {
            if (m_netProxy != null)
                m_netProxy.SetDisconnected(StatusCode.Disconnect);
        }

        public void OnLoadingWorldComplite( )
        {
            // Enters the network world once the world scene has loaded; it is ignored when no
            // session exists.
            if ( m_netProxy != null )
                m_netProxy.EnterToWorld();
        }

        public void OnDeathLocalPlayer()
        {
            if (OnLocalPlayerDeath != null)
                OnLocalPlayerDeath();
        }

        public void OnSpawnLocalPlayer( MMO.Client.Unity.NetGame game, Item item, string strPrefabName, Vector3 pos )
        {
        }

        public void OnItemAdded( NetGame game, Item item )
        {
            // Bullets are spawned from their database record id. Every other item type is treated
            // as a player, using "Player_Module" when the item is the local one and
            // "ForeignPlayer" otherwise, and raises OnConnectPlayer.
            string strPrefab = "ForeignPlayer";
            if (item.IsMine)
                strPrefab = "Player_Module";

            bool bConnectPlayer = false;
            Transform unityObject = null;
            if (item.Type == MMO.Common.EItemType.Bullet)
            {
                MMO.Client.Unity.Items.Bullet bullet = item as MMO.Client.Unity.Items.Bullet;
                unityObject = LevelObjects.Factory.Instance.InstanceBullet(bullet.DbRecord.id.Value, item.Position);
            }
            else
            {
                bConnectPlayer = true;
                unityObject = LevelObjects.Factory.Instance.InstanceObject(strPrefab, item.Position);
            }

            // The spawned transform is stored on the item so OnItemRemoved can find it; the
            // spawned object must carry an ItemView, or the next lines throw.
            ItemUserData data = new ItemUserData();
            data.m_unityObject = unityObject;
            item.UserData = data;

            LevelObjects.ItemView itemView = unityObject.gameObject.GetComponent<LevelObjects.ItemView>();
            itemView.AttachTo(item);

            if (bConnectPlayer)
            {
                if (OnConnectPlayer != null)
                    OnConnectPlayer(item);
            }
        }

        public void OnItemRemoved( NetGame game, Item item )
        {
            ItemUserData userData = item.UserData as ItemUserData;
            if ( userData != null)
            {
                if ( userData.m_unityObject != null)
                {
                    Utils.ObjectInPool poolObj = userData.m_unityObject.GetComponent<Utils.ObjectInPool>();
                    LevelObjects.ItemView itemView = userData.m_unityObject.GetComponent<LevelObjects.ItemView>();
                    // A pooled object with a view is detached and freed after the view's
                    // DestroyDelay, for example 1 second for a Bullet. A pooled object without a
                    // view is freed at once. Unpooled objects are destroyed, after DestroyDelay
                    // when a view exists.
                    if (poolObj != null)
                    {
                        if (itemView != null)
                        {
                            itemView.AttachTo(null);
                            poolObj.SetNoUse(itemView.DestroyDelay);
                        }
                        else
                        {
                            poolObj.SetNoUse(0);
                        }
                    }
                    else
                    {
                        if ( itemView == null)
                        {
                            MonoBehaviour.Destroy( userData.m_unityObject.gameObject );
                        }
                        else
                        {
                            itemView.AttachTo( null );

                            MonoBehaviour.Destroy(userData.m_unityObject.gameObject, itemView.DestroyDelay);
                        }
                    }

                    
                }
            }

            // UserData is cleared in every case, even when nothing was stored.
            item.UserData = null;
        }

        public void ShowKillInfo( NetGame game, string killer, string target)
        {
            if ( GameRules_OnKill != null )
            {
                GameRules_OnKill( killer, target );
            }

            // Kills count only when the killer name equals the local user name. From the tenth
            // kill on, each further kill retries the achievement unlock while the service is
            // connected. On a self-kill the count rises and then drops back to 0 at the target
            // check.
            if (killer == MMO.Client.Unity.Reseption.Rc.Instance.UserName)
            {
                m_iLocalPlayerKillCount++;
                if (m_iLocalPlayerKillCount >= 10)
                {
                    if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected)
                        SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("god_of_war");
                }
            }
            if (target == MMO.Client.Unity.Reseption.Rc.Instance.UserName)
            {
                m_iLocalPlayerKillCount = 0;
            }
        }

        public void OnSceneObjectAdded( MMO.Client.Unity.World.Objects.SceneObjectWrapper so )
        {
        
        }
        
        public void LogDebug( NetGame game, string message )
        {
            Debug.Log( "NET_DEBUG:" + message);
        }
        public void LogError( NetGame game, string message )
        {
            Debug.LogError( "NET_ERROR:" + message);
        }

        public void OnConnect(NetGame game)
        {
            Debug.Log( "Connecting: SUCCESS" );

            if (OnConnectingResult != null)
                OnConnectingResult(true);
        }

        public void OnDisconnect( NetGame game, StatusCode returnCode )
        {
            Debug.Log("Disconnect" );

            if (OnConnectingResult != null)
                OnConnectingResult(false);
        }

        /// <summary>
        /// Only the first character is examined. A string starting with '?' is replaced by a fixed
        /// name, and anything else, including an empty string, comes back unchanged.
        /// </summary>
        public  string LocalizeString( string strInput )
        {
            foreach ( char c in strInput )
            {
                if (c == '?')
                    return "Новичок";
                break;
            }
            return strInput;
        }

        public string Xp2LevelName(int xp)
        {
            // Keeps the key of the last entry, in enumeration order, whose xp threshold is at or
            // below xp, starting from key 1. For example, thresholds 1→0, 2→100 and 3→300 with xp
            // 150 give key 2. Key 1 must exist in levelup or the final lookup throws when nothing
            // matches.
            long iKeyResult = 1;

            foreach (KeyValuePair<long, StaticData.levelup> pair in StaticDb.Instance.levelup)
            {
                if (xp >= pair.Value.xp.Value)
                    iKeyResult = pair.Key;
            }

            return StaticDb.Instance.levelup[iKeyResult].name.Value;
        }

        public void OnGameEnd( int iWinnerTeam, List<MMO.Client.Unity.World.Rules.PlayerInfo> arPlayersInfo )
        {
            if (OnGameEndResult != null)
                OnGameEndResult(iWinnerTeam, arPlayersInfo);
        }
    }
}
