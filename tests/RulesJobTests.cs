/*
 * End-to-end tests of battle rules, battle UI, visibility and helper code, run inside the live
 * client through Play and Host, with more clients joined through Opponent and server settings
 * passed to Begin. Battle tests go Begin, Register, EnterBattle, and where Opponent.Enter falls in
 * that order decides the local player's team. Helpers poll game state with Play.Until, move
 * opponents with MOVE requests, and capture Console output so lines printed during play can be
 * matched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using LevelObjects;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.World.Objects;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using Rules;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Cl = MMO.Client.Unity.Operations;

public class RulesJobTests
{
    static T Get<T>(string name)
    {
        return Host.Find(name).GetComponent<T>();
    }

    static void Begin(Action<Server.ServerOptions> options = null)
    {
        Play.Begin(options);
        // Resets the stored "selected" preference to 2 after the game starts, so each test begins
        // from the same choice whatever an earlier test left in PlayerPrefs.
        PlayerPrefs.SetInt("selected", 2);
    }

    /// <summary>
    /// The local player registers and enters first, then one opponent client joins the same battle
    /// and is returned for hits and moves.
    /// </summary>
    static Opponent Battle(Action<Server.ServerOptions> options = null)
    {
        Begin(options);
        Play.Register();
        Play.EnterBattle();
        return Opponent.Enter();
    }

    /// <summary>
    /// Polls, up to the limit of 3 given to Until, until the opponent has received an ITEM_ADDED
    /// for its own avatar, then reads the weapon id from that message; if none arrives, me stays
    /// null and the read throws.
    /// </summary>
    static int Weapon(Opponent o)
    {
        ItemAdded me = null;
        Play.Until(() => (me = o.Last<ItemAdded>(EDataType.ITEM_ADDED, d => d.m_itemId == o.m_avatarId)) != null, 3);
        return (int)me.m_properties["weapon"];
    }

    static void MoveTo(Opponent o, float z)
    {
        o.Call<Move.Response>(EType.MOVE, new Move.Request { m_itemId = o.m_avatarId, m_fTargetPosZ = z });
    }

    /// <summary>
    /// The Synchronized wrapper serialises writes from other threads, and the finally puts the
    /// previous writer back even when run throws, in which case the exception propagates and the
    /// captured text is lost.
    /// </summary>
    static string Log(Action run)
    {
        TextWriter old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(log));
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    [Fact]
    public void BaseRules_TeamOneSide()
    {
        // BaseHp 100 lets one hit lower a base without destroying it, so the bars can be read
        // mid-battle; the end-of-battle test uses 1 so that a single hit finishes it.
        Opponent foe = Battle(s => s.BaseHp = 100);
        var rules = (DestroyBase)Game.Instance.Rules;
        Assert.True(Play.Shown("OwnBaseMark1") && !Play.Shown("OwnBaseMark2"));
        Assert.Equal(1, rules.MiniMap.Team);
        // The hit at z −60 lands on the team-1 player's own side: the blue bar drops, red stays
        // full and the base-attacked sound plays.
        Assert.True(foe.Hit(Weapon(foe), 0, -60));
        Assert.True(Play.Until(() => rules.m_blueFlagHpView.fillAmount < 1));
        Assert.Equal(1f, rules.m_redFlagHpView.fillAmount);
        Assert.True(rules.m_audioBaseAttaked.isPlaying);
    }

    [Fact]
    public void BaseRules_TeamTwoSide()
    {
        Begin(s => s.BaseHp = 100);
        // The opponent joins before the local player registers and enters, which puts the local
        // player on team 2.
        Opponent foe = Opponent.Enter();
        Play.Register();
        // A mark that starts before the battle's rules exist waits for them.
        var late = new GameObject("LateMark");
        // DontDestroyOnLoad keeps the mark alive across the battle scene load, so it has to be
        // destroyed by hand below.
        UnityEngine.Object.DontDestroyOnLoad(late);
        var mark = late.AddComponent<TeamVisibleChange>();
        mark.m_iTeamId = 1;
        mark.m_bVisibleIfFriend = true;
        Play.EnterBattle();
        var rules = (DestroyBase)Game.Instance.Rules;
        Assert.Equal(2, rules.LocalPlayer.Item.Team);
        Assert.True(Play.Shown("OwnBaseMark2") && !Play.Shown("OwnBaseMark1"));
        // The mark is for team 1 and shows only to friends, so for this team-2 player it ends
        // inactive once the rules arrive.
        Assert.False(late.activeSelf);
        UnityEngine.Object.Destroy(late);
        Assert.Equal(2, rules.MiniMap.Team);
        Assert.True(foe.Hit(Weapon(foe), 0, 60));
        Assert.True(Play.Until(() => rules.m_blueFlagHpView.fillAmount < 1));
        Assert.Equal(1f, rules.m_redFlagHpView.fillAmount);
    }

    [Fact]
    public void EndOfBattle_ResultsRewardsAndLeave()
    {
        // With BaseHp 1 the single hit at z 60 below destroys a base and ends the battle, and the
        // dialog must show the win state with 100 gold and 20 xp added.
        Battle(s => s.BaseHp = 1);
        var rc = Rc.Instance;
        int iGold = rc.Golds, iXp = rc.Xp;
        Opponent ally = Opponent.Enter();
        Assert.True(ally.Hit(Weapon(ally), 0, 60));
        Assert.True(Play.Until(() => Play.Shown("GameFinalDlg(Clone)")));
        Assert.True(Play.Shown("m_winState") && !Play.Shown("m_loseState"));
        Assert.Equal(3, Get<GameFinalDlg>("GameFinalDlg(Clone)").m_list.childCount);
        Assert.Equal((iGold + 100, iXp + 20), (rc.Golds, rc.Xp));
        Play.Do("click OnPressExit");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
        // The wait lets the select screen fill its labels; the xp label then starts with the new
        // total, e.g. "20 / " for an account that had 0 xp.
        Play.Wait(0.5f);
        Assert.StartsWith(iXp + 20 + " / ", Get<Text>("m_xpValue").text);
        Assert.Null(Game.Instance.NetGame);
    }

    [Fact]
    public void BattleScreen_BriefingMenuTeamListFade()
    {
        Begin();
        Play.Register();
        Play.EnterBattle();
        Assert.True(Play.Shown("m_brifingDlg"));
        Play.Do("click OnPressBrifingExit");
        Assert.False(Play.Shown("m_brifingDlg"));
        Play.Do("click OnShowBattleMenu");
        Assert.True(Play.Shown("m_battleMenu"));
        Play.Do("click OnPressResume");
        Assert.False(Play.Shown("m_battleMenu"));
        TeamListDlg list = Get<UI.Battle.BattleUi>("BattleUi").m_teamListDlg;
        Play.Do("click OnShowCommandsInfoDlg");
        // The first toggle opens the list in its showing state; the second switches to the closing
        // state, whose fade is sampled after 0.2 s (alpha between 0.15 and 0.9) before the dialog
        // hides.
        Assert.True(Play.Shown("m_teamListDlg") && Play.Shown("m_teamListStates") && !Play.Shown("m_teamListStates1"));
        Play.Do("click OnShowCommandsInfoDlg");
        Assert.True(Play.Shown("m_teamListStates1") && !Play.Shown("m_teamListStates"));
        Play.Wait(0.2f);
        Assert.InRange(list.m_group.alpha, 0.15f, 0.9f);
        Assert.True(Play.Until(() => !Play.Shown("m_teamListDlg"), 3));
        // Closed again while it still fades in: the fade out alone runs, and ends.
        Play.Do("click OnShowCommandsInfoDlg");
        Play.Wait(0.2f);
        Play.Do("click OnShowCommandsInfoDlg");
        Assert.True(Play.Until(() => !Play.Shown("m_teamListDlg"), 3));
        // Opened once more, it fades in to full alpha, so the interrupted fade-in left nothing
        // behind.
        Play.Do("click OnShowCommandsInfoDlg");
        Play.Wait(0.2f);
        Assert.InRange(list.m_group.alpha, 0.15f, 0.9f);
        Assert.True(Play.Until(() => list.m_group.alpha == 1, 3));
    }

    [Fact]
    public void Visibility_FarTanksHideAndRadarMarks()
    {
        Opponent foe = Battle();
        Play.Wait(1);
        Assert.False(Play.Shown("ForeignPlayer(Clone)"));
        MoveTo(foe, 0);
        Assert.True(Play.Until(() => Play.Shown("ForeignPlayer(Clone)")));
        var view = Get<ForeignPlayer>("ForeignPlayer(Clone)");
        Assert.True(Play.Until(() => view.m_radarTeam1.gameObject.activeSelf));
        view.HideFromRadar(true);
        Play.Wait(0.3f);
        Assert.False(view.m_radarTeam1.gameObject.activeSelf || view.m_radarTeam2.gameObject.activeSelf);
        view.HideFromRadar(false);
        Assert.True(Play.Until(() => view.m_radarTeam1.gameObject.activeSelf));
        MoveTo(foe, 40);
        Assert.True(Play.Until(() => !Play.Shown("ForeignPlayer(Clone)")));
    }

    [Fact]
    public void LibraryCalls_PropsPickUpCheat()
    {
        Opponent foe = null;
        string log = Log(() =>
        {
            foe = Battle();
            MoveTo(foe, 0);
            Play.Until(() => Play.Shown("ForeignPlayer(Clone)"));
            Play.Wait(0.5f);
        });
        var game = Game.Instance.NetGame;
        var me = game.Avatar;
        Assert.Contains("cheat Speed reported by " + me.Id + " on " + foe.m_avatarId, log);

        var item = Get<ForeignPlayer>("ForeignPlayer(Clone)").Item;
        int iRevision = item.PropertyRevision;
        item.Property.Remove(ItemPropertiesName.Name);
        // Removing the name and setting the revision to −1 makes the local copy stale; after
        // GetProperties the name is back and the revision equals the one read before, so both came
        // from the reply.
        item.PropertyRevision = -1;
        Cl.GetProperties.SendRequest(game, item);
        Assert.True(Play.Until(() => item.Name != null, 3));
        Assert.Equal(iRevision, item.PropertyRevision);

        EOpRet? ret = null;
        Action pickUp = () => Cl.TryPickUp.SendRequest(game, me, new SceneObjectWrapper(3), (h, r) => ret = r);
        pickUp();
        // From the spawn point the pick-up fails; once the avatar is within 1 of the origin it
        // succeeds and the Pickup object's hp falls to 0.
        Assert.True(Play.Until(() => ret == EOpRet.LOGIC_FAILED, 3));
        me.RequestMove(Vector3.zero, Vector3.zero);
        Assert.True(Play.Until(() => me.Position.magnitude < 1));
        ret = null;
        pickUp();
        Assert.True(Play.Until(() => ret == EOpRet.LOGIC_RET_SUCCESS, 3));
        Assert.True(Play.Until(() => Get<Destroyable>("Pickup").hp == 0, 3));
    }

    [Fact]
    public void Share_Screenshot()
    {
        Begin();
        Play.Register();
        string log = Log(() =>
        {
            Assert.StartsWith("clicked button SharedBtn", Play.Do("click SharedBtn"));
            Play.Wait(0.2f);
        });
        Assert.Contains("[UM] share:  #WarBoxes (image)", log);
    }

    [Fact]
    public void Helpers_InTheRunningGame()
    {
        RenderSettings.ambientGroundColor = Color.black;
        Begin();
        Play.Register();
        Play.Do("click OnOpenBuyTankDlg");
        Play.Do("click OnStartBuy");
        Assert.True(Play.Until(() => Play.Do("press m_thimble1 0 0") == "" && Play.Shown("m_playBtn"), 6));
        Play.EnterBattle();
        Transform pickup = Host.Find("Pickup").transform, tank = Game.Instance.Rules.LocalPlayer.transform;
        float y0 = pickup.localRotation.eulerAngles.y;
        var radar = Get<Camera>("RadarCamera");
        int iRendered = 0;
        // The radar camera is enabled on only 2 to 10 of 30 frames, so it renders intermittently.
        for (int i = 0; i < 30; i++)
        {
            Play.Wait(0);
            iRendered += radar.enabled ? 1 : 0;
        }
        Assert.InRange(iRendered, 2, 10);
        // Adding 360 and taking % 360 folds wrap-around: y0 350 and a current 80 give (80 − 350 +
        // 360) % 360 = 90, inside the expected 45 to 135.
        Assert.InRange((pickup.localRotation.eulerAngles.y - y0 + 360) % 360, 45, 135);
        // Spun on x, it turns on past 90 degrees.
        var spin = pickup.GetComponent<Utils.ConstRotation>();
        spin.xangle = 90;
        spin.yangle = 0;
        pickup.localRotation = Quaternion.identity;
        Play.Wait(1.5f);
        // Forward starts along +z and turning by θ about x leaves forward.z = cos θ, so z below
        // −0.5 needs more than 120 degrees; 135 gives about −0.71.
        Assert.True(pickup.forward.z < -0.5f);

        var ps = Factory.Instance.SpawnEffect(((GameObject)Resources.Load("CFX_Explosion")).transform, Vector3.zero, Quaternion.identity, 30).GetComponent<ParticleSystem>();
        // Shortening the duration lets the effect finish inside the 2 s wait; emission is off on
        // the spawn frame and on from the next.
        ps.duration = 0.3f;
        Assert.False(ps.enableEmission);
        Play.Wait(0);
        Assert.True(ps.enableEmission);
        Assert.True(Play.Until(() => !ps.gameObject.activeSelf, 2));

        Assert.True(Play.Until(() => RenderSettings.ambientGroundColor.r == 0, 3));
        Game.Instance.NetGame.Avatar.RequestMove(Vector3.zero, Vector3.zero);
        Assert.True(Play.Until(() => RenderSettings.ambientGroundColor.r == 1, 8));
        // Switched off and on inside the area, it still gives the first colour back on leaving.
        GameObject area = Host.Find("LightingArea");
        area.SetActive(false);
        area.SetActive(true);
        Game.Instance.NetGame.Avatar.RequestMove(new Vector3(0, 0, -40), Vector3.zero);
        Assert.True(Play.Until(() => RenderSettings.ambientGroundColor.r == 0, 10));

        var layers = new Utils.LayersInfo();
        Utils.Layers.CollectLayersInfo(tank, layers);
        // The layers are collected first, so the second SetLayerReqursive call can put the
        // grandchild back from 9 to 0.
        Utils.Layers.SetLayerReqursive(tank, 9);
        Assert.Equal(9, tank.GetChild(0).GetChild(0).gameObject.layer);
        Utils.Layers.SetLayerReqursive(tank, layers);
        Assert.Equal(0, tank.GetChild(0).GetChild(0).gameObject.layer);

        var seen = new List<int>();
        var value = new Utils.PropValue<int> { Value = 3 };
        // Passing true fires the listener at once with the current 3; assigning the same 3 still
        // notifies, the invoke before subscribing records nothing, and 5 follows, giving 3, 3, 5.
        value.AddListener(seen.Add, true);
        value.Value = 3;
        var ev = new Utils.Event<int>();
        ev.Invoke(1);
        ev.AddListener(seen.Add);
        ev.Invoke(5);
        Assert.Equal(new[] { 3, 3, 5 }, seen);
        // Width and height come from the corners: 100 − 0 = 100 and 60 − 10 = 50.
        var world = new MMO.Client.Unity.WorldData { TopLeftCorner = new[] { 0f, 10 }, BottomRightCorner = new[] { 100f, 60 } };
        Assert.Equal(new[] { 100f, 50f }, new[] { world.Width, world.Height });
        Assert.Same(Sql2Cs.Settings.Instance, Sql2Cs.Settings.Instance);
        Assert.Equal("Новичок", Game.Instance.LocalizeString("?x"));
        Assert.Equal(StaticDb.Instance.levelup[2].name.Value, Game.Instance.Xp2LevelName(StaticDb.Instance.levelup[2].xp.Value));
    }
}
