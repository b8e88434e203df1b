/*
 * A second player that speaks the protocol through a PhotonPeer directly, encoding each request
 * with ParamTable. Responses and events are delivered only when Service runs, so Connect and Call
 * loop through Play.Until, calling Service each frame. Enter logs in at the reception with a new
 * login, optionally buys a vehicle, and requests a game. It then reconnects to the game port and
 * enters the world with the login token, storing the avatar id that Hit fires from.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;

/// <summary>
/// A second player on the same stand-in server, speaking the protocol directly (the engine host is
/// one per process). Logs in through the game service with a new login and enters the battle.
/// </summary>
public class Opponent : IPhotonPeerListener
{
    PhotonPeer m_peer;
    /// <summary>
    /// True only while the last status was Connect; any other status clears it.
    /// </summary>
    bool m_bConnected;
    /// <summary>
    /// Parameters of the last operation response; Call resets it to null before each request.
    /// </summary>
    Dictionary<byte, object> m_response;
    /// <summary>
    /// Compared with the requested type so a response to a different operation does not end a
    /// Call's wait.
    /// </summary>
    byte m_responseCode;
    /// <summary>
    /// Every event received, in arrival order; Last scans it from the newest, and Hit clears it
    /// after each shot.
    /// </summary>
    public List<EventData> m_events = new List<EventData>();
    public string m_avatarId;

    public void DebugReturn(DebugLevel level, string message) { }
    public void OnOperationResponse(OperationResponse r) { m_responseCode = r.OperationCode; m_response = r.Parameters; }
    public void OnStatusChanged(StatusCode statusCode) { m_bConnected = statusCode == StatusCode.Connect; }
    public void OnEvent(EventData e) { m_events.Add(e); }

    public void Service()
    {
        m_peer.Service();
    }

    void Connect(string strAddress, string strApp)
    {
        m_bConnected = false;
        // Each Connect builds a new peer, so reconnecting to the game port replaces the reception
        // peer.
        m_peer = new PhotonPeer(this, ConnectionProtocol.Udp);
        m_peer.Connect(strAddress, strApp);
        Play.Until(() => { Service(); return m_bConnected; });
    }

    public T Call<T>(EType type, object request) where T : new()
    {
        m_response = null;
        m_peer.OpCustom((byte)type, ParamTable.ToTable(request), true);
        // Waits until a response arrives whose operation code matches the request.
        Play.Until(() => { Service(); return m_response != null && m_responseCode == (byte)type; });
        return ParamTable.FromTable<T>(m_response);
    }

    /// <summary>The data of the last event of that type about that item (any item when null).</summary>
    public T Last<T>(EDataType type, Func<T, bool> match = null) where T : new()
    {
        Service();
        // Scans from the newest event so the latest matching data wins.
        for (int i = m_events.Count - 1; i >= 0; i--)
        {
            if (m_events[i].Code == (byte)type)
            {
                T data = ParamTable.FromTable<T>(m_events[i].Parameters);
                if (match == null || match(data))
                {
                    return data;
                }
            }
        }
        // Nothing matched, so a reference type yields null.
        return default(T);
    }

    public static Opponent Enter(int iVehicleId = 2)
    {
        var o = new Opponent();
        o.Connect("127.0.0.1:" + Play.Server.ReceptionPort, "MMOReseption");
        string strLogin = Play.NewLogin();
        // A GC login with the create flag makes a fresh account for the new name without a
        // password.
        var login = o.Call<Login.Response>(EType.LOGIN, new Login.Request { m_strLogin = strLogin, m_loginFrom = (byte)Login.ELoginFrom.GC, m_bCreateIfNotFund = true });
        if (iVehicleId != 2)
        {
            // The store order a paid purchase sends.
            o.Call<TryBuyVehicle.Response>(EType.TRY_BUY_VEHICLE, new TryBuyVehicle.Request { m_iVehicleId = iVehicleId, m_strOrder = "order-" + strLogin, m_strTransaction = "paid" });
        }
        o.Call<GameRequest.Response>(EType.GAME_REQUEST, new GameRequest.Request { m_iVehicleId = iVehicleId });
        o.m_peer.Disconnect();
        o.Connect("127.0.0.1:" + Play.Server.GamePort, "MMO");
        // The game server accepts the player with the connection token from the reception login
        // response.
        o.m_avatarId = o.Call<EnterWorld.Response>(EType.ENTER_WORLD, new EnterWorld.Request { m_token = login.m_strConnectionToken }).m_avatarId;
        return o;
    }

    /// <summary>Fires the weapon at the point and explodes the bullet there; false when refused.</summary>
    public bool Hit(int iWeaponId, float x, float z)
    {
        var res = Call<TryAttack.Response>(EType.TRY_ATTACK, new TryAttack.Request { m_itemId = m_avatarId, m_iWeaponId = iWeaponId, m_fSpawnPosX = x, m_fSpawnPosZ = z, m_fSpawnDirZ = 1 });
        ItemAdded bullet = null;
        // Polls for up to 3 seconds for one of this player's own bullets.
        Play.Until(() => (bullet = Last<ItemAdded>(EDataType.ITEM_ADDED, d => d.m_bMine && d.m_itemType == (byte)EItemType.Bullet)) != null, 3);
        // A refused attack or a missing bullet reports false without asking for an explosion.
        if (!res.m_bSuccess || bullet == null)
        {
            return false;
        }
        // Cleared so that the next Hit cannot pick up this shot's bullet event.
        m_events.Clear();
        return Call<TryCreateExplosion.Response>(EType.TRY_CREATE_EXPLOSION, new TryCreateExplosion.Request { m_bulletItemId = bullet.m_itemId, m_fPosX = x, m_fPosZ = z }).m_bSuccess;
    }

    public void Leave()
    {
        m_peer.Disconnect();
        // One Service call lets the peer process the disconnect.
        Service();
    }
}
