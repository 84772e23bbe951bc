/*
 * Each test signs in a device name of its own, so the accounts it makes never mix in the one
 * server shared by the whole class. Boot brings the game up, Login drives the channel's auth
 * coroutine, and Until polls frames until the server's answer has landed. Login has to follow a
 * Boot. Account and CallsTo read the server's lists under a lock on server.Data, as the other
 * reads of server data in these tests do.
 */
using System;
using System.Linq;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using RalreVio;
using UnityEngine;
using Xunit;
using static TestGame;

// Login, nickname and gems the server grants, through N5ChannelInterface and N5GameServerIf as the
// global object joins them, against the game-server stand-in started in-process on a loopback port.
public class GameServerTests
{
    static readonly Server server = new Server();

    /// <summary>
    /// Port 0 lets the system pick a free loopback port when the class is first used.
    /// </summary>
    static GameServerTests() => server.Start(0);

    /// <summary>
    /// Returns null if no account has the device yet.
    /// </summary>
    static User Account(string device) { lock (server.Data) return server.Data.Users.Find(u => u.Device == device); }
    static int CallsTo(string path) { lock (server.Data) return server.Calls.Count(c => c == path); }

    // A start of the app on the device: the global object as the first scene's N5SceneStarter makes it, the
    // loading scene's own login kept aside, and a first frame.
    static void Boot(string device, bool freshSave = true)
    {
        // TestGame.Boot takes the opposite flag, whether to keep the existing save, so a fresh
        // save means passing false.
        TestGame.Boot(server, device, !freshSave).gameObject.SetActive(false);
        PlayerLoop.Frame();
    }

    static N5GameServerIf Login()
    {
        var serverIf = N5GameServerIf.Static;
        serverIf.StartCoroutine(N5ChannelInterface.Static.CoroutineAuth());
        // Both flags are checked: auth must be done and no longer waiting before the caller reads
        // the answer.
        Until(() => serverIf.doneGameServerAuth && !serverIf.waitGameServerAuth);
        return serverIf;
    }

    [Fact]
    public void FirstLoginUploadsTheLocalSaveAndTheNextLoginTakesTheServerCopy()
    {
        Boot("device-first");
        N5Inven.Static.haveGem = 77;
        N5Inven.Static.princessLevel = 3;
        N5Application.Static.SaveGameRecent();

        var serverIf = Login();
        // Waits until the server's record for the device shows a RegistDate other than "-1" before
        // its fields are read.
        Until(() => Account("device-first").RegistDate != "-1");
        User user = Account("device-first");
        Assert.Equal((77, 3), (user.Gem, user.Level));
        // The account index the server gave is kept under this PlayerPrefs key.
        Assert.Equal(user.UserIdx, PlayerPrefs.GetString("_USER_IDX_RECENT"));

        // The save on the device drifts; the next start takes the server's copy, on the same account.
        N5Inven.Static.haveGem = 1;
        N5Application.Static.SaveGameRecent();
        // The kept save has 1 gem and 3 levels, so the 77 asserted below can only come from the
        // server's copy.
        Boot("device-first", freshSave: false);
        serverIf = Login();
        Assert.Equal(user.UserIdx, serverIf.userInfoReceived.UserIdx);
        Assert.Equal((77, 3), (N5Inven.Static.haveGem, N5Inven.Static.princessLevel));
    }

    [Fact]
    public void TheIosSideSignsInThroughItsCallbacks()
    {
        Boot("device-ios");
        N5ChannelInterface channel = N5ChannelInterface.Static;
        channel.setModelNativeIOS("iPhone");
        channel.setUuidNativeIOS("device-ios");
        channel.setSystemNativeIOS("iOS");
        channel.setSysVersionNativeIOS("17.0");
        channel.setTimeNativeIOS("0");
        channel.setExpireNativeIOS("3600");
        // The token is set last; sign-in then finishes from these callbacks alone, with no call to
        // Login.
        channel.setTokenNativeIOS("token-ios");
        Until(() => N5GameServerIf.Static.doneGameServerAuth);
        Assert.Equal(Account("device-ios").UserIdx, N5GameServerIf.Static.userIdxRecent);
    }

