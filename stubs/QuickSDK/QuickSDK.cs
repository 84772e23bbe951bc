// Stand-in for the QuickSDK channel SDK (namespace quicksdk): no channel is reached. login signs in
// a local account (the setting N5_DEVICE_ACCOUNT, default "device-account"), pay answers failed
// (unpaid), share, logout and exit answer done; every answer goes, on the next frame of the player
// loop, to the live QuickSDKListener. Role data, toolbar and function calls are logged.
using System;
using System.Collections;
using UnityEngine;

namespace quicksdk
{
    public class UserInfo { public string uid, userName, token, errMsg; }
    public class ErrorMsg { public string errMsg; }
    public class PayResult { public string orderId, cpOrderId, extraParam; }

    public class OrderInfo
    {
        public string goodsID, goodsName, goodsDesc, quantifier, extrasParams, callbackUrl, cpOrderID;
        public int count, amount;
        public double price;
    }

    public class GameRoleInfo
    {
        public string gameRoleBalance, gameRoleID, gameRoleLevel, gameRoleName, partyName, serverID, serverName, vipLevel, roleCreateTime,
            gameRoleGender, gameRolePower, partyId, professionId, profession, partyRoleId, partyRoleName, friendlist;
    }

    public enum ToolbarPlace { TOOLBAR_BOTTOM_LEFT }
    public enum FuncType { FUNCTION_ENTERUSERCENTER, FUNCTION_ENTERBBS, FUNCTION_ENTERCUSTOMER, FUNCTION_ONPAUSEGAME }

    public abstract class QuickSDKListener : MonoBehaviour
    {
        public abstract void onInitSuccess();
        public abstract void onInitFailed(ErrorMsg errMsg);
        public abstract void onLoginSuccess(UserInfo userInfo);
        public abstract void onSwitchAccountSuccess(UserInfo userInfo);
        public abstract void onLoginFailed(ErrorMsg errMsg);
        public abstract void onLogoutSuccess();
        public abstract void onPaySuccess(PayResult payResult);
        public abstract void onPayCancel(PayResult payResult);
        public abstract void onPayFailed(PayResult payResult);
        public abstract void onExitSuccess();
        public abstract void onShareSuccess();
        public abstract void onShareCancel();
        public abstract void onShareFiled(ErrorMsg errMsg);
    }

    public class QuickSDK
    {
        static readonly QuickSDK instance = new QuickSDK();
        UserInfo user;

        public static QuickSDK getInstance() { return instance; }

        static void Answer(Action<QuickSDKListener> call)
        {
            PlayerLoop.Post(() =>
            {
                QuickSDKListener listener = UnityEngine.Object.FindObjectOfType<QuickSDKListener>();
                if (listener) call(listener);
                else Debug.LogWarning("QuickSDK: no listener for the answer");
            });
        }

        static void Log(string what) { Debug.Log("QuickSDK: " + what); }

        public void login()
        {
            string account = AndroidJavaObject.DeviceAccount;
            UserInfo u = user = new UserInfo { uid = account, userName = account, token = account, errMsg = "" };
            Log("login " + account);
            Answer(l => l.onLoginSuccess(u));
        }

        public void logout() { user = null; Log("logout"); Answer(l => l.onLogoutSuccess()); }

        public void pay(OrderInfo order, GameRoleInfo role)
        {
            Log("pay " + order.goodsID + " x" + order.count + " " + order.price + " order " + order.cpOrderID + ": unpaid");
            PayResult r = new PayResult { orderId = "", cpOrderId = order.cpOrderID, extraParam = order.extrasParams };
            Answer(l => l.onPayFailed(r));
        }

        public void weiboShare(Hashtable content) { Share("weibo", content); }
        public void wxShare(Hashtable content, bool friendCircle) { Share(friendCircle ? "wechat moments" : "wechat", content); }

        void Share(string to, Hashtable content)
        {
            Log("share to " + to + " " + System.Text.Json.JsonSerializer.Serialize(content));
            Answer(l => l.onShareSuccess());
        }

        public void createRole(GameRoleInfo role) { Log("createRole " + role.gameRoleID + " " + role.gameRoleName); }
        public void enterGame(GameRoleInfo role) { Log("enterGame " + role.gameRoleID + " " + role.gameRoleName); }
        public void updateRole(GameRoleInfo role) { Log("updateRole " + role.gameRoleID + " level " + role.gameRoleLevel); }

        /// <summary>
        /// Fixed false in this stub; the real SDK answers according to the channel it is running
        /// under.
        /// </summary>
        public bool isChannelHasExitDialog() { return false; }
        public void exit() { Log("exit"); Answer(l => l.onExitSuccess()); }
        public void showToolBar(ToolbarPlace place) { Log("showToolBar " + place); }
        public void hideToolBar() { Log("hideToolBar"); }
        public void callFunction(FuncType func) { Log("callFunction " + func); }
        /// <summary>
        /// Every function counts as unsupported here, whereas the real SDK reports what the channel
        /// offers.
        /// </summary>
        public bool isFunctionSupported(FuncType func) { return false; }
        /// <summary>
        /// Null for every key in this stub, unlike the real SDK, which returns values from the
        /// channel's configuration.
        /// </summary>
        public string getConfigValue(string key) { return null; }

        public string userId() { return user == null ? "" : user.uid; }
        /// <summary>
        /// Fixed type 0 and name "local" here; the real SDK reports the channel the game is
        /// packaged for.
        /// </summary>
        public int channelType() { return 0; }
        public string channelName() { return "local"; }
    }

    public static class QuickSDKImp
    {
        public static QuickSDK getInstance() { return QuickSDK.getInstance(); }
    }
}
