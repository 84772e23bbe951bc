// Stand-in for the TrackingIO analytics SDK: each event is written to the log, nothing is sent.
using UnityEngine;

public class TrackingIO
{
    public static readonly TrackingIO Instance = new TrackingIO();

    static void Log(string what) { Debug.Log("TrackingIO: " + what); }

    public void init(string appKey, string channelId) { Log("init channel " + channelId); }
    public void register(string account) { Log("register " + account); }
    public void login(string account) { Log("login " + account); }
    public void setryzfStart(string orderId, string payType, string currency, float amount) { Log("payment start " + orderId + " " + payType + " " + amount + " " + currency); }
    public void setryzf(string orderId, string payType, string currency, float amount) { Log("payment " + orderId + " " + payType + " " + amount + " " + currency); }
}
