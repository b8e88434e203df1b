/*
 * Rc is the client's Photon listener for the application "MMOReseption". It keeps account state
 * (name, token, id, golds, xp, items, sale info) and exposes the last built Rc through a static
 * Instance. Init connects and registers seven operations, and Update must then be called regularly
 * to pump the peer. Pumping drives OnStatusChanged, OnOperationResponse and OnEvent. Responses go
 * to the peer's OperationsManager, whose Login and TryBuyVehicle handlers write back into this
 * object. Events are read with this object passed as the IEventDataDb, and the Golds and Xp
 * setters raise change actions with the old and new values.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using UnityEngine;
using System;
using StaticData;
using MMO.Client.Unity.Operations;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// Holds the token and vehicle id from the latest start-sale event; nothing here clears it.
    /// </summary>
    public class SalesInfo
    {
        public string token;
        
        public int vehicleId;
    }

    public class Rc : IPhotonPeerListener, MMO.Common.NetData.IEventDataDb
    {
        private IRcListener m_listener;
        private NetSettings m_settings;
        private Peer m_peer;

        /// <summary>
        /// Backing fields for Golds and Xp; both start at 0 until login or game results change
        /// them.
        /// </summary>
        private int m_iGoldsCount = 0;
        private int m_iXpCount = 0;
       
        /// <summary>
        /// The constructor assigns it, so the most recently built Rc replaces any earlier one.
        /// </summary>
        public static Rc Instance
        {
            get;
            set;
        }
        public string UserName
        {
            get;
            set;
        }
        public string Token
        {
            get;
            set;
        }
        public int AccountId
        {
            get;
            set;
        }
        public SalesInfo SalesInfo
        {
            get;
            set;
        }
        /// <summary>
        /// Each action is checked for null before it is invoked, so unsubscribed actions are
        /// skipped.
        /// </summary>
        public Action<string, string> OnRequestJoinGame;
        public Action<int, int> OnGoldChanges;
        public Action<string, int> OnStartSales;
        public Action<int, int> OnXpChanges;
        /// <summary>
        /// Null until a LOGINED login response builds the list.
        /// </summary>
        public List<StaticData.item> Items
        {
            get;
            set;
        }
        public int Golds
        {
            get
            {
                return m_iGoldsCount;
            }
            set
            {
                // Fires only on a real change and before the field is written. Example: 100 → 150
                // calls OnGoldChanges(100, 150) while Golds still reads 100.
                if (m_iGoldsCount != value)
                {
                    if (OnGoldChanges != null)
                    {
                        OnGoldChanges(m_iGoldsCount, value);
                    }
                }
                m_iGoldsCount = value;
            }
        }
        public int Xp
        {
            get
            {
                return m_iXpCount;
            }
            set
            {
                // Same pattern as Golds: OnXpChanges gets the old and new values before the field
                // changes.
                if (m_iXpCount != value)
                {
                    if (OnXpChanges != null)
                    {
                        OnXpChanges(m_iXpCount, value);
                    }
                }
                m_iXpCount = value;
            }
        }
        public IRcListener Listener
        {
            get { return m_listener; }
        }
        public ERcConnectState ConnectState
        {
            get;
            private set;
        }



        //---------------------------------------------------
        public Rc(IRcListener listener, NetSettings settings)
        {
            m_listener = listener;
            m_settings = settings;
            Instance = this;
            ConnectState = ERcConnectState.DISCONNECT;
        }

        /// <summary>
        /// Returns false when Connect cannot even start; no operations are registered then and
        /// ConnectState stays DISCONNECT. A true result means only that connecting began, and
        /// StatusCode.Connect arrives later through Update.
        /// </summary>
        public bool Init(Peer photonPeer)
        {
            m_peer = photonPeer;
            // Photon counts this in milliseconds, so 40000 means 40 seconds.
            m_peer.DisconnectTimeout = 40000;
            if(!photonPeer.Connect(m_settings.ServerAddress, "MMOReseption"))
            {
                return false;
            }
            ConnectState = ERcConnectState.WAITING_FOR_CONNECT;

            // Registering after Connect works because Photon delivers callbacks only inside
            // Service, which Update calls later.
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.Login());
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.GameRequest());
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.TryBuyVehicle());
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.Cl2Rc_StartRevardedAds());
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.Cl2Rc_FinishRevardedAds());
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.Cl2Rc_TryChangeName());
            m_peer.OpManager.Register(new MMO.Client.Unity.Operations.Cl2Sv_BuyGolds());

            return true;
        }

        //------------------------------------------------------
        public void Update()
        {
            // Guards against Update running before Init has stored a peer.
            if(m_peer != null)
            {
                m_peer.Service();
            }
        }

        /// <summary>
        /// Both maps are keyed by avatar id; a missing key leaves that value unchanged. Example:
        /// Golds 200 and an entry of 50 give 250, raising OnGoldChanges(200, 250).
        /// </summary>
        public void OnGameEnd(MMO.Common.NetData.GameEnd data, string strAvatarId)
        {
            if(data.m_arAddGolds.ContainsKey(strAvatarId))
            {
                // `as int?` then .Value throws if the stored value is not an int.
                Golds = Golds + (data.m_arAddGolds[strAvatarId] as int?).Value;
            }

            if (data.m_arXp.ContainsKey(strAvatarId))
            {
                Xp = Xp + (data.m_arXp[strAvatarId] as int?).Value;
            }
        }

        public void TryBuyVehicle(int iVehicleId,
            string orderId,
            string signature,
            string strSaleToken,
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Operations.TryBuyVehicle.SendRequest(
                this, 
                iVehicleId,
                orderId, 
                signature, 
                strSaleToken, callback);
        }

        public void TryBuyGold(
            int iCount,
            string orderId, 
            string signature,
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            // The argument order differs from this method: order id, signature, then count.
            Operations.Cl2Sv_BuyGolds.SendRequest(this, orderId, signature, iCount, callback);
        }

        /// <summary>
        /// Returns false without sending when Init has not stored a peer; a refusal by the
        /// OperationsManager is logged with the operation type.
        /// </summary>
        public bool RequestOperation(MMO.Common.Operations.EType eType, MMO.Common.IOperationHandler handler, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> finishCallback, bool bReliable = false)
        {
            if(m_peer == null)
            {
                return false;
            }

            bool bResult = m_peer.OpManager.RequestOperation(eType, handler, finishCallback, bReliable);
            if(!bResult)
            {
                Debug.Log("Invalid operation request! " + eType.ToString());
            }
            return bResult;
        }



        //------------------------------
        // PhotonPeer callbacks
        //------------------------------
        public void DebugReturn(DebugLevel level, string message)
        {
            Debug.Log(level + " : " + message);
        }

        public void OnEvent(EventData eventData)
        {
            // Passes this object as the IEventDataDb, whose Instance method below supplies
            // handlers for the two event types it knows.
            var @event = MMO.Common.NetData.Data.ReadData(this, eventData.Parameters);
            if(@event != null)
            {
                @event.Exec();
            }
            else
            {
                UnityEngine.Debug.LogError("RC_NET: Invalid reading event data! Event:" + (MMO.Common.NetData.EDataType)eventData.Code);
            }
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            // Every response is forwarded, with its operation code cast to the operation type and
            // its return code cast to ReturnCode.
            m_peer.OpManager.OnOperationResponsed((MMO.Common.Operations.EType)operationResponse.OperationCode, operationResponse.Parameters, (MMO.Common.ReturnCode)operationResponse.ReturnCode);
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            // Status codes not listed, such as exceptions, are ignored and leave ConnectState
            // unchanged.
            switch (statusCode)
            {
                //------ Connection responses
                case StatusCode.Connect:
                    ConnectState = ERcConnectState.CONNECT;
                    m_listener.OnConnect();
                    break;
                
                case StatusCode.Disconnect:
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                    ConnectState = ERcConnectState.DISCONNECT;
                    m_listener.OnDisconnect(statusCode);
                    break;
            }
        }



        //------------------------------
        // MMO.Common.NetData.IEventDataDb
        //------------------------------
        MMO.Common.NetData.IEventHandler MMO.Common.NetData.IEventDataDb.Instance(MMO.Common.NetData.EDataType type)
        {
            // Any other event type gets null here.
            switch (type)
            {
                case MMO.Common.NetData.EDataType.RC2CL_JOIN_GAME:
                    {
                        return new MMO.Common.NetData.EventHandler<MMO.Common.NetData.Rc2Cl_JoinGame>(OnEvent_Rc2Cl_JoinGame);
                    }
                case MMO.Common.NetData.EDataType.RC2CL_START_SALE:
                    {
                        return new MMO.Common.NetData.EventHandler<MMO.Common.NetData.Rc2Cl_StartSale>(OnEvent_Rc2Cl_StartSale);
                    }
            }

            return null;
        }



        //-------------------
        // Event's handler
        //-------------------
        private void OnEvent_Rc2Cl_StartSale(MMO.Common.NetData.Rc2Cl_StartSale data)
        {
            // A new object replaces any earlier sale info instead of editing it.
            this.SalesInfo = new SalesInfo();
            this.SalesInfo.token = data.m_saleToken;
            this.SalesInfo.vehicleId = data.m_vehicleId;
        }



        //-------------------
        // Event's handler
        //-------------------
        private void OnEvent_Rc2Cl_JoinGame(MMO.Common.NetData.Rc2Cl_JoinGame data)
        {
            // With no subscriber, the join request is dropped.
            if(OnRequestJoinGame != null)
            {
                OnRequestJoinGame(data.m_host, data.m_levelName);
            }
        }
    }
}
