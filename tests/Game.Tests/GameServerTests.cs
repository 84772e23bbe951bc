using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Login (J2), nickname (J3) and gems the server grants, through N5ChannelInterface and N5GameServerIf as the
// global object joins them, against the game-server stand-in started in-process on a loopback port.
public class GameServerTests
{
    static readonly Server server = new Server();

    static GameServerTests() => server.Start(0);

    static User Account(string device) { lock (server.Data) return server.Data.Users.Find(u => u.Device == device); }
    static int CallsTo(string path) { lock (server.Data) return server.Calls.Count(c => c == path); }

    // Runs frames, with a moment between them for the loopback answers, until done holds.
    static void Until(Func<bool> done)
    {
        var end = DateTime.UtcNow.AddSeconds(20);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            PlayerLoop.Frame();
            Thread.Sleep(3);
        }
    }

    static T Ui<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    // A start of the app on the device: the global objects the login uses, in their Awake order, and a first frame.
    static void Boot(string device, bool freshSave = true)
    {
        if (freshSave)
            Environment.SetEnvironmentVariable("N5_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        Environment.SetEnvironmentVariable("N5_DEVICE_ACCOUNT", device);
        Environment.SetEnvironmentVariable("N5_SERVER_URL", server.Url + "/game/hero");
        Environment.SetEnvironmentVariable("N5_CHECKIP_URL", server.Url + "/checkip");
        PlayerLoop.Reset();
        var global = new GameObject("01.Global");
        global.AddComponent<N5Config>();
        global.AddComponent<N5Data>();
        global.AddComponent<N5Inven>();
        var serverIf = global.AddComponent<N5GameServerIf>();
        serverIf.canvasNickname = new GameObject("canvasNickname");
        serverIf.canvasNickname.SetActive(false);
        serverIf.inputNickname = Ui<InputField>("inputNickname");
        global.AddComponent<N5ChannelInterface>();
        var scenes = global.AddComponent<N5SceneManager>();
        scenes.imageFade = new GameObject("fade", typeof(RectTransform)).AddComponent<Image>();
        scenes.objectFade = new GameObject("objectFade");
        scenes.objectWaitingMask = new GameObject("waitingMask");
        scenes.objectMessage = new GameObject("message");
        scenes.objectMessage.SetActive(false);
        var box = scenes.objectMessage.AddComponent<N5UIDialogMessage>();
        box.textOK = Ui<Text>("ok"); box.textCancel = Ui<Text>("cancel"); box.textTitle = Ui<Text>("title"); box.textMessage = Ui<Text>("text");
        box.buttonOK_OK = Ui<Button>("OK"); box.buttonOKCANCEL_OK = Ui<Button>("OKCANCEL_OK"); box.buttonOKCANCEL_CANCEL = Ui<Button>("OKCANCEL_CANCEL");
        global.AddComponent<N5Application>();
        PlayerLoop.Frame();
    }

    static N5GameServerIf Login()
    {
        var serverIf = N5GameServerIf.Static;
        serverIf.StartCoroutine(N5ChannelInterface.Static.CoroutineAuth());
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
        Until(() => Account("device-first").RegistDate != "-1");
        User user = Account("device-first");
        Assert.Equal((77, 3), (user.Gem, user.Level));
        Assert.Equal(user.UserIdx, PlayerPrefs.GetString("_USER_IDX_RECENT"));

        // The save on the device drifts; the next start takes the server's copy, on the same account.
        N5Inven.Static.haveGem = 1;
        N5Application.Static.SaveGameRecent();
        Boot("device-first", freshSave: false);
        serverIf = Login();
        Assert.Equal(user.UserIdx, serverIf.userInfoReceived.UserIdx);
        Assert.Equal((77, 3), (N5Inven.Static.haveGem, N5Inven.Static.princessLevel));
    }

    [Fact]
    public void OnlyAValidNicknameReachesTheServer()
    {
        Boot("device-nick");
        var serverIf = Login();
        Until(() => serverIf.canvasNickname.activeSelf);
        var box = N5SceneManager.Static.objectMessage.GetComponent<N5UIDialogMessage>();
        int calls = CallsTo("_updateNickName.php");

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
        Until(() => serverIf.orderIdRecent != "");
        int gems = Account("device-gem").Gem;
        Assert.True(server.MarkPaid(serverIf.orderIdRecent));

        Boot("device-gem", freshSave: false);
        Login();
        Assert.Equal(gems + 60, N5Inven.Static.haveGem);
    }
}
