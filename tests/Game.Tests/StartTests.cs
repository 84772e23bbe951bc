using System;
using System.IO;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start as the host runs it: its scenes, the loading scene's tables, setting and sign-in through the
// stand-ins (the game server in-process on loopback), then S2_Play's title screen.
public class StartTests
{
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

    [Fact]
    public void FirstSceneLoadsTablesSignsInAndShowsTheTitleScreen()
    {
        var server = new Server();
        server.Start(0);
        try
        {
            Environment.SetEnvironmentVariable("N5_SERVER_URL", server.Url + "/game/hero");
            Environment.SetEnvironmentVariable("N5_CHECKIP_URL", server.Url + "/checkip");
            Environment.SetEnvironmentVariable("N5_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
            Environment.SetEnvironmentVariable("N5_DEVICE_ACCOUNT", "start-device");
            // An account with a nickname that has already come today: no nickname or attendance prompt.
            lock (server.Data) server.Data.Users.Add(new User { UserIdx = "3001", NickName = "Neo", Device = "start-device", RegistDate = "0", LastDay = DateTime.Now.ToString("yyyy-MM-dd") });
            PlayerLoop.Reset();
            Scenes.Register();
            SceneManager.LoadScene(0);
            Assert.Equal(Scenes.First, SceneManager.GetActiveScene().name);
            var loading = UnityEngine.Object.FindObjectOfType<N5Loading>();

            // The Play and Login buttons come once the tables and the server's setting are loaded.
            Until(() => loading.buttonLogin.gameObject.activeSelf);
            Assert.True(N5Data.Static.GetWaveLength(1) > 0);
            lock (server.Data) Assert.Contains("_selectSetting.php", server.Calls);
            Assert.Equal(Scenes.First, SceneManager.GetActiveScene().name);

            loading.buttonLogin.onClick.Invoke();
            Until(() => N5GameMaster.Static && N5GameMaster.Static.GetState() == N5GameMaster.Status.IDLE);
            Assert.Equal(Scenes.Play, SceneManager.GetActiveScene().name);
            Assert.True(N5GameServerIf.Static.doneGameServerAuth);
            Assert.Equal("3001", N5GameServerIf.Static.userIdxRecent);
            Assert.True(N5GameMaster.Static.startRoot.activeInHierarchy);
            Assert.Equal("Neo", N5GameMaster.Static.textNickname.text);
            Assert.False(N5GameMaster.Static.gameRoot.activeSelf);
        }
        finally { server.Stop(); }
    }
}