    [Fact]
    public void AnotherAccountOnTheDeviceKeepsItsOwnReserve()
    {
        // Account 7001 already sits on device-next, so the second boot signs into it and not into
        // device-prev's account, which holds reserve knight 20031.
        lock (server.Data) server.Data.Users.Add(new User { UserIdx = "7001", NickName = "Bo", Device = "device-next", RegistDate = "0" });
        Boot("device-prev");
        N5Inven.Static.AddUnitReserveDirect(20031);
        N5Application.Static.SaveGameRecent();
        Login();

        Boot("device-next", freshSave: false);
        Login();
        Assert.Empty(N5Inven.Static.GetUnitListReserve());
    }

    // An answer that is not the server's (a network's sign-in page) reaches the request's failure handler.
    [Fact]
    public void AnAnswerThatIsNotTheServersReachesTheFailureHandler()
    {
        WebApplication page = WebApplication.CreateSlimBuilder().Build();
        page.Urls.Add("http://127.0.0.1:0");
        page.MapPost("/{**path}", () => Results.Content("<html><title>Sign in</title></html>", "text/html"));
        page.Start();
        try
        {
            Boot("device-page");
            // The URL is set after Boot and before the request, so the request goes to the HTML
            // page.
            Environment.SetEnvironmentVariable("N5_SERVER_URL", page.Urls.First());
            Resp failed = null;
            Connect.Instance.SelectSetting(resp => { }, resp => failed = resp);
            Until(() => failed != null);
            // A state of -1 marks the answer that could not be read as the server's.
            Assert.Equal(-1, failed.state);
        }
        finally { page.StopAsync().Wait(); }
    }

    [Fact]
    public void OnlyAValidNicknameReachesTheServer()
    {
        Boot("device-nick");
        var serverIf = Login();
        Until(() => serverIf.canvasNickname.activeSelf);
        var box = N5SceneManager.Static.objectMessage.GetComponent<N5UIDialogMessage>();
        int calls = CallsTo("_updateNickName.php");

        // Each refused nickname shows its own string id, and OK closes the box before the next
        // try.
        foreach (var (nick, refusal) in new[] { ("Knight1234", 20003), ("admin7", 20004) })
        {
            serverIf.inputNickname.text = nick;
            serverIf.ON_CLICK_NICKNAME_CONFIRM();
            Assert.Equal(N5Data.Static.GetString(refusal), box.textMessage.text);
            box.buttonOK_OK.onClick.Invoke();
        }
        serverIf.inputNickname.text = "Neo7";
        serverIf.ON_CLICK_NICKNAME_CONFIRM();
        Assert.Equal(N5Data.Static.GetString(20007, "Neo7"), box.textMessage.text);
        box.buttonOKCANCEL_OK.onClick.Invoke();
        Until(() => !serverIf.canvasNickname.activeSelf);

        Assert.Equal("Neo7", Account("device-nick").NickName);
        // Exactly one more call than before shows that the two refused names sent nothing.
        Assert.Equal(calls + 1, CallsTo("_updateNickName.php"));
    }

    [Fact]
    public void GemsOfAnOrderPaidWhileAwayReachTheInventoryAtTheNextLoginWithNoGameMaster()
    {
        Boot("device-gem");
        var serverIf = Login();
        serverIf.RequestProductInfo();
        Until(() => serverIf.productInfoComplete);
        serverIf.StartCoroutine(serverIf.CoroutineBuyStoreGem(0));
        // The order id stays empty until the purchase has made an order.
        Until(() => serverIf.orderIdRecent != "");
        int gems = Account("device-gem").Gem;
        Assert.True(server.MarkPaid(serverIf.orderIdRecent));

        Boot("device-gem", freshSave: false);
        Login();
        // Store item 0 is expected to credit 60 gems at this login, on top of the gems the account
        // held.
        Assert.Equal(gems + 60, N5Inven.Static.haveGem);
    }
}
