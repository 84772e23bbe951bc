using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The knight manager, gacha and stores (J10 to J14) as the host starts the game: S2_Play's title screen
// after signing in to the game-server stand-in (in-process on loopback) with a seeded account.
public class KnightStoreTests
{
    static readonly Server server = new Server();

    static KnightStoreTests()
    {
        server.Start(0);
        Environment.SetEnvironmentVariable("N5_SERVER_URL", server.Url + "/game/hero");
        Environment.SetEnvironmentVariable("N5_CHECKIP_URL", server.Url + "/checkip");
    }

    static void Until(Func<bool> done)
    {
        var end = DateTime.UtcNow.AddSeconds(30);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            PlayerLoop.Frame();
            Thread.Sleep(2);
        }
    }

    // Signs in with an account of level 1 (5 active knights at most) holding 5000 gold, 100 gems and these knights.
    static N5GameMaster Start(string device, int[] active, params int[] reserve)
    {
        lock (server.Data) server.Data.Users.Add(new User { UserIdx = "" + (5000 + server.Data.Users.Count), NickName = "Kay", Device = device, RegistDate = "0",
            LastDay = DateTime.Now.ToString("yyyy-MM-dd"), Gold = 5000, Gem = 100, HaveKnight = active, HaveKnightReserve = reserve });
        Environment.SetEnvironmentVariable("N5_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        Environment.SetEnvironmentVariable("N5_DEVICE_ACCOUNT", device);
        PlayerLoop.Reset();
        Scenes.Register();
        SceneManager.LoadScene(0);
        var loading = UnityEngine.Object.FindObjectOfType<N5Loading>();
        Until(() => loading.buttonLogin.gameObject.activeSelf);
        loading.buttonLogin.onClick.Invoke();
        Until(() => N5GameMaster.Static && N5GameMaster.Static.GetState() == N5GameMaster.Status.IDLE);
        Assert.Equal(5000, N5Inven.Static.haveGold);
        return N5GameMaster.Static;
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
        var gm = OpenManager(Start("sell", new[] { 10001, 10002, 10003, 10004, 10005, 20031 }, 10001, 10001));
        gm.ON_CLICK_KNIGHT_BUY(20032); // a special knight, for 50 gems, outside the cap
        Assert.Equal(50, N5Inven.Static.haveGem);
        gm.ON_CLICK_KNIGHT_DELETE(10003); // active: a reserve knight takes its place; +30
        gm.ON_CLICK_KNIGHT_DELETE(); // the picked one, 10001: an active copy goes, the last reserve takes its place; +10
        Assert.Equal(5040, N5Inven.Static.haveGold);
        gm.ON_CLICK_KNIGHT_CONFIRM();
        Assert.Equal(new[] { 10001, 10001, 10002, 10004, 10005, 20031, 20032 }, Ids(N5Inven.Static.GetUnitList()));
        Assert.Empty(N5Inven.Static.GetUnitListReserve());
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
