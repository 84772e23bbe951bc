using GameServer;
using Xunit;
using static TestGame;

// The setting XML the game server hands out, read at the start by N5DataConfig.Load through Connect and the
// XML parser, and the first scene's N5Loading asking for an update when the store holds a newer version.
public class N5DataConfigTests
{
    [Fact]
    public void SettingFromServerIsParsedAndNewerStoreVersionAsksForUpdate()
    {
        var server = new Server();
        server.Data.Setting = "<?xml version=\"1.0\"?>\n<ROOT test_mode=\"1\" store_version=\"1.0(2) //* next release\""
            + " market_android=\"market://details?id=com.example.game\" version_ios_review=\"1.0(1)\"/>";
        server.Start(0);
        try
        {
            N5Loading loading = Boot(server);
            Until(() => loading.canvasUpdate.activeSelf);
            N5DataConfig config = N5Data.Static.GetConfig();
            Assert.True(config.isTestMode);
            Assert.Equal("1.0(2)", config.version);
            Assert.Equal("market://details?id=com.example.game", config.market_url);
            Assert.Equal(N5Data.Static.GetString(10054), loading.textUpdateOK.text);

            // Compared with the client's 1.0(1) part by part, whatever the digits of each part.
            foreach (var (store, newer) in new[] { ("1.1", true), ("0.9(10)", false) })
            {
                lock (server.Data) server.Data.Setting = "<ROOT store_version=\"" + store + "\"/>";
                loading = Boot(server);
                Until(() => loading.buttonLogin.gameObject.activeSelf);
                Assert.Equal(newer, loading.canvasUpdate.activeSelf);
            }
        }
        finally { server.Stop(); }
    }
}
