using System;
using UnityEngine;
using Xunit;

// Hears EVENT_UPDATE_APP the way N5Loading does.
public class UpdateAppListener : MonoBehaviour
{
    public bool raised;

    void EVENT_UPDATE_APP()
    {
        raised = true;
    }
}

// The setting XML the game server hands out, read by N5DataConfig.Load through Connect and the XML parser.
public class N5DataConfigTests
{
    [Fact]
    public void SettingFromServerIsParsedAndNewerStoreVersionAsksForUpdate()
    {
        var server = new GameServer.Server();
        server.Data.Setting = "<?xml version=\"1.0\"?>\n<ROOT test_mode=\"1\" store_version=\"1.0(2) //* next release\""
            + " market_android=\"market://details?id=com.example.game\" version_ios_review=\"1.0(1)\"/>";
        server.Start(0);
        string serverUrl = Environment.GetEnvironmentVariable("N5_SERVER_URL");
        Environment.SetEnvironmentVariable("N5_SERVER_URL", server.Url + "/game/hero");
        try
        {
            PlayerLoop.Reset();
            new GameObject("config").AddComponent<N5Config>().clientVersion = "1.0(1)";
            var listener = new GameObject("loading").AddComponent<UpdateAppListener>();
            LsEventListener.AddListener("EVENT_UPDATE_APP", listener);

            var config = new N5DataConfig();
            bool done = false;
            listener.StartCoroutine(Wait(config.Load(), () => done = true));
            TestGame.Until(() => done);
            Assert.True(config.isTestMode);
            Assert.Equal("1.0(2)", config.version);
            Assert.Equal("market://details?id=com.example.game", config.market_url);
            Assert.True(listener.raised);
        }
        finally
        {
            Environment.SetEnvironmentVariable("N5_SERVER_URL", serverUrl);
            server.Stop();
        }
    }

    static System.Collections.IEnumerator Wait(System.Collections.IEnumerator inner, Action onDone)
    {
        yield return inner;
        onDone();
    }
}
