/*
 * Runs the client library's reception client (Rc) and game client (NetGame) against an in-process
 * ServerHost whose services all start on port 0, with the real ports read back from the host. The
 * constructor starts a new host for each test and Dispose stops it. Every client's update method
 * goes into m_updates, and replies and callbacks are processed only while Pump calls those
 * methods. Connect and Login build Rc clients. Enter chains login, an optional purchase, a game
 * request and a NetGame entering the world, and returns once the avatar exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.Weapon;
using MMO.Client.Unity.World.Objects;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.NetData;
using Server;
using UnityEngine;
using Xunit;
using Ops = MMO.Client.Unity.Operations;

// The client library (002) through Rc and NetGame against the stand-in server on free ports.
public class Client002Tests : IDisposable
{
    /// <summary>
    /// Counts successful-login callbacks so a test can tell whether the Rc accepted a login;
    /// connect and disconnect notifications are ignored.
    /// </summary>
    class RcListener : IRcListener
    {
        /// <summary>
        /// Raised only by OnLogining; the tests expect 1 after a good password and 0 after a
        /// rejected one.
        /// </summary>
        public int m_iLogins;
        public void OnConnect() { }
        public void OnDisconnect(StatusCode returnCode) { }
        public void OnLogining(int iAccountId, string strToken) { m_iLogins++; }
    }

    /// <summary>
    /// Mirrors the NetGame's item additions and removals, so m_items holds the items the client
    /// currently knows, and records each kill as a "killer&gt;target" string.
    /// </summary>
    class GameListener : IGameListener
    {
        public List<Item> m_items = new List<Item>();
        public List<string> m_kills = new List<string>();
        public void OnConnect(NetGame game) { }
        public void OnDisconnect(NetGame game, StatusCode returnCode) { }
        public void OnSpawnLocalPlayer(NetGame game, Item item, string strPrefabName, Vector3 pos) { }
        public void OnItemAdded(NetGame game, Item item) { m_items.Add(item); }
        public void OnItemRemoved(NetGame game, Item item) { m_items.Remove(item); }
        /// <summary>
        /// For example, alpha killing bravo gives "alpha&gt;bravo", which the battle test waits
        /// for.
        /// </summary>
        public void ShowKillInfo(NetGame game, string killer, string target) { m_kills.Add(killer + ">" + target); }
        public void OnSceneObjectAdded(SceneObjectWrapper so) { }
        public void LogDebug(NetGame game, string message) { }
        public void LogError(NetGame game, string message) { }
        public void OnGameEnd(int iWinnerTeam, List<PlayerInfo> arPlayersInfo) { }
    }

    /// <summary>
    /// The login test expects SalesInfo.vehicleId to equal SaleVehicleId, which is 3.
    /// </summary>
    ServerHost m_host = new ServerHost(new ServerOptions { ReceptionPort = 0, WebPort = 0, GamePort = 0, SaleVehicleId = 3 });
    /// <summary>
    /// Update callbacks of every client made in the test; Pump invokes all of them on each round,
    /// in the order they were added.
    /// </summary>
    List<Action> m_updates = new List<Action>();

    public Client002Tests()
    {
        m_host.Start();
    }

    public void Dispose()
    {
        m_host.Stop();
    }

    /// <summary>
    /// Alternates one round of client updates with a check of the condition, sleeping 5 ms between
    /// rounds. It returns false once about five seconds of wall-clock time have passed. Callers
    /// wrap it in Assert.True, so a timeout fails the test.
    /// </summary>
    bool Pump(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (DateTime.Now < end)
        {
            // Updates run before the check so that a reply already waiting on the socket is
            // handled in the same round.
            m_updates.ForEach(u => u());
            if (condition())
            {
                return true;
            }
            Thread.Sleep(5);
        }
        return false;
    }

    Rc Connect(RcListener listener, string strAddress)
    {
        Rc rc = new Rc(listener, new NetSettings { ServerAddress = strAddress });
        Assert.True(rc.Init(new Peer(rc, ConnectionProtocol.Udp, true)));
        // Without this registration the Rc is never updated by Pump, so its connect state could
        // not reach CONNECT.
        m_updates.Add(rc.Update);
        Assert.True(Pump(() => rc.ConnectState == ERcConnectState.CONNECT));
        return rc;
    }

    Rc Login(string strLogin, string strPassword, RcListener listener = null)
    {
        // Connects to the host's real reception port; the listener defaults to a new one when the
        // caller does not need to inspect it.
        Rc rc = Connect(listener ?? new RcListener(), "127.0.0.1:" + m_host.ReceptionPort);
        bool bDone = false;
        // The callback sets bDone on any outcome, so Login returns after a failed login too;
        // callers check the Rc's state themselves.
        Ops.Login.SendRequest(rc, strLogin, strPassword, "", "", "", MMO.Common.Operations.Login.ELoginFrom.Passw, true, (h, r) => bDone = true);
        Assert.True(Pump(() => bDone));
        return rc;
    }

    [Fact]
    public void LoginFillsTheAccountAndAWrongPasswordLeavesItUnset()
    {
        var listener = new RcListener();
        Rc rc = Login("tank", "secret", listener);
        Assert.Equal(1, listener.m_iLogins);
        Assert.Equal(1000, rc.Golds);
        Assert.Equal(0, rc.Xp);
        Assert.Equal("tank", rc.UserName);
        Assert.False(string.IsNullOrEmpty(rc.Token));
        Assert.Equal(2, rc.Items.Single().vehicle_id.Value);
        // SalesInfo arrives after login completes, so it is pumped for rather than asserted at
        // once.
        Assert.True(Pump(() => rc.SalesInfo != null));
        Assert.Equal(3, rc.SalesInfo.vehicleId);

        // An address the code names reaches the server through STANDIN_PORTS.
        Environment.SetEnvironmentVariable("STANDIN_PORTS", "5040:" + m_host.ReceptionPort);
        var wrongListener = new RcListener();
        Rc wrong = Connect(wrongListener, "203.0.113.10:5040");
        // Cleared once the connection is up, so later connections in the process see no port
        // mapping.
        Environment.SetEnvironmentVariable("STANDIN_PORTS", null);
        Ops.Login.Handler handler = null;
        Ops.Login.SendRequest(wrong, "tank", "bad", "", "", "", MMO.Common.Operations.Login.ELoginFrom.Passw, false, (h, r) => handler = (Ops.Login.Handler)h);
        Assert.True(Pump(() => handler != null));
        // The rejection comes back as the response's login type, and the Rc's account fields below
        // stay at their defaults.
        Assert.Equal(MMO.Common.Operations.ELoginType.LOGIN_OR_PASSWORD_INVALID, handler.Response.m_eLoginType);
        Assert.Equal(0, wrongListener.m_iLogins);
        Assert.Null(wrong.Token);
        Assert.Null(wrong.UserName);
        Assert.Null(wrong.Items);
        Assert.Equal(0, wrong.Golds);

        // Refused: a type the reception never registered; failed: what the server won't take yet.
        Assert.False(wrong.RequestOperation(MMO.Common.Operations.EType.MOVE, new Ops.Move.Handler(null), null));
        // Starts at SUCCESS, so the pump only succeeds once the callback replaces it with
        // LOGIC_FAILED.
        EOpRet ret = EOpRet.SUCCESS;
        Ops.Cl2Rc_StartRevardedAds.SendRequest(wrong, (h, r) => ret = r);
        Assert.True(Pump(() => ret == EOpRet.LOGIC_FAILED));
    }

    [Fact]
    public void ReceptionOperationsMoveTheAccount()
    {
        Rc rc = Login("buyer", "pw");
        bool bBought = false;
        // The test expects this purchase to cost 100 golds (1000 to 900) and to add a second item.
        rc.TryBuyVehicle(-1, "", "", "", (h, r) => bBought = true);
        Assert.True(Pump(() => bBought));
        Assert.Equal(900, rc.Golds);
        Assert.Equal(2, rc.Items.Count);

        Ops.Cl2Rc_StartRevardedAds.Handler start = null;
        Ops.Cl2Rc_StartRevardedAds.SendRequest(rc, (h, r) => start = (Ops.Cl2Rc_StartRevardedAds.Handler)h);
        Assert.True(Pump(() => start != null));
        Assert.True(start.Response.m_bSuccess);
        Ops.Cl2Rc_FinishRevardedAds.Handler finish = null;
        Ops.Cl2Rc_FinishRevardedAds.SendRequest(rc, start.Response.m_token, (h, r) => finish = (Ops.Cl2Rc_FinishRevardedAds.Handler)h);
        Assert.True(Pump(() => finish != null));
        // The finish response reports a larger balance, but rc.Golds stays 900, so that value is
        // not applied to the Rc's cached golds.
        Assert.True(finish.Response.m_iGolds > 900);
        Assert.Equal(900, rc.Golds);

        string strHost = null;
        rc.OnRequestJoinGame = (host, level) => strHost = host;
        Ops.GameRequest.SendRequest(rc, 2);
        Assert.True(Pump(() => strHost != null));
        // The join request answers with the host's game port, which is what Enter connects NetGame
        // to.
        Assert.Equal("127.0.0.1:" + m_host.GamePort, strHost);

        int iGolds = rc.Golds;
        GameEnd end = new GameEnd();
        end.m_arAddGolds["a1"] = 100;
        end.m_arAddGolds["a2"] = 25;
        end.m_arXp["a2"] = 7;
        // Only entries keyed by the given account count. "a1" adds 100 golds, while a2's 25 golds
        // and 7 xp are ignored, so Xp stays 0.
        rc.OnGameEnd(end, "a1");
        Assert.Equal(iGolds + 100, rc.Golds);
        Assert.Equal(0, rc.Xp);
    }

    NetGame Enter(string strLogin, int iVehicleId, GameListener listener)
    {
        Rc rc = Login(strLogin, "pw");
        // Vehicle 2 is the one every new account already owns, per the login test; any other
        // vehicle is bought first.
        if (iVehicleId != 2)
        {
            rc.TryBuyVehicle(iVehicleId, "order-" + strLogin, "signature", "");
            // No callback is passed here, so the purchase is detected by the item count reaching
            // 2.
            Assert.True(Pump(() => rc.Items.Count == 2));
        }
        string strHost = null;
        rc.OnRequestJoinGame = (host, level) => strHost = host;
        Ops.GameRequest.SendRequest(rc, iVehicleId);
        Assert.True(Pump(() => strHost != null));
        NetGame game = new NetGame(listener, new NetSettings { ServerAddress = strHost, ApplicationName = "MMO" });
        Assert.True(game.Init(new Peer(game, ConnectionProtocol.Udp, false)));
        m_updates.Add(game.OnUpdate);
        // The game must be Connected before EnterToWorld; the avatar then appears only after
        // further pumping.
        Assert.True(Pump(() => game.State == MMO.Client.Unity.GameStates.GameState.Connected));
        game.EnterToWorld();
        Assert.True(Pump(() => game.Avatar != null));
        return game;
    }

    [Fact]
    public void BattleWeaponsExplosionsAndKills()
    {
        // Moves the engine host's clock forward with RunFrame, which the weapon cooldowns below
        // are measured against.
        UnityEngine.StandIn.Host.RunFrame(30);
        var listenerA = new GameListener();
        var listenerB = new GameListener();
        NetGame a = Enter("alpha", 2, listenerA);
        // In the stand-in server vehicle 7's alt weapon is the one-shot revive (weapon 10).
        NetGame b = Enter("bravo", 7, listenerB);
        // The first item reported to A's listener is A's own avatar.
        Assert.Same(a.Avatar, listenerA.m_items[0]);
        Assert.True(a.Avatar.IsMine);
        Assert.Equal("alpha", a.Avatar.Name);
        Assert.Equal(100, a.Avatar.Property["hp"]);
        Assert.Equal(1, a.Avatar.Team);
        // B's avatar reaches A's client only through replication, so the test waits for it.
        Assert.True(Pump(() => listenerA.m_items.Any(i => i.Id == b.Avatar.Id)));
        Item enemy = listenerA.m_items.First(i => i.Id == b.Avatar.Id);

        // A weapon that is not the avatar's is refused by the server and keeps its ammo; the
        // avatar's own one-shot alt weapon spends its ammo once confirmed, then refuses.
        BaseWeapon foreign = new BaseWeapon(8, b.Avatar);
        BaseWeapon alt = b.Avatar.AltWeapon;
        Assert.Equal(1, alt.CurrBulletsCount);
        Assert.True(foreign.TryAttack(Vector3.zero, Vector3.forward));
        Assert.True(alt.TryAttack(Vector3.zero, Vector3.forward));
        // Ammo is not spent locally; it drops to 0 only after the server confirms.
        Assert.Equal(1, alt.CurrBulletsCount);
        Assert.True(Pump(() => alt.CurrBulletsCount == 0));
        Assert.Equal(1, foreign.CurrBulletsCount);
        // Passing the cooldown makes sure the refusal below comes from the empty magazine, not
        // from the cooldown.
        UnityEngine.StandIn.Host.RunFrame(alt.Cooldown + 1);
        Assert.False(alt.TryAttack(Vector3.zero, Vector3.forward));

        // The main weapon refuses inside its cooldown.
        Assert.True(a.Avatar.TryAttack(Vector3.zero, Vector3.forward));
        Assert.True(Pump(() => listenerA.m_items.OfType<Bullet>().Any()));
        // An immediate second shot falls inside the main weapon's cooldown and is refused locally.
        Assert.False(a.Avatar.TryAttack(Vector3.zero, Vector3.forward));

        // The alt shotgun's bullets explode at the enemy: its hp falls, then it dies.
        UnityEngine.StandIn.Host.RunFrame(10);
        List<Bullet> before = listenerA.m_items.OfType<Bullet>().ToList();
        Assert.True(a.Avatar.TryAltAttack(Vector3.zero, Vector3.forward));
        // The alt shot spawns 8 bullets; Except(before) separates them from the main weapon's
        // earlier bullet.
        Assert.True(Pump(() => listenerA.m_items.OfType<Bullet>().Except(before).Count() == 8));
        List<Bullet> bullets = listenerA.m_items.OfType<Bullet>().Except(before).ToList();
        Assert.True(bullets.All(x => x.IsMine && x.Caster == a.Avatar));
        a.Avatar.TryCreateExplosion(enemy.Position, bullets[0].Id);
        // One explosion takes hp from 100 to 80, or 20 per bullet. The remaining seven bullets
        // deal up to 140 more, enough to kill.
        Assert.True(Pump(() => (int)enemy.Property["hp"] == 80));
        foreach (Bullet bullet in bullets.Skip(1))
        {
            a.Avatar.TryCreateExplosion(enemy.Position, bullet.Id);
        }
        Assert.True(Pump(() => listenerA.m_kills.Contains("alpha>bravo")));
        Assert.Equal(EItemStates.Destroyed, enemy.State);
    }
}
