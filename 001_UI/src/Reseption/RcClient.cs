/*
 * Lazily created singleton around the reception connection. Init reads the server address from
 * PlayerPrefs, falling back to a default, then builds the Rc with these settings and a UDP Peer.
 * OnUpdate must be called regularly to pump the connection. Connect, and the OnConnect and
 * OnDisconnect callbacks, each report the current ConnectState through OnChangeConnectState. A
 * disconnect also loads the "Start" scene.
 */
using System;
using Core;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;

namespace Reseption
{
    public class RcClient : IRcListener
    {
        private static RcClient s_rc;
        GameSettings m_settings = new GameSettings();

        private Rc m_rc;
        private Peer m_peer;

        public static RcClient Instance
        {
            get
            {
                if (s_rc == null)
                {
                    s_rc = new RcClient();
                    // Init runs before the instance is returned, so ConnectState, SalesInfo and Rc
                    // always find m_rc set.
                    s_rc.Init();
                }
                return s_rc;
            }
        }

        public ERcConnectState ConnectState
        {
            get { return m_rc.ConnectState; }
        }

        public SalesInfo SalesInfo
        {
            get { return m_rc.SalesInfo; }
            set { m_rc.SalesInfo = value; }
        }

        public Rc Rc
        {
            get { return m_rc; }
        }

        public GameSettings Settings
        {
            get { return m_settings; }
        }

        public void Init()
        {
            m_settings.ServerAddress = UnityEngine.PlayerPrefs.GetString(GameSettings.PlayerPrefs_Region, "203.0.113.10:5040");
            m_rc = new Rc(this, m_settings);
            m_peer = new Peer(m_rc, ConnectionProtocol.Udp, true);
        }

        public void OnUpdate()
        {
            m_rc.Update();
        }

        public bool Connect()
        {
            UnityEngine.Debug.Log(String.Format("Start connecting to <{0}>", m_settings.ServerAddress));
            // The state is reported right after Init, whether or not the connection has succeeded
            // yet.
            var bResult = m_rc.Init(m_peer);
            if (OnChangeConnectState != null)
            {
                OnChangeConnectState(ConnectState);
            }
            return bResult;
        }

        /// <summary>
        /// Callback for connection state changes; it may be null, and each caller checks it first.
        /// </summary>
        public Action<ERcConnectState> OnChangeConnectState;

        public void OnConnect()
        {
            UnityEngine.Debug.Log("Connected to reseption.");
            if (OnChangeConnectState != null)
            {
                OnChangeConnectState(ConnectState);
            }
        }

        public void Disconnect()
        {
            m_peer.Disconnect();
        }


        public void OnDisconnect(StatusCode returnCode)
        {
            UnityEngine.Debug.Log("Disconnect from reseption. Code:" + returnCode);
            if (OnChangeConnectState != null)
            {
                OnChangeConnectState(ConnectState);
            }
            // Any disconnect, including one started by Disconnect, returns the game to the "Start"
            // scene.
            UnityEngine.Application.LoadLevel("Start");
        }

        public void OnLogining(int iAccountId, string strToken)
        {
        }
    }
}
