// Stand-in for the ShareSDK Unity plug-in (cn.sharesdk.unity3d): no platform is reached; a share
// is written to the log and, on the next frame of the player loop, reported to the registered
// shareHandler as done. MiniJSON.jsonEncode hands on to System.Text.Json.
using System.Collections;
using System.Text.Json;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { SinaWeibo, QQ, WeChat, WeChatMoments }
    public enum ContentType { Image }
    public enum ResponseState { Success, Fail, Cancel }

    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public class ShareContent
    {
        internal readonly Hashtable fields = new Hashtable();

        public void SetText(string text) { fields["text"] = text; }
        public void SetImagePath(string path) { fields["imagePath"] = path; }
        public void SetUrl(string url) { fields["url"] = url; }
        public void SetShareType(ContentType type) { fields["type"] = type.ToString(); }
    }

    public class ShareSDK : MonoBehaviour
    {
        public EventHandler authHandler, shareHandler, showUserHandler, getFriendsHandler, followFriendHandler;
        int lastReqID;

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            int reqID = ++lastReqID;
            Hashtable fields = content.fields;
            Debug.Log("ShareSDK: share to " + platform + " " + MiniJSON.jsonEncode(fields));
            PlayerLoop.Post(() => { if (shareHandler != null) shareHandler(reqID, ResponseState.Success, platform, fields); });
            return reqID;
        }

        // No platform has been authorised, so its auth info is empty.
        public Hashtable GetAuthInfo(PlatformType platform) { return new Hashtable(); }
    }

    public class MiniJSON
    {
        public static string jsonEncode(object json) { return JsonSerializer.Serialize(json); }
    }
}
