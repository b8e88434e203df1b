/*
 * Account-screen tests on SelectCharacter: each starts the game, signs up an account and drives
 * the screen through handler clicks, carousel scrolls and billing hooks, then checks the Rc
 * account state the client holds. Helpers read the screen and the account afresh on each call
 * because many tests reload the scene. Give buys vehicles through Rc and reloads so the carousel
 * rebuilds, and billing tests reset the hooks first so purchases left by other tests don't affect
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using MMO.Client.Unity.Reseption;

/// <summary>Jobs 8-16 of shared/JOBS.md.</summary>
public class SelectJobTests
{
    /// <summary>
    /// Looked up on every access, so after each LoadLevel the screen of the new scene is read
    /// rather than a cached one.
    /// </summary>
    static SelectCharacterScreen S { get { return Host.Find("SelectCharacterScreen").GetComponent<SelectCharacterScreen>(); } }

    static Rc R { get { return RcClient.Instance.Rc; } }

    static bool On(Component c) { return c.gameObject.activeInHierarchy; }

    static string Click(string handler) { return Play.Do("click " + handler); }

    /// <summary>
    /// Places a purchase straight into the store's inventory, as though it was paid but never
    /// finished by the game.
    /// </summary>
    static void Held(string sku, string order) { BillingTestHooks.AddToInventory(new GooglePurchaseTemplate { SKU = sku, orderId = order, signature = "sig" }); }

    static bool Owns(int id) { return R.Items.Any(x => x.vehicle_id.Value == id); }

    static VehicleListElement[] Cards() { return S.m_vehicleList.m_content.GetComponentsInChildren<VehicleListElement>(true); }

    /// <summary>
    /// Scrolls to position i / (n − 1), e.g. card 5 of 11 gives 0.5, then waits for the carousel to
    /// settle; an id with no card gives −1 and the final index throws.
    /// </summary>
    static VehicleListElement Centre(int id)
    {
        var cards = Cards();
        int i = Array.FindIndex(cards, c => c.Record.id.Value == id);
        Play.Do(FormattableString.Invariant($"scroll m_rect {i / (cards.Length - 1f)}"));
        Play.Wait(0.2f);
        return cards[i];
    }

    /// <summary>The account buys these (store orders), then SelectCharacter loads again.</summary>
    static void Give(IEnumerable<int> ids)
    {
        foreach (int id in ids)
        {
            R.TryBuyVehicle(id, Guid.NewGuid().ToString(), "sig", "");
        }
        Assert.True(Play.Until(() => ids.All(Owns)));
        // Reloading the scene rebuilds the carousel from the new ownership.
        Application.LoadLevel("SelectCharacter");
        Play.Wait(0.5f);
    }

    static string Logged(Action a)
    {
        TextWriter old = Console.Out, w = new StringWriter();
        Console.SetOut(w);
        try { a(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    /// <summary>
    /// Reads a private instance field declared on the object's runtime type; a wrong name makes
    /// GetField return null and GetValue throw.
    /// </summary>
    static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

    [Fact]
    public void PlayerCardShowsNameLevelAndXp()
    {
        Play.Begin();
        Assert.Equal(Play.Register(), S.m_playerName.text);
        R.Xp = 400;
        Application.LoadLevel("SelectCharacter");
        Play.Wait(0.3f);
        Assert.Equal("3", S.m_levelName.text);
        Assert.Equal("400 / 550", S.m_xpValue.text);
        // 400 xp is level 3, spanning 320 to 550: the label shows the next threshold and the bar
        // fills (400 − 320) / (550 − 320) = 80 / 230 ≈ 0.35.
        Assert.Equal(80f / 230f, S.m_xpFill.fillAmount, 3);
    }

    [Fact]
    public void CarouselMarksOwnedFollowsTheCentredCard()
    {
        Play.Begin();
        Play.Register();
        int[] owned = StaticDb.Instance.vehicle.Values.Where(v => v.show_in_game.Value == 1 && v.can_random_buy.Value == 1).Select(v => v.id.Value).Take(10).ToArray();
        Assert.Contains("achievement unlocked: new_kollekcioner", Logged(() => Give(owned)));
        var cards = Cards();
        Assert.Equal(StaticDb.Instance.vehicle.Values.Count(v => v.show_in_game.Value == 1), cards.Length);
        Assert.Equal(2, cards[0].Record.id.Value);
        var random = cards.Skip(1).Select(c => c.Record.can_random_buy.Value);
        // Card 2 leads; after it, random-buyable vehicles come before the rest, so the flags read
        // in descending order.
        Assert.Equal(random.OrderDescending(), random);
        Assert.All(cards, c => Assert.Equal(Owns(c.Record.id.Value), c.IsActive));
        var list = S.m_vehicleList;
        // The last unowned card is centred, and the buy button, price and selected vehicle follow
        // it.
        int free = cards.Last(c => !c.IsActive).Record.id.Value;
        Centre(free);
        Assert.True(On(list.m_buyBtn) && !On(list.m_startBtn));
        Assert.Equal("$0.99", list.m_tankPrice.text);
        Assert.Equal(free, S.SelectedVehicle);
        Centre(owned[3]);
        Assert.True(On(list.m_startBtn) && !On(list.m_buyBtn));
    }

    [Fact]
    public void StartBattleWithTheSelectedVehicle()
    {
        Play.Begin();
        Play.Register();
        Give(new[] { 5 });
        Centre(5);
        Rc.Instance = R; // NetGame sends Rc.Instance's token; other tests make their own Rc
        Play.EnterBattle();
        Assert.Equal(5, Core.Game.Instance.NetGame.Avatar.Property["vehicleId"]);
        Click("OnShowBattleMenu");
        Click("OnPressExit");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
        Play.Wait(0.5f);
        // After the battle the carousel comes back centred on vehicle 5, its view x within 1 of 0.
        Assert.True(Math.Abs(Cards().First(c => c.Record.id.Value == 5).ViewPos.x) < 1);
        PlayerPrefs.SetInt("selected", 2); // where new accounts start
    }

    [Fact]
    public void RandomVehicleRevealedAndAFailureResets()
    {
        // 150 gold covers one random purchase, leaving 50.
        Play.Begin(o => o.StartGold = 150);
        Play.Register();
        // 9 is the only random vehicle left to pick.
        Give(StaticDb.Instance.vehicle.Values.Where(v => v.can_random_buy.Value == 1 && v.id.Value != 9).Select(v => v.id.Value));
        int iItems = R.Items.Count;
        Assert.True(On(S.m_tryBuyBtn));
        Click("OnOpenBuyTankDlg");
        var dlg = S.m_buyTankDlg;
        Click("OnStartBuy");
        // OnSelect 1 is clicked on every poll until the reveal shows the play button.
        Assert.True(Play.Until(() => { Click("OnSelect 1"); return On(dlg.m_playBtn); }));
        Assert.Equal(50, R.Golds);
        Assert.NotNull(dlg.m_pivots[0].GetComponentInChildren<LevelObjects.TankView>());
        Assert.True(Cards().First(c => c.Record.id.Value == 9).IsActive);
        Assert.False(On(S.m_tryBuyBtn));

        Click("OnCloseBuyTankDlg");
        Click("OnOpenBuyTankDlg");
        Click("OnStartBuy");
        // A second attempt finds no random vehicle left: nothing is revealed and the item count
        // stays one above its value before the first purchase.
        Assert.True(Play.Until(() => On(dlg.m_buyBtn), 5));
        Click("OnSelect 2");
        Play.Wait(1.5f);
        Assert.False(On(dlg.m_playBtn));
        Assert.Equal(iItems + 1, R.Items.Count);
    }

    [Fact]
    public void StoreVehicleBoughtReplayedRestored()
    {
        BillingTestHooks.Reset();
        Play.Begin();
        Play.Register();
        var card = Centre(3);
        BillingTestHooks.PayNext("tank.churchill", "order-3", "sig");
        Click("TryBuySelected");
        Assert.True(Play.Until(() => card.IsActive && On(S.m_vehicleList.m_startBtn)));

        // Two purchases the store holds (an interrupted flow): the next visit replays and restores them.
        Held("tank.fancycaramel", "order-5");
        Held("tank.abrams2", "order-7");
        Application.LoadLevel("SelectCharacter");
        Assert.True(Play.Until(() => Owns(5) && Owns(7)));
        Play.Wait(0.5f);
        // GetInt's default of 1 would show a missing key; 0 means the key was written as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("BeginTransaction", 1));
        Assert.All(Cards(), c => Assert.Equal(Owns(c.Record.id.Value), c.IsActive));
        BillingTestHooks.Reset();
    }

    [Fact]
    public void GoldPacksBoughtAndConsumed()
    {
        BillingTestHooks.Reset();
        Play.Begin();
        Play.Register();
        Centre(3);
        Click("OnPressShowBuyGoldsDlg");
        var dlg = S.m_buyGoldsDlg.GetComponent<BuyCoinsDlg>();
        Assert.Equal("$0.99", dlg.m_mediumPrice.text);
        BillingTestHooks.PayNext("gold.packmedium", "g-1", "sig");
        Click("OnPressBuyGold 5000");
        Assert.True(Play.Until(() => !On(dlg)));
        // The account starts with 1000 gold, so the medium pack adds 5000; the big pack consumed
        // on reopening the dialog adds 25000, giving 31000.
        Assert.Equal(6000, R.Golds);
        // Centring a card alone must not buy it.
        Assert.False(Owns(3));

        Held("gold.packbig", "g-2");
        Click("OnPressShowBuyGoldsDlg");
        Assert.True(Play.Until(() => !On(dlg)));
        Assert.Equal(31000, R.Golds);
        Assert.Empty(AndroidInAppPurchaseManager.Instance.Inventory.Purchases);
    }

    [Fact]
    public void RewardedVideoGiftMovesTheGold()
    {
        Play.Begin();
        Play.Register();
        Assert.True(Play.Until(() => On(S.m_showAds), 3));
        Click("OnAddWatchRevardedVideo");
        Assert.True(Play.Until(() => On(S.m_giftBtn) && !On(S.m_showAds)));
        // Watching the video only unlocks the gift; the gold moves when the reward is opened.
        Assert.Equal(1000, R.Golds);
        Click("OnOpenRewardDlg");
        Click("OnPressOpen");
        Assert.True(Play.Until(() => On(S.m_rewardDlg.m_closeDlgBtn), 4));
        Assert.Equal("50", S.m_rewardDlg.m_goldsCount.text);
        Assert.Equal(1050, R.Golds);
        Assert.False(On(S.m_giftBtn));
        Click("OnCloseRewardDlg");
        Assert.True(On(S.m_vehicleList) && !On(S.m_rewardDlg));
    }

    [Fact]
    public void SaleOfferBuysWithTheToken()
    {
        BillingTestHooks.Reset();
        Play.Begin(o => o.SaleVehicleId = 9);
        string login = Play.NewLogin();
        Click("OnPressOpenRegistration");
        Play.Do("type m_regLogin " + login);
        Play.Do("type m_regPassword secret1");
        Play.Do("type m_regPasswordCopy secret1");
        Click("OnPressTryRegistration");
        // With a sale vehicle configured, registration leads to the sale room instead of the
        // select screen.
        Assert.True(Play.Until(() => Play.Scene == "SaleRoom"));
        Play.Wait(0.1f);
        var sale = Host.Find("SaleRoomScreen").GetComponent<SaleRoomScreen>();
        Assert.Equal("$0.99", sale.m_price.text);
        Assert.NotNull(sale.m_tankPivot.GetComponentInChildren<LevelObjects.TankView>());
        BillingTestHooks.PayNext("tank.toster", "sale-9", "sig");
        Click("OnPressBuy");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter" && Owns(9)));
        // The server took the sale token.
        Assert.Null(((List<Server.Account>)Field(Field(Play.Server, "m_reception"), "m_accounts")).First(a => a.m_strLogin == login).m_strSaleToken);
    }

    [Fact]
    public void SubDialogsSwitchAndTheNameRefreshes()
    {
        Play.Begin();
        Play.Register();
        Assert.Contains("achievements UI shown", Logged(() => Click("OnPressShowAchievements")));
        Click("OnOpenChangeNameDlg");
        Assert.True(On(S.m_changeNameDlg) && !On(S.m_vehicleList));
        Click("OnCloseChangeNameDlg");
        Assert.True(!On(S.m_changeNameDlg) && On(S.m_vehicleList));
        Click("OnOpenBuyTankDlg");
        Click("OnOpenRewardDlg");
        // Opening the reward dialog from the buy dialog replaces it, so only one sub-dialog covers
        // the list at a time.
        Assert.True(On(S.m_rewardDlg) && !On(S.m_buyTankDlg) && !On(S.m_vehicleList));
        Click("OnShowOptionsDlg");
        Click("OnPressCancel");
        Assert.True(Play.Until(() => On(S.m_vehicleList), 2));
        string name = "N" + Play.NewLogin();
        MMO.Client.Unity.Operations.Cl2Rc_TryChangeName.SendRequest(R, name);
        Assert.True(Play.Until(() => R.UserName == name));
        // The name was changed on the server directly, so the label shows it only after
        // OnChangePlayerName refreshes it.
        Click("OnChangePlayerName");
        Assert.Equal(name, S.m_playerName.text);
    }
}
