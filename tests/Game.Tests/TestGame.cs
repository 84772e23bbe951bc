using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game started as the host starts it, for the job tests: the host's scenes from the first one, then
// Login on the game-server stand-in (in-process on loopback) as a device, or Play offline, up to a state of
// the play scene.
static class TestGame
{
    static N5GameMaster Gm => N5GameMaster.Static;

    // Runs frames until done holds.
    public static void Until(Func<bool> done, int frames = 30000)
    {
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < frames, "timed out in " + SceneManager.GetActiveScene().name + (Gm ? " " + Gm.GetState() : ""));
            PlayerLoop.Frame();
        }
    }

    // A new start of the program in its first scene, its save folder new unless kept. Without a server the game plays offline.
    public static N5Loading Boot(Server server, string device = null, bool keepSave = false)
    {
        if (!keepSave)
            Environment.SetEnvironmentVariable("N5_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        string url = server != null ? server.Url : "http://127.0.0.1:1";
        Environment.SetEnvironmentVariable("N5_SERVER_URL", url + "/game/hero");
        Environment.SetEnvironmentVariable("N5_CHECKIP_URL", url + "/checkip");
        Environment.SetEnvironmentVariable("N5_DEVICE_ACCOUNT", device);
        PlayerLoop.Reset();
        if (server == null)
            Application.internetReachability = NetworkReachability.NotReachable;
        Scenes.Register();
        SceneManager.LoadScene(0);
        return UnityEngine.Object.FindObjectOfType<N5Loading>();
    }

    // The start, then Login on the title (or Play offline) up to the play scene's state until.
    public static N5GameMaster Start(Server server, string device = null, N5GameMaster.Status until = N5GameMaster.Status.IDLE, bool keepSave = false)
    {
        N5Loading loading = Boot(server, device, keepSave);
        Until(() => loading.buttonLogin.gameObject.activeSelf);
        (server != null ? loading.buttonLogin : loading.buttonPlay).onClick.Invoke();
        Until(() => Gm && Gm.GetState() == until);
        return Gm;
    }
}
