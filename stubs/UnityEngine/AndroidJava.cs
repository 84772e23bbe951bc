// Stands in for the engine's Android interop (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable) and for the Java
// side the game talks to, the channel SDK in the activity. Answers come on the next frame, as UnitySendMessage's do:
// Login answers MessageAndroid_OnLoginSuccess to the object that handles it, with the device account from the setting N5_DEVICE_ACCOUNT (default "device-account"); LocalPay
// answers unpaid (MessageAndroid_OnPayFail); GetTimeStamp gives the Unix time in seconds; runOnUiThread runs the
// runnable; the external storage folder is Application.persistentDataPath; every other call is logged and answers
// nothing (a call expecting an object gets the same object back, as Intent's setters do).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        // The device's channel account: the setting N5_DEVICE_ACCOUNT, or "device-account".
        internal static string DeviceAccount
        {
            get { string account = Environment.GetEnvironmentVariable("N5_DEVICE_ACCOUNT"); return string.IsNullOrEmpty(account) ? "device-account" : account; }
        }
        readonly string name;

        public AndroidJavaObject(string className, params object[] args) => name = className;
        public void Dispose() { }

        public void Call(string method, params object[] args) => Answer<object>(method, args);
        public T Call<T>(string method, params object[] args) => Answer<T>(method, args);
        public T CallStatic<T>(string method, params object[] args) => Answer<T>(method, args);
        public T Get<T>(string field) => Answer<T>(field, null);
        public T GetStatic<T>(string field) => Answer<T>(field, null);

        T Answer<T>(string member, object[] args)
        {
            object answer = null;
            switch (member)
            {
                case "currentActivity": answer = new AndroidJavaObject("currentActivity"); break;
                case "runOnUiThread": ((AndroidJavaRunnable)args[0])(); break;
                case "GetTimeStamp": answer = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(); break;
                case "deviceInfo": answer = Environment.MachineName; break;
                case "systemInfo": answer = "Android"; break;
                case "osVersion": answer = Environment.OSVersion.VersionString; break;
                case "getExternalStorageDirectory": answer = new AndroidJavaObject(Application.persistentDataPath); break;
                case "toString": answer = name; break;
                case "Login":
                    string account = DeviceAccount;
                    Send("MessageAndroid_OnLoginSuccess", System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
                        { { "account", account }, { "deviceuuid", account }, { "token", account }, { "mode", "1" } }));
                    break;
                case "LocalPay":
                    Debug.Log("[Android] LocalPay(" + string.Join(", ", args) + ") answers unpaid");
                    Send("MessageAndroid_OnPayFail", "unpaid");
                    break;
                default:
                    Debug.Log("[Android] " + name + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")"));
                    if (typeof(T) == typeof(AndroidJavaObject)) answer = this;
                    break;
            }
            return answer is T value ? value : default(T);
        }

        // UnitySendMessage's part: on the next frame the message goes to each live object whose script handles it.
        static void Send(string method, string param) => PlayerLoop.Post(() => Deliver(method, param));

        static void Deliver(string method, string param)
        {
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                if (behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                    behaviour.gameObject.SendMessage(method, param);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
