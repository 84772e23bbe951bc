using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static TestGame;

// The knight manager, gacha and stores as the host starts the game: S2_Play's title screen
// after signing in to the game-server stand-in (in-process on loopback) with a seeded account.
public class KnightStoreTests
{
    static readonly Server server = new Server();

    static KnightStoreTests() => server.Start(0);

    // Signs in with an account of level 1 (5 active knights at most) holding 5000 gold, 100 gems and these knights.
    static N5GameMaster Start(string device, int[] active, params int[] reserve)
    {
        lock (server.Data) server.Data.Users.Add(new User { UserIdx = "" + (5000 + server.Data.Users.Count), NickName = "Kay", Device = device, RegistDate = "0",
            LastDay = DateTime.Now.ToString("yyyy-MM-dd"), Gold = 5000, Gem = 100, HaveKnight = active, HaveKnightReserve = reserve });
        N5GameMaster gm = TestGame.Start(server, device);
        Assert.Equal(5000, N5Inven.Static.haveGold);
        return gm;
    }

    static N5GameMaster OpenManager(N5GameMaster gm)
    {
        gm.ON_CLICK_KNIGHT_MANAGE();
        PlayerLoop.RunFrames(30);
        Assert.Equal(0f, Time.timeScale);
        return gm;
    }

    static int[] Ids(System.Collections.Generic.List<N5Inven.Unit> units) => units.Select(u => u.tableID).OrderBy(i => i).ToArray();

    [Fact]
    public void BuyingWithGoldAndWithGemsThenConfirmChangesTheListsAndPays()
    {
        var gm = OpenManager(Start("buy", new[] { 10001, 10002, 10003, 10004, 10005 }));
        gm.ON_CLICK_KNIGHT_BUY(10002); // gold from level 1: 200
        gm.ON_CLICK_KNIGHT_BUY(20001); // gold from level 3, gems before: 6
        Assert.Equal(4800, N5Inven.Static.haveGold);
        Assert.Equal(94, N5Inven.Static.haveGem);
        gm.ON_CLICK_KNIGHT_CONFIRM();
        // Over the cap of 5 the weakest active knights went to the reserve.
        Assert.Equal(new[] { 10002, 10003, 10004, 10005, 20001 }, Ids(N5Inven.Static.GetUnitList()));
        Assert.Equal(new[] { 10001, 10002 }, Ids(N5Inven.Static.GetUnitListReserve()));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(gm.knightObject.activeSelf);
    }

    [Fact]
    public void SellingWithASpecialKnightOwned()
    {
        // 4 knights and a special active at a cap of 5: opening the manager moves the strongest reserve knight up.
        var gm = OpenManager(Start("sell", new[] { 10001, 10002, 10003, 10004, 20031 }, 10001, 10001, 10005));
        Assert.Contains(10005, Ids(N5Inven.Static.GetUnitList()));
        gm.ON_CLICK_KNIGHT_BUY(20032); // a special knight, for 50 gems, outside the cap
        Assert.Equal(50, N5Inven.Static.haveGem);
        gm.ON_CLICK_KNIGHT_DELETE(10003); // active: a reserve knight takes its place; +30
        gm.ON_CLICK_KNIGHT_DELETE(); // the picked one, 10001: an active copy goes, the last reserve takes its place; +10
        Assert.Equal(5040, N5Inven.Static.haveGold);
        gm.ON_CLICK_KNIGHT_DELETE(20031); // a special knight: the count of knights, which leaves it out, stays
        Assert.Equal("5", gm.textKnightNumber.text);
        gm.ON_CLICK_KNIGHT_CONFIRM();
        Assert.Equal(new[] { 10001, 10001, 10002, 10004, 10005, 20032 }, Ids(N5Inven.Static.GetUnitList()));
        Assert.Empty(N5Inven.Static.GetUnitListReserve());
    }

    [Fact]
    public void DeletePicksTheWeakestActiveKnightWhenTheStrongestReserveOneBeatsIt()
    {
        var gm = OpenManager(Start("pick", new[] { 10002, 10003, 10004, 10005, 20001 }, 10001, 20005));
        gm.ON_CLICK_KNIGHT_DELETE(); // 10002 sold (+20), 20005 moves up
        Assert.Equal(5020, N5Inven.Static.haveGold);
        gm.ON_CLICK_KNIGHT_CONFIRM();
        Assert.Equal(new[] { 10003, 10004, 10005, 20001, 20005 }, Ids(N5Inven.Static.GetUnitList()));
        Assert.Equal(new[] { 10001 }, Ids(N5Inven.Static.GetUnitListReserve()));
    }

    [Fact]
    public void GachaWithEnoughGemsAddsAKnightAndWithoutOpensTheGemStore()
    {
        var gm = OpenManager(Start("gacha", new[] { 10001, 10002 }));
        gm.ON_CLICK_KNIGHT_GC();
        PlayerLoop.Run(3);
        Assert.Equal(70, N5Inven.Static.haveGem);
        gm.ON_CLICK_KNIGHT_GC_CONFIRM();
        PlayerLoop.Run(2);
        Assert.True(gm.knightObject.activeSelf);
        Assert.Equal(3, N5Inven.Static.GetUnitList().Count + N5Inven.Static.GetUnitListReserve().Count);

        N5Inven.Static.haveGem = 29;
        gm.ON_CLICK_KNIGHT_GC();
        Until(() => gm.storeGemRoot.activeSelf);
        Assert.False(gm.knightObject.activeSelf);
        Assert.Equal(29, N5Inven.Static.haveGem);
    }

    [Fact]
    public void GemStorePurchaseEndsUnpaidWithNoGems()
    {
        var gm = Start("gem", new[] { 10001 });
        gm.ON_CLICK_STORE_GEM();
        Until(() => gm.storeGemRoot.activeSelf);
        Assert.Equal("¥6.00", gm.textStoreGemPrice0.text);
        gm.ON_CLICK_STORE_GEM_BUY0();
        Until(() => N5GameServerIf.Static.orderIdRecent != "");
        PlayerLoop.Run(3);
        lock (server.Data) Assert.Contains("_updateUser.php", server.Calls); // before _purchase, which gave the order
        Assert.False(N5SceneManager.Static.objectWaitingMask.activeSelf);
        Assert.Equal(100, N5Inven.Static.haveGem);
    }

    [Fact]
    public void GoldStoreChangesGemsToGoldAndRefusesWhenShort()
    {
        var gm = Start("gold", new[] { 10001 });
        gm.ON_CLICK_STORE_GOLD();
        gm.ON_CLICK_STORE_GOLD_BUY0(); // 5 gems for 1000 gold
        Assert.Equal(6000, N5Inven.Static.haveGold);
        Assert.Equal(95, N5Inven.Static.haveGem);
        gm.ON_CLICK_STORE_GOLD_BUY3(); // 100 gems: short, the gem store instead
        Until(() => gm.storeGemRoot.activeSelf);
        Assert.Equal(6000, N5Inven.Static.haveGold);
        Assert.Equal(95, N5Inven.Static.haveGem);
    }
}
