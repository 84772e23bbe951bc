using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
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

public class N5DataConfigTests
{
    const string SettingXml = "<?xml version=\"1.0\"?>\n<ROOT test_mode=\"1\" store_version=\"1.0(2) //* next release\""
        + " market_android=\"market://details?id=com.example.game\" version_ios_review=\"1.0(1)\"/>";

    [Fact]
    public void SettingFromServerIsParsedAndNewerStoreVersionAsksForUpdate()
    {
        // The game server's _selectSetting answer, served on this machine; N5_SERVER_URL points Connect at it.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        Task.Run(async () =>
        {
            while (server.IsListening)
            {
                var context = await server.GetContextAsync();
                byte[] body = Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(new { state = 0, message = SettingXml, remark = "", data = "" }));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable("N5_SERVER_URL", url.TrimEnd('/'));

        PlayerLoop.Reset();
        new GameObject("config").AddComponent<N5Config>().clientVersion = "1.0(1)";
        var listener = new GameObject("loading").AddComponent<UpdateAppListener>();
        LsEventListener.AddListener("EVENT_UPDATE_APP", listener);

        var config = new N5DataConfig();
        bool done = false;
        listener.StartCoroutine(Wait(config.Load(), () => done = true));
        for (var start = DateTime.Now; !done && DateTime.Now - start < TimeSpan.FromSeconds(20);)
            PlayerLoop.Frame();

        Assert.True(done);
        Assert.True(config.isTestMode);
        Assert.Equal("1.0(2)", config.version);
        Assert.Equal("market://details?id=com.example.game", config.market_url);
        Assert.Equal(101, config.versionINT);
        Assert.True(listener.raised);
    }

    static System.Collections.IEnumerator Wait(System.Collections.IEnumerator inner, Action onDone)
    {
        yield return inner;
        onDone();
    }
}
