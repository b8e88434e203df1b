/*
 * Drives the whole client through battle scenarios. Each test starts a session through Play, feeds
 * pointer input as "press", "release" and "click" commands, moves game time forward with Play.Wait
 * and polls conditions with Play.Until. Meanwhile Opponent connections play the other tanks: they
 * send operations and record the events they receive, and the tests assert on those events and on
 * scene objects found through Host. Battle puts a vehicle into the store inventory and the saved
 * selection before login, and it restores both afterwards even when login fails. The kill feed is
 * static and shared by every test, so tests that count kills clear it just before the kills
 * happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LevelObjects;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.NetData;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Ops = MMO.Common.Operations;

// Jobs 17-22 of shared/JOBS.md (the battle), with Opponent as the other player.
public class BattleJobTests
{
    // The kill feed: "killer>target".
    static readonly List<string> s_feed = new List<string>();

    /// <summary>
    /// A static constructor runs once, so the handler is added once for the whole run and kills
    /// from every test land in the same list.
    /// </summary>
    static BattleJobTests()
    {
        Core.Game.Instance.GameRules_OnKill += (k, t) => s_feed.Add(k + ">" + t);
    }

    static Player Me { get { return Core.Game.Instance.Rules.LocalPlayer; } }
    static MMO.Client.Unity.Items.AvatarItem Avatar { get { return Core.Game.Instance.NetGame.Avatar; } }
    static Transform Cannon(Component tank) { return tank.GetComponentInChildren<TankView>().m_cannon; }

    /// <summary>
    /// Gives the first active object, in Host's order, that has a T, or null when none has one;
    /// when there are several, the others are never looked at.
    /// </summary>
    static T Get<T>() where T : Component { return Host.ActiveObjects().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null); }

    /// <summary>
    /// Moves the opponent's own avatar to (x, z). The response is not checked, so arrival has to be
    /// awaited through Z or through scene positions.
    /// </summary>
    static void Go(Opponent o, float x, float z)
    {
        o.Call<Ops.Move.Response>(Ops.EType.MOVE, new Ops.Move.Request { m_itemId = o.m_avatarId, m_fTargetPosX = x, m_fTargetPosZ = z });
    }

    // Where the opponent last saw that item.
    static float Z(Opponent o, string id) { return o.Last<ItemMoved>(EDataType.ITEM_MOVED, d => d.m_itemId == id)?.m_pos[2] ?? float.NaN; }

    /// <summary>
    /// The at argument names a control and a screen point, as in "move 200 300"; the press is held
    /// for fSeconds of game time.
    /// </summary>
    static void Stick(string at, float fSeconds)
    {
        Play.Do("press " + at);
        Play.Wait(fSeconds);
        Play.Do("release " + at);
    }

    // The alt weapon, once ready (its cooldown counts from the game's start).
    static void Alt()
    {
        // Waits up to 20 seconds for the cooldown to fill; the click is sent when the wait ends,
        // whether or not it timed out.
        Play.Until(() => Avatar.AltWeapon.CooldownProgress >= 1, 20);
        Play.Do("click TryAltAttack");
    }

    // The other tank, near enough to be shown and built.
    static ForeignPlayer Near(Opponent o, float x, float z)
    {
        Go(o, x, z);
        // Waits until the other tank is in the scene with its TankView child, so callers can reach
        // its cannon at once.
        Assert.True(Play.Until(() => Get<ForeignPlayer>()?.GetComponentInChildren<TankView>() != null));
        return Get<ForeignPlayer>();
    }

    // A battle with that vehicle: the store holds it, SelectCharacter replays the purchase, the saved selection picks it.
    static void Battle(int iVehicle = 2, Action login = null)
    {
        Play.Begin();
        BillingTestHooks.Reset();
        // Vehicle 2 is also what the finally block restores, so it needs no purchase or saved
        // selection here.
        if (iVehicle != 2)
        {
            BillingTestHooks.AddToInventory(new GooglePurchaseTemplate { SKU = StaticDb.Instance.vehicle[iVehicle].store_id.Value, orderId = "o", signature = "s" });
            PlayerPrefs.SetInt("selected", iVehicle);
        }
        try
        {
            (login ?? (() => Play.Register()))();
            // Login counts as finished once the vehicle list shows this vehicle selected and its
            // start button active.
            Assert.True(Play.Until(() => Get<VehicleList>().m_root.SelectedVehicle == iVehicle && Get<VehicleList>().m_startBtn.gameObject.activeSelf));
            Play.EnterBattle();
        }
        finally
        {
            // Restored even when login throws, so the next test does not inherit the purchase or
            // the selection.
            PlayerPrefs.SetInt("selected", 2);
            BillingTestHooks.Reset();
        }
        Play.Do("click OnPressBrifingExit");
    }

    [Fact]
    public void EnterShowsTanksCameraOfTheTeamTeamListAndLabels()
    {
        Play.Begin();
        var o = Opponent.Enter();
        Play.Register();
        Play.EnterBattle();
        // Brings the opponent to (0, 30) so that its tank, label and team-list entry are built on
        // this client.
        ForeignPlayer other = Near(o, 0, 30);
        Assert.Same(Me.m_cameraPivotTeam2, Camera.main.transform.parent);
        Assert.Equal("default(Clone)", Me.GetComponentInChildren<TankView>().name);
        ObjectLable label = Get<ObjectLable>();
        Assert.Equal(other.Item.Name, label.m_name.text);
        Assert.True(label.IsEnemy);
        Play.Do("click OnShowCommandsInfoDlg");
        TeamListDlg list = Get<TeamListDlg>();
        // GetComponentInChildren gives the first entry of each list, which here is the only player
        // on each side.
        Assert.Equal(Rc.Instance.UserName, list.m_myTeamList.GetComponentInChildren<InGameTeamListElement>().m_name.text);
        Assert.Equal(other.Item.Name, list.m_enamyTeamList.GetComponentInChildren<InGameTeamListElement>().m_name.text);
    }

    [Fact]
    public void DriveMovesTheTankSendsMoveAndOthersFollow()
    {
        Battle();
        var o = Opponent.Enter();
        // One second of stick moves the tank forward from its spawn z of -40 (the respawn test
        // checks that point) to past -35.
        Stick("move 200 300", 1);
        Assert.True(Me.transform.position.z > -35);
        // The opponent's last z for this tank must come within 1 of the scene's z, and the
        // client's own item must come within 0.1 of that z.
        Assert.True(Play.Until(() => Math.Abs(Z(o, Me.Item.Id) - Me.transform.position.z) < 1 && Math.Abs(Avatar.Position.z - Z(o, Me.Item.Id)) < 0.1f));
        ForeignPlayer other = Near(o, 4, 0);
        // The opponent's tank settles within 0.6 of its target (4, 0, 0) as seen on this client.
        Assert.True(Play.Until(() => Vector3.Distance(other.transform.position, new Vector3(4, 0, 0)) < 0.6f));
        // A stick that does not return, merely hovered, lets go with no button down.
        var move = Host.Find("move").GetComponent<Utils.Joystick.Joystick>();
        move.m_bReturn = false;
        move.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(200, 300) });
        Play.Wait(0.1f);
        Assert.False(move.IsUsing);
    }

    [Fact]
    public void AimTurnsTheCannonSendsLookToPointAndOthersCannonsFollow()
    {
        Battle();
        var o = Opponent.Enter();
        ForeignPlayer other = Near(o, 6, -20);
        // A 0.3 s press near the right edge (x 1130 of the stub's 1280-wide screen) turns the
        // cannon to face +x.
        Stick("attack 1130 200", 0.3f);
        Play.Wait(0.3f);
        Assert.True(Cannon(Me).forward.x > 0.99f);
        // While no ITEM_LOOK has arrived, the left side is null and the comparison is false, so
        // the wait goes on; it passes once the look point lies more than 9 units to the right of
        // the tank.
        Assert.True(Play.Until(() => o.Last<ItemLook>(EDataType.ITEM_LOOK, d => d.m_itemId == Me.Item.Id)?.m_point[0] - Me.transform.position.x > 9));
        o.Call<Ops.LookToPoint.Response>(Ops.EType.LOOK_TO_POINT, new Ops.LookToPoint.Request { m_itemId = o.m_avatarId, m_fTargetPosX = -1000, m_fTargetPosZ = -20 });
        // The opponent looks toward x -1000, and on this client its cannon comes to face -x.
        Assert.True(Play.Until(() => Cannon(other).forward.x < -0.99f));
    }

    [Fact]
    public void FireIsGatedByCooldownRecoilsBulletsFlyAndExplodeMinesWaitAndBlink()
    {
        Battle(27);
        var o = Opponent.Enter();
        ForeignPlayer other = Near(o, 0, 17);
        Assert.True(Play.Until(() => other.Item.Position.z < 17.1f));
        Transform cannon = Cannon(Me);
        // Timeline of the held trigger: recoil at 0.1 s, the bullet past z -30 at 0.5 s, the
        // cannon back at rest at 0.9 s while a second attack is still refused, and release at 1.5
        // s.
        Play.Do("press attack 1080 400");
        Play.Wait(0.1f);
        Assert.True(cannon.localPosition.z < -0.2f);
        Play.Wait(0.4f);
        Assert.True(Get<LevelObjects.Bullet>().transform.position.z > -30);
        Play.Wait(0.4f);
        Assert.Equal(new Vector3(0, 1, 0), cannon.localPosition);
        Assert.False(Avatar.TryAttack(cannon.position, cannon.forward));
        Play.Wait(0.6f);
        Play.Do("release attack 1080 400");
        // The other tank's label bar must settle at 0.6, and the count below shows that exactly
        // two shots left this tank during the hold.
        Assert.True(Play.Until(() => Get<ObjectLable>().m_hpFill.fillAmount == 0.6f, 3));
        o.Service();
        Assert.Equal(2, o.m_events.Count(e => e.Code == (byte)EDataType.ITEM_ADDED && ParamTable.FromTable<ItemAdded>(e.Parameters).m_casterId == Me.Item.Id));

        Play.Do("click TryAltAttack");
        Assert.True(Play.Until(() => Play.Shown("alt_mine(Clone)")));
        LevelObjects.Bullet mine = Host.Find("alt_mine(Clone)").GetComponent<LevelObjects.Bullet>();
        Vector3 at = mine.transform.position;
        var blinks = new HashSet<bool>();
        // HashSet.Add returns false for a state already seen, so the condition becomes true only
        // on the poll that first sees the second blink state, on or off.
        Play.Until(() => blinks.Add(mine.m_mineBipBipView.gameObject.activeSelf) && blinks.Count == 2, 2);
        Assert.Equal(2, blinks.Count);
        // The mine stays where it was dropped while it blinks.
        Assert.Equal(at, mine.transform.position);
    }

    [Fact]
    public void AltWeaponsActThroughInteractorsScalingTheCannonAndSpeed()
    {
        Battle(22);
        Alt();
        // The damage multiplier shows its effect, scales the cannon by 1.5 and uses up the alt
        // bullets.
        Assert.True(Play.Until(() => Play.Shown("damage_mult(Clone)") && Cannon(Me).localScale == new Vector3(1.5f, 1.5f, 1.5f)));
        Assert.Equal(0, Avatar.AltWeapon.CurrBulletsCount);
        // Another tank's multiplier, on before it comes into sight, scales its cannon as it is built.
        var o = Opponent.Enter(22);
        // The weapon id comes from the local player's alt_weapon property, which works because the
        // opponent entered with the same 22 as this battle.
        Assert.True(o.Call<Ops.TryAttack.Response>(Ops.EType.TRY_ATTACK, new Ops.TryAttack.Request { m_itemId = o.m_avatarId, m_iWeaponId = (int)Me.Item.Property["alt_weapon"] }).m_bSuccess);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), Cannon(Near(o, 0, 10)).localScale);

        // A second battle in the same test, with vehicle 17, whose alt effect must raise MoveSpeed
        // to 15.
        Battle(17);
        Alt();
        Assert.True(Play.Until(() => Play.Shown("speed(Clone)") && Me.MoveSpeed == 15));
        // The full property set, with the team in it, keeps that speed.
        Me.Item.PropertyRevision = -1;
        MMO.Client.Unity.Operations.GetProperties.SendRequest(Core.Game.Instance.NetGame, Me.Item);
        // A revision of 0 or more again means the GetProperties reply has been applied.
        Assert.True(Play.Until(() => Me.Item.PropertyRevision >= 0, 3));
        Assert.Equal(15, Me.MoveSpeed);
        Stick("move 200 300", 1);
        // A z past -27 after one second is beyond the -35 that the drive test expects at normal
        // speed.
        Assert.True(Me.transform.position.z > -27);
    }

    [Fact]
    public void DeathExplodesShowsTheRespawnTimerFeedsTheKillThenRespawns()
    {
        Battle();
        var o = Opponent.Enter();
        // Cleared after the opponent joins, so that only this test's kills are counted.
        s_feed.Clear();
        Stick("move 200 300", 0.5f);
        TankView view = Me.GetComponentInChildren<TankView>();
        for (int i = 0; i < 5; i++)
        {
            // The first hit lands at once, and each later hit one second after the previous one.
            Play.Wait(i == 0 ? 0 : 1);
            Assert.True(o.Hit(1, Me.transform.position.x, Me.transform.position.z));
            // Health should drop by 0.2 per hit, i = 0 expecting 0.8 and i = 4 expecting 0, so the
            // fifth hit kills the tank.
            Assert.True(Play.Until(() => Math.Abs(Me.HpProgress - 0.8f + i * 0.2f) < 0.01f, 2));
        }
        // Exactly one kill has been fed, and its target is the local player's name.
        Assert.EndsWith(">" + Rc.Instance.UserName, Assert.Single(s_feed));
        Assert.False(view.gameObject.activeSelf);
        // The death explosion is a plain object, not one taken from a Utils pool.
        Assert.Contains(Host.ActiveObjects(), g => g.name == "CFX_Explosion(Clone)" && g.GetComponent<Utils.ObjectInPool>() == null);
        RespTimeDlg timer = Get<RespTimeDlg>();
        Assert.Equal("10", timer.m_text.text);
        // The timer starts at "10", so up to 12 seconds are allowed for the tank to reappear, full
        // and at (0, 0, -40).
        Assert.True(Play.Until(() => view.gameObject.activeSelf, 12));
        Assert.Equal(new Vector3(0, 0, -40), Me.transform.position);
        Assert.Equal(1, Me.HpProgress);
        Assert.True(Play.Until(() => !timer.gameObject.activeSelf, 3));
    }

    [Fact]
    public void TenKillsInARowUnlockTheKillStreakAchievementOnce()
    {
        Battle(15, () =>
        {
            // Logs in through the native-login button instead of Register, and is done once the
            // SelectCharacter scene is loaded.
            Play.Do("click OnPressLoginFromNative");
            Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
        });
        // Backs off while 10 enemies (and 9 team mates) join; one sniper shot at 200 % damage ends among them.
        var enemies = new List<Opponent>();
        Play.Do("press move 200 100");
        // Of the 19 joins, i = 0, 2, …, 18 gives 10 enemies and the odd i give 9 team mates.
        for (int i = 0; i < 19; i++)
        {
            var o = Opponent.Enter();
            if (i % 2 == 0)
            {
                enemies.Add(o);
            }
            // Checked after each join: the stick is released as soon as the tank is past z -100.
            if (Me.transform.position.z < -100)
            {
                Play.Do("release move 200 100");
            }
        }
        Play.Do("release move 200 100");
        Play.Wait(0.5f);
        // The enemies are gathered 145.3 units ahead of where the tank stopped, as one group in
        // the line of fire.
        float z = Me.transform.position.z + 145.3f;
        enemies.ForEach(o => Go(o, 0, z));
        Assert.True(Play.Until(() => enemies.All(o => Math.Abs(Z(o, o.m_avatarId) - z) < 0.1f)));
        Alt();
        // The alt weapon must have doubled damage_mult to 200 before the shot.
        Assert.True(Play.Until(() => (int)Me.Item.Property["damage_mult"] == 200));
        s_feed.Clear();
        // Console output is captured so that the achievement message can be searched after the
        // shot.
        var log = new System.IO.StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        Stick("attack 1080 400", 0.2f);
        // Waits up to 3 seconds for ten kills; the count is asserted on the next lines rather than
        // here.
        Play.Until(() => s_feed.Count == 10, 3);
        Console.SetOut(console);
        Assert.Equal(10, s_feed.Count(k => k.StartsWith(Rc.Instance.UserName + ">")));
        // Exactly one logged line carries the god_of_war unlock, so ten kills unlock it once.
        Assert.Single(log.ToString().Split('\n'), l => l.Contains("achievement unlocked: god_of_war"));
    }
}
