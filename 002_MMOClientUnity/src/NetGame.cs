/*
 * Connects to the game server and mirrors its world on the client. Init connects the peer and
 * registers the operation handlers, and the caller must then call OnUpdate every frame. Inside
 * OnUpdate, Service dispatches status changes, events and responses. Each event is read through
 * Data.ReadData, with this class as the IEventDataDb that picks a handler by event type. The
 * handlers look items up in m_items by id, update them, and raise the item delegates and listener
 * calls. State moves from Disconnected to WaitingForConnect and then to Connected. SetDisconnected
 * is the one path back, and it tells the listener only once.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.World.Objects;
using MMO.Client.Unity.World.Rules;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Game-server client, the twin of Rc: it owns the peer, turns the server's events into Items
    /// and listener calls, and sends the game operations.
    /// </summary>
    public class NetGame : IPhotonPeerListener, IEventDataDb
    {
        IGameListener m_listener;
        NetSettings m_settings;
        Peer m_peer;
        /// <summary>
        /// Every item the client knows, keyed by server id. Only ItemAdded adds entries and only
        /// ItemRemoved removes them.
        /// </summary>
        Dictionary<string, Item> m_items = new Dictionary<string, Item>();
        /// <summary>
        /// Scene objects keyed by id. Entries are created on first sight and never removed here.
        /// </summary>
        Dictionary<int, SceneObjectWrapper> m_sceneObjects = new Dictionary<int, SceneObjectWrapper>();
        /// <summary>
        /// Items added but not yet given their deferred SetProperty call.
        /// </summary>
        List<Item> m_newItems = new List<Item>();
        /// <summary>
        /// The subset of m_newItems last reported hidden; these keep waiting until they are shown.
        /// </summary>
        HashSet<Item> m_hiddenNew = new HashSet<Item>();

        public GameStates.GameState State
        {
            get;
            set;
        }
        /// <summary>
        /// The game's object factory, kept for the game's own views.
        /// </summary>
        public object PoolObjectsFactory
        {
            get;
            set;
        }
        /// <summary>
        /// This client's own tank, once the server has added it.
        /// </summary>
        public AvatarItem Avatar
        {
            // Set when an added item is both this client's and an avatar. It is not cleared when
            // that item is removed.
            get;
            private set;
        }



        //---------------------------------------------------
        public NetGame(IGameListener listener, NetSettings settings)
        {
            m_listener = listener;
            m_settings = settings;
            State = GameStates.GameState.Disconnected;
        }

        public bool Init(Peer peer)
        {
            m_peer = peer;
            // On a failed connect, State stays Disconnected and no operation handlers are
            // registered.
            if (!peer.Connect(m_settings.ServerAddress, m_settings.ApplicationName))
            {
                return false;
            }
            // The actual connect result arrives later, through OnStatusChanged.
            State = GameStates.GameState.WaitingForConnect;

            // These handlers receive the responses that OnOperationResponse routes through
            // OpManager by operation type.
            m_peer.OpManager.Register(new Operations.EnterWorld());
            m_peer.OpManager.Register(new Operations.Move());
            m_peer.OpManager.Register(new Operations.LookToPoint());
            m_peer.OpManager.Register(new Operations.TryAttack());
            m_peer.OpManager.Register(new Operations.GetProperties());
            m_peer.OpManager.Register(new Operations.TryPickUp());
            m_peer.OpManager.Register(new Operations.TryCreateExplosion());
            m_peer.OpManager.Register(new Operations.Cl2Sv_CheatsDetected());
            return true;
        }

        public void OnUpdate()
        {
            // A new item's view starts on the first frame it is shown (ForeignPlayer makes its label
            // then), so the item's full property set reaches it on the update after that.
            foreach (Item item in m_newItems.ToArray())
            {
                // Leaves the queue if it is no longer the current item for its id, or if it is not
                // hidden. The deferred call is made only for a still-current item. Example: item A
                // is added and no hide event arrives, so the next update calls A.SetProperty once.
                // If A is reported hidden first, it waits for a visible event.
                if (Find(item.Id) != item || !m_hiddenNew.Contains(item))
                {
                    m_newItems.Remove(item);
                    m_hiddenNew.Remove(item);
                    if (Find(item.Id) == item && item.SetProperty != null)
                    {
                        item.SetProperty(item);
                    }
                }
            }
            if (m_peer != null)
            {
                // Sends queued operations and dispatches received callbacks on this thread.
                m_peer.Service();
            }
        }

        public void EnterToWorld()
        {
            // Sends the reception's token; this needs a connected peer to have any effect.
            Operations.EnterWorld.SendRequest(this, Reseption.Rc.Instance.Token);
        }

        /// <summary>
        /// Leaves the server (if still connected) and tells the listener once.
        /// </summary>
        public void SetDisconnected(StatusCode statusCode)
        {
            // Repeated disconnects, such as an explicit call followed by the status callback,
            // reach the listener only once.
            if (State == GameStates.GameState.Disconnected)
            {
                return;
            }
            State = GameStates.GameState.Disconnected;
            // Init sets m_peer before State leaves Disconnected.
            m_peer.Disconnect();
            m_listener.OnDisconnect(this, statusCode);
        }

        public bool RequestOperation(MMO.Common.Operations.EType eType, IOperationHandler handler, System.Action<IOperationHandler, EOpRet> finishCallback, bool bReliable = false)
        {
            // Before Init this returns false and logs nothing.
            if (m_peer == null)
            {
                return false;
            }

            // Requests are unreliable unless the caller asks for reliable delivery.
            bool bResult = m_peer.OpManager.RequestOperation(eType, handler, finishCallback, bReliable);
            if (!bResult)
            {
                m_listener.LogError(this, "Invalid operation request! " + eType);
            }
            return bResult;
        }



        //------------------------------
        // PhotonPeer callbacks
        //------------------------------
        public void DebugReturn(DebugLevel level, string message)
        {
            m_listener.LogDebug(this, level + " : " + message);
        }

        public void OnEvent(EventData eventData)
        {
            // ReadData calls back into IEventDataDb.Instance to choose a handler, and a null
            // result is logged with the event code.
            var @event = Data.ReadData(this, eventData.Parameters);
            if (@event != null)
            {
                @event.Exec();
            }
            else
            {
                m_listener.LogError(this, "Invalid reading event data! Event:" + (EDataType)eventData.Code);
            }
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            m_peer.OpManager.OnOperationResponsed((MMO.Common.Operations.EType)operationResponse.OperationCode, operationResponse.Parameters, (ReturnCode)operationResponse.ReturnCode);
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            // Status codes not listed here are ignored.
            switch (statusCode)
            {
                case StatusCode.Connect:
                    State = GameStates.GameState.Connected;
                    m_listener.OnConnect(this);
                    break;

                case StatusCode.Disconnect:
                case StatusCode.ExceptionOnConnect:
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                    SetDisconnected(statusCode);
                    break;
            }
        }



        //------------------------------
        // MMO.Common.NetData.IEventDataDb
        //------------------------------
        IEventHandler IEventDataDb.Instance(EDataType type)
        {
            // Event types not listed here return null.
            switch (type)
            {
                case EDataType.ITEM_ADDED:
                    return new EventHandler<ItemAdded>(OnEvent_ItemAdded);
                case EDataType.ITEM_REMOVED:
                    return new EventHandler<ItemRemoved>(OnEvent_ItemRemoved);
                case EDataType.ITEM_MOVED:
                    // Moves and teleports share one handler, and the flag chooses which delegate
                    // fires.
                    return new EventHandler<ItemMoved>(d => OnEvent_ItemMoved(d, false));
                case EDataType.ITEM_TELEPORTED:
                    return new EventHandler<ItemMoved>(d => OnEvent_ItemMoved(d, true));
                case EDataType.ITEM_LOOK:
                    return new EventHandler<ItemLook>(OnEvent_ItemLook);
                case EDataType.ITEM_STATE:
                    return new EventHandler<ItemState>(OnEvent_ItemState);
                case EDataType.ITEM_PROPERTY:
                    return new EventHandler<ItemProperty>(OnEvent_ItemProperty);
                case EDataType.ITEM_PROPERTIES:
                    return new EventHandler<ItemProperties>(OnEvent_ItemProperties);
                case EDataType.ITEM_VISIBILITY:
                    return new EventHandler<ItemVisibility>(OnEvent_ItemVisibility);
                case EDataType.ITEM_INTERACTOR_ADDED:
                    return new EventHandler<ItemInteractor>(d => OnEvent_ItemInteractor(d, true));
                case EDataType.ITEM_INTERACTOR_REMOVED:
                    return new EventHandler<ItemInteractor>(d => OnEvent_ItemInteractor(d, false));
                case EDataType.SCENE_OBJECT:
                    return new EventHandler<SceneObject>(OnEvent_SceneObject);
                case EDataType.KILL:
                    // Kill events go straight to the listener without touching any item.
                    return new EventHandler<Kill>(d => m_listener.ShowKillInfo(this, d.m_killer, d.m_target));
                case EDataType.GAME_END:
                    return new EventHandler<GameEnd>(OnEvent_GameEnd);
            }

            return null;
        }



        //-------------------
        // Event's handlers
        //-------------------
        static Vector3 ToVector(float[] ar)
        {
            // A null array, or one shorter than three, gives Vector3.zero.
            return ar == null || ar.Length < 3 ? Vector3.zero : new Vector3(ar[0], ar[1], ar[2]);
        }

        Item Find(string strId)
        {
            Item item;
            // Dictionary.TryGetValue throws on a null key, so a null id is looked up as an empty
            // string.
            m_items.TryGetValue(strId ?? "", out item);
            return item;
        }

        private void OnEvent_ItemAdded(ItemAdded data)
        {
            if (m_items.ContainsKey(data.m_itemId))
            {
                // A repeated add for a known id is ignored, and the existing item keeps its state.
                return;
            }
            Item item;
            if ((EItemType)data.m_itemType == EItemType.Bullet)
            {
                // The caster is null when its id is unknown to this client.
                item = new Bullet(this, data.m_itemId, data.m_bMine, data.m_iBulletId, Find(data.m_casterId));
            }
            else if ((EItemType)data.m_itemType == EItemType.Avatar)
            {
                item = new AvatarItem(this, data.m_itemId, data.m_bMine);
            }
            else
            {
                item = new Item(this, data.m_itemId, (EItemType)data.m_itemType, data.m_bMine);
            }
            item.Position = ToVector(data.m_pos);
            item.Rotation = data.m_fRotation;
            // A null property set becomes an empty table, so property reads work.
            item.Property = data.m_properties ?? new System.Collections.Hashtable();
            item.PropertyRevision = data.m_iPropertyRevision;
            m_items[item.Id] = item;
            if (item.IsMine && item is AvatarItem)
            {
                // Set before the listener call, so OnItemAdded already sees Avatar for the
                // client's own tank.
                Avatar = item as AvatarItem;
            }

            m_listener.OnItemAdded(this, item);
            if (item == Avatar)
            {
                // Comes after OnItemAdded, with a fixed prefab name and the spawn position.
                m_listener.OnSpawnLocalPlayer(this, item, "Player_Module", item.Position);
            }
            // Queued for the deferred SetProperty call in OnUpdate.
            m_newItems.Add(item);
        }

        private void OnEvent_ItemRemoved(ItemRemoved data)
        {
            Item item = Find(data.m_itemId);
            if (item == null)
            {
                return;
            }
            // Removed before the callbacks run, so Find misses it during them. OnUpdate then drops
            // it from the queues because Find no longer returns it.
            m_items.Remove(item.Id);
            m_listener.OnItemRemoved(this, item);
            if (item.OnDestroy != null)
            {
                item.OnDestroy(item);
            }
        }

        private void OnEvent_ItemMoved(ItemMoved data, bool bTeleported)
        {
            Item item = Find(data.m_itemId);
            if (item == null)
            {
                return;
            }
            item.Position = ToVector(data.m_pos);
            item.Rotation = data.m_fRotation;
            System.Action<Item> action = bTeleported ? item.Teleported : item.Moved;
            if (action != null)
            {
                action(item);
            }
        }

        private void OnEvent_ItemLook(ItemLook data)
        {
            Item item = Find(data.m_itemId);
            if (item != null && item.LookingTo != null)
            {
                item.LookingTo(item, ToVector(data.m_point));
            }
        }

        private void OnEvent_ItemState(ItemState data)
        {
            Item item = Find(data.m_itemId);
            if (item == null)
            {
                return;
            }
            // The old state is kept so StateChanged can receive both the new and old values.
            EItemStates eOld = item.State;
            item.State = (EItemStates)data.m_state;
            if (item.StateChanged != null)
            {
                item.StateChanged(item.State, eOld);
            }
        }

        private void OnEvent_ItemProperty(ItemProperty data)
        {
            Item item = Find(data.m_itemId);
            if (item == null)
            {
                return;
            }
            // The server bumps the revision with every change it sends.
            item.Property[data.m_name] = data.m_value;
            // Counts single changes on top of the last full set. Example: a full set at revision 7
            // followed by two property events gives 9.
            item.PropertyRevision++;
            if (item.PropertyChanged != null)
            {
                item.PropertyChanged(item, data.m_name, data.m_value);
            }
        }

        private void OnEvent_ItemProperties(ItemProperties data)
        {
            Item item = Find(data.m_itemId);
            if (item == null)
            {
                return;
            }
            // Replaces the whole table and takes the server's revision as given.
            item.Property = data.m_properties ?? new System.Collections.Hashtable();
            item.PropertyRevision = data.m_iRevision;
            if (item.SetProperty != null)
            {
                item.SetProperty(item);
            }
        }

        private void OnEvent_ItemVisibility(ItemVisibility data)
        {
            Item item = Find(data.m_itemId);
            // Only items waiting for their deferred SetProperty call are tracked as hidden or
            // shown.
            if (item != null && m_newItems.Contains(item))
            {
                if (data.m_bVisible)
                {
                    m_hiddenNew.Remove(item);
                }
                else
                {
                    m_hiddenNew.Add(item);
                }
            }
            // The visibility delegate fires for every known item, whether or not it is queued.
            if (item != null && item.VisibilityChanged != null)
            {
                item.VisibilityChanged(item, data.m_bVisible);
            }
        }

        private void OnEvent_ItemInteractor(ItemInteractor data, bool bAdded)
        {
            Item item = Find(data.m_itemId);
            if (item == null)
            {
                return;
            }
            // An add passes both the interactor row id and the instance id; a remove passes only
            // the instance id.
            if (bAdded && item.AddInteractor != null)
            {
                item.AddInteractor(item, data.m_iInteractorId, data.m_iInstanceId);
            }
            else if (!bAdded && item.RemoveInteractor != null)
            {
                item.RemoveInteractor(item, data.m_iInstanceId);
            }
        }

        private void OnEvent_SceneObject(SceneObject data)
        {
            SceneObjectWrapper so;
            // The listener hears about a scene object only on its first event. Later events only
            // refresh its hp.
            bool bNew = !m_sceneObjects.TryGetValue(data.m_iId, out so);
            if (bNew)
            {
                so = new SceneObjectWrapper(data.m_iId);
                m_sceneObjects[data.m_iId] = so;
            }
            so.Hp = data.m_iHp;
            so.HpMax = data.m_iHpMax;
            if (bNew)
            {
                m_listener.OnSceneObjectAdded(so);
            }

            // The scene's Destroyable with the same id, if one is found, gets the same hp values.
            Destroyable destroyable = Destroyable.Find(data.m_iId);
            if (destroyable != null)
            {
                destroyable.hp = data.m_iHp;
                destroyable.hpMax = data.m_iHpMax;
            }
        }

        private void OnEvent_GameEnd(GameEnd data)
        {
            List<PlayerInfo> arPlayers = new List<PlayerInfo>();
            // The count comes from the names array. The team, kill and death arrays are indexed by
            // the same i, so they must be at least as long.
            int iCount = data.m_playerNames == null ? 0 : data.m_playerNames.Length;
            for (int i = 0; i < iCount; i++)
            {
                PlayerInfo info = new PlayerInfo();
                info.name = data.m_playerNames[i];
                info.team = data.m_playerTeams[i];
                info.kills = data.m_playerKills[i];
                info.deaths = data.m_playerDeaths[i];
                arPlayers.Add(info);
            }
            // The listener is told before the reception.
            m_listener.OnGameEnd(data.m_iWinnerTeam, arPlayers);

            // The reception is told only when it has an instance and this client's avatar is
            // known.
            if (Reseption.Rc.Instance != null && Avatar != null)
            {
                Reseption.Rc.Instance.OnGameEnd(data, Avatar.Id);
            }
        }
    }
}
