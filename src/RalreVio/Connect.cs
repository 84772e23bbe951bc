/*
 * Wraps a game server's HTTP endpoints and a separate signed reporting service in one Unity
 * component, running each call as a coroutine. Every public method starts a private coroutine
 * overload of the same name. That coroutine builds a BestHTTP form POST, waits for it to finish,
 * and hands back either the response body or a Resp-shaped JSON error string. The public method's
 * lambda then parses that string as Resp and routes it: state 0 goes to success, in some calls
 * after Resp.data is parsed again into UserInfo or an array, and any other state goes to failure.
 * HTTP status codes and caught exceptions are folded into the state field, so callers see one
 * error shape for server, transport and parsing problems. The Post* reporting calls also send an
 * MD5 sign computed over their field values and AppSecret.
 */
using UnityEngine;
using System.Collections;
using BestHTTP;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

namespace RalreVio
{

	/// <summary>
	/// Meant to be reached through Instance so coroutines have a live GameObject to run on.
	/// Requests share no state besides the instance and AppSecret, so several calls can be in
	/// flight together. Each callback fires when its own request finishes, not in the order the
	/// calls were made.
	/// </summary>
	public class Connect : MonoBehaviour
	{
    /// <summary>
    /// Appended last to the string hashed for every Post* sign and never sent as a form field
    /// itself. The receiving side can only match a sign built with the same value, so changing it
    /// changes every sign this class produces.
    /// </summary>
    private string AppSecret = "YOUR_APP_SECRET";

    ///////////////////////////////////////////////////////////////////////////
    #region 싱글톤(B), 변수
    private Connect() { }

    /// <summary>
    /// Read from the N5_SERVER_URL environment variable on every access, so a change to the
    /// variable affects later requests. When the variable is unset, a fixed base address is used.
    /// Each endpoint path, such as /_auth.php, is appended directly and begins with its own slash.
    /// The Post* reporting calls use their own fixed addresses and ignore this value.
    /// </summary>
    static private string SERVER_URL => System.Environment.GetEnvironmentVariable("N5_SERVER_URL") ?? "https://api.example/game/hero";
    /// <summary>
    /// Holds the one component that Instance hands out. Because the field is typed Connect, the
    /// null check uses Unity's overloaded equality. A component whose GameObject has been destroyed
    /// therefore also compares as null, and the next access creates a fresh GameObject.
    /// </summary>
    private static Connect instance = null; // 싱글톤 영역
    /// <summary>
    /// Lock object used only by Instance, so the check-and-create step runs for one caller at a
    /// time.
    /// </summary>
    private static readonly object padlock = new object();

    /// <summary>
    /// Creates the component lazily on first access and returns the same one afterwards. The
    /// private constructor does not stop Unity from building the component through AddComponent,
    /// which is the only path here that makes an instance.
    /// </summary>
    public static Connect Instance
    {
      get
      {
        lock (padlock) // 스레드 간의 동시다발적인 접근을 차단
        {
          if (instance == null)
          {
            // The GameObject is named RalreVio and carries this component. Every coroutine below
            // runs on this object, so all pending requests depend on it staying alive.
            instance = new GameObject("RalreVio").AddComponent<Connect>();
          }
          return instance;
        }
      }
    }
    #endregion    

    ///////////////////////////////////////////////////////////////////////////
    #region quickAuth
    public void QuickAuth(string token, string uid, string productcode, string channel, System.Action<UserInfo> success, System.Action<Resp> failure)
    {
      // The private coroutine overload is chosen by the Action<string> callback type. The string
      // it passes is either the raw body or an ErrorResp JSON, so FromJson<Resp> can parse it in
      // both cases.
      StartCoroutine(QuickAuth(token, uid, productcode, channel, (status) =>
      {
        Debug.Log("Connect.cs > QuickAuth:" + status.ToString());

        // If the body is not valid Resp JSON, FromJson throws here. Because this lambda is invoked
        // inside the coroutine's try block, the exception is caught there, and the lambda runs a
        // second time with a state -1 error that then reaches failure.
        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        if (res.state == 0)
        {
          Debug.Log("Connect.cs > Resp.data:" + res.data.ToString());
          // Resp.data carries the user record as a nested JSON string, so it gets its own FromJson
          // pass into UserInfo. A parse error here takes the same route as the one above and ends
          // in failure with state -1.
          UserInfo data = JsonUtility.FromJson<UserInfo>(res.data);

          // An exception thrown by the caller's success handler also propagates into the
          // coroutine's catch. Failure is then called with state -1, so both handlers can run for
          // one request.
          success(data);
        }
        else
        {
          failure(res);
        }
      }));
    }
    #endregion
    ///////////////////////////////////////////////////////////////////////////
    #region doPost
    public void PostData(string appid, string area, string cpscid, string device, string deviceuuid, string dkey, string dtype, string dvalue, string from, string fun, string mixcode, string os, string osvers, long time, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Unlike the auth calls, success receives the whole Resp, because this service's data field
      // is not parsed further here.
      StartCoroutine(PostData(appid, area, cpscid, device, deviceuuid, dkey, dtype, dvalue, from, fun, mixcode, os, osvers, time, (status) =>
      {
        Debug.Log("Connect.cs > PostData:" + status.ToString());

        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        // State 0 is the only success value. A non-200 HTTP reply arrives with its status as
        // state, a caught exception arrives with -1, and any other nonzero state comes from the
        // service's own body.
        if (res.state == 0)
        {
          success(res);
        }
        else
        {
          failure(res);
        }
      }));
    }

    /// <summary>
    /// Takes exactly the same parameters as PostRoleLogon. The two differ only in the address their
    /// coroutines post to.
    /// </summary>
    public void PostRoleCreate(string account, string appid, string area, string cpscid, string device, string deviceuuid, string from, string fun, string mixcode, string ip, string os, string osvers, string playerid, string playerlevel, string role, long time, System.Action<Resp> success, System.Action<Resp> failure)
    {
      StartCoroutine(PostRoleCreate(account, appid, area, cpscid, device, deviceuuid, from, fun, mixcode, ip, os, osvers, playerid, playerlevel, role, time, (status) =>
      {
        Debug.Log("Connect.cs > PostRoleCreate:" + status.ToString());

        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        if (res.state == 0)
        {
          success(res);
        }
        else
        {
          failure(res);
        }
      }));
    }

    /// <summary>
    /// Same routing as PostRoleCreate: the whole Resp goes to success on state 0, and to failure
    /// otherwise.
    /// </summary>
    public void PostRoleLogon(string account, string appid, string area, string cpscid, string device, string deviceuuid, string from, string fun, string mixcode, string ip, string os, string osvers, string playerid, string playerlevel, string role, long time, System.Action<Resp> success, System.Action<Resp> failure)
    {
      StartCoroutine(PostRoleLogon(account, appid, area, cpscid, device, deviceuuid, from, fun, mixcode, ip, os, osvers, playerid, playerlevel, role, time, (status) =>
      {
        Debug.Log("Connect.cs > PostRoleLogon:" + status.ToString());

        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        if (res.state == 0)
        {
          success(res);
        }
        else
        {
          failure(res);
        }
      }));
    }

    /// <summary>
    /// The amount, fee, lastamount and prevamount values are passed as strings and hashed exactly
    /// as given. The sign therefore covers the caller's own formatting of these numbers, and the
    /// same text must be sent.
    /// </summary>
    public void PostPay(string account, string amount, string appid, string area, string cpscid, string device, string deviceuuid, string fee, string from, string fun, string mixcode, string ip, string lastamount, string os, string osvers, string playerid, string playerlevel, string prevamount, long time, string transid, System.Action<Resp> success, System.Action<Resp> failure)
    {
      StartCoroutine(PostPay(account, amount, appid, area, cpscid, device, deviceuuid, fee, from, fun, mixcode, ip, lastamount, os, osvers, playerid, playerlevel, prevamount, time, transid, (status) =>
      {
        Debug.Log("Connect.cs > PostPay:" + status.ToString());

        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        if (res.state == 0)
        {
          success(res);
        }
        else
        {
          failure(res);
        }
      }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region authUser
    public void AuthUser(string appvers, string device, string deviceuuid, string fun, string mixcode, string os, string osvers, long time, string token, System.Action<UserInfo> success, System.Action<Resp> failure)
    {
      // Same result handling as QuickAuth. On state 0, Resp.data gets a second parse into
      // UserInfo, and that record is what success receives.
      StartCoroutine(AuthUser(appvers, device, deviceuuid, fun, mixcode, os, osvers, time, token, (status) =>
      {
        Debug.Log("Connect.cs > AuthUser:" + status.ToString());

        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        if (res.state == 0)
        {
          Debug.Log("Connect.cs > Resp.data:" + res.data.ToString());
          UserInfo data = JsonUtility.FromJson<UserInfo>(res.data);

          success(data);
        }
        else
        {
          failure(res);
        }
      }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region selectUser
    public void SelectUser(string userIdx, System.Action<UserInfo> success, System.Action<Resp> failure)
    {
      // Parses Resp.data into UserInfo like AuthUser does, but without logging data before the
      // nested parse.
      StartCoroutine(SelectUser(userIdx,
          (status) =>
          {
            Debug.Log("Connect.cs 1> SelectUser : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              UserInfo data = JsonUtility.FromJson<UserInfo>(res.data);

              success(data);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region updateUser
    public void UpdateUser(string userIdx, Dictionary<string, string> dic, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // No logging here. Success gets the raw Resp, and the caller reads any server answer from
      // its fields.
      StartCoroutine(UpdateUser(userIdx, dic, (status) =>
      {
        Resp res = JsonUtility.FromJson<Resp>(status.ToString());
        if (res.state == 0)
        {
          success(res);
        }
        else
        {
          failure(res);
        }
      }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region deleteUser
    public void DeleteUser(string userIdx, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Success and failure both receive the parsed Resp. The outcome rests only on its state
      // field.
      StartCoroutine(DeleteUser(userIdx,
          (status) =>
          {
            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region GetProductInfo
    public void GetProductInfo(System.Action<ProductInfo[]> success, System.Action<Resp> failure)
    {
      // Takes no arguments, and its coroutine posts an empty form. The result is an array parsed
      // out of Resp.data.
      StartCoroutine(GetProductInfo(
          (status) =>
          {
            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              try
              {
                // Resp.data is handed to JsonHelper.FromJson to produce the ProductInfo array. Any
                // exception it throws is caught just below, so it does not reach the coroutine's
                // catch.
                ProductInfo[] data = JsonHelper.FromJson<ProductInfo>(res.data.ToString());
                success(data);
              }
              catch (System.Exception e)
              {
                Debug.Log("Connect.cs > GetProductInfo() > error : " + e.Message.ToString());
                // After a parse error, failure receives the original res, whose state is still 0.
                // Failure handlers therefore cannot assume a nonzero state, and the exception text
                // appears only in the log.
                failure(res);
              }
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region purchaseItem
    public void PurchaseItem(string userIdx, string productDesc, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Sends the user index and the product description. Success receives the Resp as returned.
      StartCoroutine(PurchaseItem(userIdx, productDesc,
          (status) =>
          {
            Debug.Log("Connect.cs > PurchaseItem : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region UseCoupon
    public void UseCoupon(string userIdx, string couponNo, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Redeems a coupon number for a given user. Any nonzero state, whether from the server or
      // from the HTTP layer, goes to failure.
      StartCoroutine(UseCoupon(userIdx, couponNo,
          (status) =>
          {
            Debug.Log("Connect.cs > UseCoupon : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region CheckCoupon
    public void CheckCoupon(string couponNo, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // The only coupon call without a user index; its coroutine sends just CouponNo.
      StartCoroutine(CheckCoupon(couponNo,
          (status) =>
          {
            Debug.Log("Connect.cs > CheckCoupon : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region UpdateShareReward
    public void UpdateShareReward(string userIdx, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Sends only the user index. The reply is passed through unchanged as Resp.
      StartCoroutine(UpdateShareReward(userIdx,
          (status) =>
          {
            Debug.Log("Connect.cs > UpdateShareReward : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region UpdateRanking
    public void UpdateRanking(string userIdx, string level, string stage, string att, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Sends level, stage and att as the Level, Stage and Att fields, in that order. The three
      // values are passed on as given.
      StartCoroutine(UpdateRanking(userIdx, level, stage, att,
          (status) =>
          {
            Debug.Log("Connect.cs > UpdateRanking : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region SelectRankingLevel
    public void SelectRankingLevel(string userIdx, System.Action<RankingInfo[]> success, System.Action<Resp> failure)
    {
      // The three SelectRanking* wrappers are identical apart from the coroutine they start, which
      // fixes RankType. Each one parses Resp.data into RankingInfo[] with RankHelper.
      StartCoroutine(SelectRankingLevel(userIdx,
          (status) =>
          {
            Debug.Log("Connect.cs > SelectRankingLevel : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              try
              {
                // A RankHelper exception is caught locally. The original res, still carrying state
                // 0, then goes to failure.
                RankingInfo[] data = RankHelper.FromJson<RankingInfo>(res.data.ToString());
                success(data);
              }
              catch (System.Exception e)
              {
                Debug.Log("Connect.cs > SelectRankingLevel() > error : " + e.Message.ToString());
                failure(res);
              }
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region SelectRankingStage
    public void SelectRankingStage(string userIdx, System.Action<RankingInfo[]> success, System.Action<Resp> failure)
    {
      // Same routing as SelectRankingLevel. Its coroutine posts RankType 1.
      StartCoroutine(SelectRankingStage(userIdx,
          (status) =>
          {
            Debug.Log("Connect.cs > SelectRankingStage : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              try
              {
                RankingInfo[] data = RankHelper.FromJson<RankingInfo>(res.data.ToString());
                success(data);
              }
              catch (System.Exception e)
              {
                Debug.Log("Connect.cs > SelectRankingStage() > error : " + e.Message.ToString());
                failure(res);
              }
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region SelectRankingAttack
    public void SelectRankingAttack(string userIdx, System.Action<RankingInfo[]> success, System.Action<Resp> failure)
    {
      // Same routing as SelectRankingLevel. Its coroutine posts RankType 2.
      StartCoroutine(SelectRankingAttack(userIdx,
          (status) =>
          {
            Debug.Log("Connect.cs > SelectRankingAttack : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              try
              {
                RankingInfo[] data = RankHelper.FromJson<RankingInfo>(res.data.ToString());
                success(data);
              }
              catch (System.Exception e)
              {
                Debug.Log("Connect.cs > SelectRankingAttack() > error : " + e.Message.ToString());
                failure(res);
              }
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region UpdateAchievement
    public void UpdateAchievement(string userIdx, string stage, string level, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Takes stage before level, the reverse of UpdateRanking's parameter order, so positional
      // callers must match this signature.
      StartCoroutine(UpdateAchievement(userIdx, stage, level,
          (status) =>
          {
            Debug.Log("Connect.cs > UpdateAchievement : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region UpdateNick
    public void UpdateNick(string userIdx, string nickName, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // The nickname is posted as given. A state other than 0 sends the Resp to failure.
      StartCoroutine(UpdateNick(userIdx, nickName,
          (status) =>
          {
            Debug.Log("Connect.cs > UpdateNick : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region SelectNotice
    public void SelectNotice(System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Success gets the Resp with the notice payload left unparsed in Resp.data.
      StartCoroutine(SelectNotice(
          (status) =>
          {
            Debug.Log("Connect.cs > SelectNotice : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region IsTester
    public void IsTester(System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Its coroutine sends no form fields. The answer is whatever the server puts in Resp.
      StartCoroutine(IsTester(
          (status) =>
          {
            Debug.Log("Connect.cs > IsTester : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region SelectSetting
    public void SelectSetting(System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Like SelectNotice, the settings payload stays as a string in Resp.data for the caller to
      // parse.
      StartCoroutine(SelectSetting(
          (status) =>
          {
            Debug.Log("Connect.cs > SelectSetting : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////
    #region UpdateTutorialStep
    public void UpdateTutorialStep(string userIdx, string value, System.Action<Resp> success, System.Action<Resp> failure)
    {
      // Posts the user index and a step value, both as strings. The Resp is routed on state alone.
      StartCoroutine(UpdateTutorialStep(userIdx, value,
          (status) =>
          {
            Debug.Log("Connect.cs > UpdateTutorialStep : " + status.ToString());

            Resp res = JsonUtility.FromJson<Resp>(status.ToString());
            if (res.state == 0)
            {
              success(res);
            }
            else
            {
              failure(res);
            }
          }));
    }
    #endregion

    // A failure answer in Resp's JSON, its message escaped
    static string ErrorResp(int state, string message)
    {
      // Every coroutine uses this, so failures travel the same parsing path as real bodies. For
      // example, a 404 reply becomes JSON with state 404 and a "network error!(...)" message. The
      // wrapper parses that JSON and sends it to failure, because 404 is not 0.
      return JsonUtility.ToJson(new Resp { state = state, message = message, remark = "", data = "" });
    }

    // SDK인증
    private string Md5Sum(string strToEncrypt)
    {
      System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
      // Hashes the UTF-8 bytes of the joined string, so the receiving side must hash the same byte
      // sequence. Non-ASCII characters contribute multi-byte sequences.
      byte[] bytes = ue.GetBytes(strToEncrypt);

      // hash bytes
      System.Security.Cryptography.MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
      // ComputeHash returns 16 bytes for any input length, including a very long joined string.
      byte[] hashBytes = md5.ComputeHash(bytes);

      // Convert the hashed bytes to a string (base 16)
      string hashString = "";

      for (int i = 0; i < hashBytes.Length; i++)
      {
        // Each byte becomes lowercase hex, and PadLeft restores a dropped leading zero. For
        // example, byte 10 gives "a" and then "0a", while byte 255 gives "ff", so 16 bytes always
        // yield 32 characters.
        hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
      }
      return hashString.PadLeft(32, '0').ToLower();
    }

    // QuickAuth 인증
    IEnumerator QuickAuth(string token, string uid, string productcode, string channel, System.Action<string> callback)
    {

      // Forwards the SDK token, uid, productcode and channel to the game server without a sign.
      // Its reply is expected to carry a user record in Resp.data.
      string url = SERVER_URL + "/_auth_quicksdk.php";

      // The Uri constructor throws on a malformed address before the try block is reached, so in
      // that case neither callback is called.
      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("token", token);
      request.AddField("uid", uid);
      request.AddField("productcode", productcode);
      request.AddField("channel", channel);

      // Start the HTTP request
      request.Send();
      // Send queues the request. Yielding on StartCoroutine(request) treats the request as an
      // IEnumerator and resumes this coroutine only once it has finished, so Response is read only
      // afterwards.
      yield return StartCoroutine(request);

      try
      {
        // Only status 200 passes the body through untouched. Any other status becomes an ErrorResp
        // carrying that status as state; a 500, for example, reaches failure with state 500.
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        // Anything thrown while reading Response, such as when it is null, or thrown by the
        // callback chain itself, is reported as state -1 with the exception message.
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 유저 정보 쌓기
    IEnumerator PostData(string appid, string area, string cpscid, string device, string deviceuuid, string dkey, string dtype, string dvalue, string from, string fun, string mixcode, string os, string osvers, long time, System.Action<string> callback)
    {

      // The reporting calls post to fixed addresses that N5_SERVER_URL does not affect.
      string url = "https://oapi.example/OAuth1/Game/PostData";

      // The sign input is every field value in alphabetical order of field name, joined with no
      // separator, followed by AppSecret. String concatenation writes time as decimal digits, so
      // time 123 adds "123" before AppSecret.
      string sign = Md5Sum(appid + area + cpscid + device + deviceuuid + dkey + dtype + dvalue + from + fun + mixcode + os + osvers + time + AppSecret);

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("appid", appid);
      request.AddField("area", area);
      request.AddField("cpscid", cpscid);
      request.AddField("device", device);
      request.AddField("deviceuuid", deviceuuid);
      request.AddField("dkey", dkey);
      request.AddField("dtype", dtype);
      request.AddField("dvalue", dvalue);
      request.AddField("from", from);
      request.AddField("fun", fun); //key값
      request.AddField("mixcode", mixcode);
      request.AddField("os", os);
      request.AddField("osvers", osvers);
      // Sent as the same decimal text that went into the sign. The receiving side can only rebuild
      // the sign if both use the same digits.
      request.AddField("time", time.ToString());
      // Added last. Its value depends on every other field above, so any field change needs a
      // matching change in the sign expression.
      request.AddField("sign", sign);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 역할생성 데이터 전송
    IEnumerator PostRoleCreate(string account, string appid, string area, string cpscid, string device, string deviceuuid, string from, string fun, string mixcode, string ip, string os, string osvers, string playerid, string playerlevel, string role, long time, System.Action<string> callback)
    {

      // Posts a role creation record to the reporting service's fixed address.
      string url = "https://oapi.example/OAuth1/Game/PostRoleCreate";

      // The hash puts ip before mixcode, following alphabetical order. The form fields below add
      // mixcode first, but only the hash order affects the sign.
      string sign = Md5Sum(account + appid + area + cpscid + device + deviceuuid + from + fun + ip + mixcode + os + osvers + playerid + playerlevel + role + time + AppSecret);

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("account", account);
      request.AddField("appid", appid);
      request.AddField("area", area);
      request.AddField("cpscid", cpscid);
      request.AddField("device", device);
      request.AddField("deviceuuid", deviceuuid);
      request.AddField("from", from);
      request.AddField("fun", fun);
      request.AddField("mixcode", mixcode);
      request.AddField("ip", ip);
      request.AddField("os", os);
      request.AddField("osvers", osvers);
      request.AddField("playerid", playerid);
      request.AddField("playerlevel", playerlevel);
      request.AddField("role", role);
      request.AddField("time", time.ToString());
      request.AddField("sign", sign);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 역할연결 데이터 전송
    IEnumerator PostRoleLogon(string account, string appid, string area, string cpscid, string device, string deviceuuid, string from, string fun, string mixcode, string ip, string os, string osvers, string playerid, string playerlevel, string role, long time, System.Action<string> callback)
    {

      // Same fields and sign recipe as PostRoleCreate; only this address differs.
      string url = "https://oapi.example/OAuth1/Game/PostRoleLogon";

      // Given equal argument values, this produces exactly the same sign string as PostRoleCreate,
      // since the joined input is identical.
      string sign = Md5Sum(account + appid + area + cpscid + device + deviceuuid + from + fun + ip + mixcode + os + osvers + playerid + playerlevel + role + time + AppSecret);

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("account", account);
      request.AddField("appid", appid);
      request.AddField("area", area);
      request.AddField("cpscid", cpscid);
      request.AddField("device", device);
      request.AddField("deviceuuid", deviceuuid);
      request.AddField("from", from);
      request.AddField("fun", fun);
      request.AddField("mixcode", mixcode);
      request.AddField("ip", ip);
      request.AddField("os", os);
      request.AddField("osvers", osvers);
      request.AddField("playerid", playerid);
      request.AddField("playerlevel", playerlevel);
      request.AddField("role", role);
      request.AddField("time", time.ToString());
      request.AddField("sign", sign);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 유저 과금 데이터 전송
    IEnumerator PostPay(string account, string amount, string appid, string area, string cpscid, string device, string deviceuuid, string fee, string from, string fun, string mixcode, string ip, string lastamount, string os, string osvers, string playerid, string playerlevel, string prevamount, long time, string transid, System.Action<string> callback)
    {

      // Posts a payment record to the reporting service's fixed address.
      string url = "https://oapi.example/OAuth1/Game/PostPay";

      // Twenty values precede AppSecret, from account through transid. Alphabetical order places
      // time between prevamount and transid, and lastamount between ip and mixcode.
      string sign = Md5Sum(account + amount + appid + area + cpscid + device + deviceuuid + fee + from + fun + ip + lastamount + mixcode + os + osvers + playerid + playerlevel + prevamount + time + transid + AppSecret);

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("account", account);
      request.AddField("amount", amount);
      request.AddField("appid", appid);
      request.AddField("area", area);
      request.AddField("cpscid", cpscid);
      request.AddField("device", device);
      request.AddField("deviceuuid", deviceuuid);
      request.AddField("fee", fee);
      request.AddField("from", from);
      request.AddField("fun", fun);
      request.AddField("mixcode", mixcode);
      request.AddField("ip", ip);
      request.AddField("os", os);
      request.AddField("osvers", osvers);
      request.AddField("playerid", playerid);
      request.AddField("playerlevel", playerlevel);
      request.AddField("prevamount", prevamount);
      // Convert.ToInt64 of a long returns the same value, so this text equals time.ToString() and
      // matches the digits hashed into the sign.
      request.AddField("time", System.Convert.ToInt64(time).ToString());
      request.AddField("transid", transid);
      request.AddField("sign", sign);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }


    // 유저 인증
    IEnumerator AuthUser(string appvers, string device, string deviceuuid, string fun, string mixcode, string os, string osvers, long time, string token, System.Action<string> callback)
    {

      // Posts device, version and session fields together with the token to the game server's auth
      // endpoint. No sign is computed for this request.
      string url = SERVER_URL + "/_auth.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("appvers", appvers); //버전
      request.AddField("device", device); //고유값
      request.AddField("deviceuuid", deviceuuid); //고유ID
      request.AddField("fun", fun); //키값
      request.AddField("mixcode", mixcode); //난수
      request.AddField("os", os);
      request.AddField("osvers", osvers); //버전
      // Time is sent as plain decimal text, like the reporting calls.
      request.AddField("time", time.ToString());
      request.AddField("token", token);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 유저 선택
    IEnumerator SelectUser(string userIdx, System.Action<string> callback)
    {

      // Fetches one user record by index from the game server.
      string url = SERVER_URL + "/_selectUser.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      // Sent under the field name UserIdx, the capitalized name that every user-scoped call here
      // uses.
      request.AddField("UserIdx", userIdx);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 유저 갱신
    IEnumerator UpdateUser(string userIdx, Dictionary<string, string> dic, System.Action<string> callback)
    {

      // Posts the user index plus caller-chosen fields to the update endpoint.
      string url = SERVER_URL + "/_updateUser.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);

      // Each dictionary entry becomes one extra form field after UserIdx, in the dictionary's
      // enumeration order. A null dic throws in this loop, before the request is sent and outside
      // the try, so neither callback runs.
      foreach (KeyValuePair<string, string> pair in dic)
      {
        request.AddField(pair.Key, pair.Value);

        // Writes each pair through System.Console rather than Debug.Log, so these lines do not go
        // through Unity's Debug logging.
        System.Console.WriteLine("{0}, {1}", pair.Key, pair.Value);
      }

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 유저 삭제
    IEnumerator DeleteUser(string userIdx, System.Action<string> callback)
    {

      // Posts a delete request carrying only the user index.
      string url = SERVER_URL + "/_deleteUser.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 상품 정보
    IEnumerator GetProductInfo(System.Action<string> callback)
    {

      // Posts with no form fields at all. The server's reply decides the product list.
      string url = SERVER_URL + "/_selectProductInfo.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 상품 구입
    IEnumerator PurchaseItem(string userIdx, string productDesc, System.Action<string> callback)
    {

      // Posts a purchase for one user to the game server.
      string url = SERVER_URL + "/_purchase.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);
      // productDesc is sent as given. Its format is whatever the caller and server agree on.
      request.AddField("productDesc", productDesc);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 쿠폰 사용
    IEnumerator UseCoupon(string userIdx, string couponNo, System.Action<string> callback)
    {

      // Posts a coupon redemption for one user.
      string url = SERVER_URL + "/_useCoupon.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);
      // The coupon number goes under the CouponNo field, the same field name CheckCoupon uses.
      request.AddField("CouponNo", couponNo);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 쿠폰 확인
    IEnumerator CheckCoupon(string couponNo, System.Action<string> callback)
    {

      // Checks a coupon number without any user index.
      string url = SERVER_URL + "/_checkCoupon.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("CouponNo", couponNo);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 보상 사용
    IEnumerator UpdateShareReward(string userIdx, System.Action<string> callback)
    {

      // Posts only the user index to the share reward endpoint.
      string url = SERVER_URL + "/_updateShareReward.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 리더보드 갱신
    IEnumerator UpdateRanking(string userIdx, string level, string stage, string att, System.Action<string> callback)
    {

      // Posts leaderboard values for one user.
      string url = SERVER_URL + "/_updateRanking.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);
      // Level, Stage and Att are sent under capitalized field names, in that order.
      request.AddField("Level", level);
      request.AddField("Stage", stage);
      request.AddField("Att", att);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 리더보드 가져오기 (RankType : 0(레벨)), 1(스테이지), 2(어택))
    IEnumerator SelectRankingLevel(string userIdx, System.Action<string> callback)
    {

      // All three ranking coroutines post to this one endpoint and differ only in the RankType
      // value. UserIdx is sent with every type.
      string url = SERVER_URL + "/_selectRanking.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx); // 유저Idx
      request.AddField("RankType", "0"); // 0 : 레벨 순위

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    /// <summary>
    /// Matches SelectRankingLevel line for line except for its RankType. Any change to the request
    /// or error handling has to be repeated in all three.
    /// </summary>
    IEnumerator SelectRankingStage(string userIdx, System.Action<string> callback)
    {

      string url = SERVER_URL + "/_selectRanking.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx); // 유저Idx
      request.AddField("RankType", "1"); // 1 : 스테이지 순위

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    /// <summary>
    /// Same as the other two ranking coroutines, with RankType 2. Its result is parsed by the
    /// SelectRankingAttack wrapper through RankHelper.
    /// </summary>
    IEnumerator SelectRankingAttack(string userIdx, System.Action<string> callback)
    {

      string url = SERVER_URL + "/_selectRanking.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx); // 유저Idx
      request.AddField("RankType", "2"); // 2 : 어택 순위

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 업적 갱신
    IEnumerator UpdateAchievement(string userIdx, string stage, string level, System.Action<string> callback)
    {

      // Posts achievement progress for one user.
      string url = SERVER_URL + "/_updateAchievement.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);
      // Stage is added before Level here, the reverse of UpdateRanking's field order.
      request.AddField("Stage", stage);
      request.AddField("Level", level);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 닉네임 저장
    IEnumerator UpdateNick(string userIdx, string nickName, System.Action<string> callback)
    {

      // Saves a nickname for one user. The name text is posted without any change.
      string url = SERVER_URL + "/_updateNickName.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx); // 유저Idx
      request.AddField("NickName", nickName); // 저장할 닉네임

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 공지사항
    IEnumerator SelectNotice(System.Action<string> callback)
    {
      // Posts an empty form. The notice content comes back inside Resp.data.
      string url = SERVER_URL + "/_selectNotice.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 테스트 대상자 체크
    IEnumerator IsTester(System.Action<string> callback)
    {
      // Posts an empty form. The wrapper passes the reply through as Resp.
      string url = SERVER_URL + "/_isTester.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    // 설정 가져오기
    IEnumerator SelectSetting(System.Action<string> callback)
    {

      // Posts an empty form to the settings endpoint. The result is handled the same way as
      // SelectNotice.
      string url = SERVER_URL + "/_selectSetting.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }

    //튜토리얼
    IEnumerator UpdateTutorialStep(string userIdx, string value, System.Action<string> callback)
    {

      // Posts a tutorial step for one user.
      string url = SERVER_URL + "/_updateTutorialStep.php";

      var request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post);

      request.AddField("UserIdx", userIdx);
      // The step goes under the Value field as the caller's string, with no range check here.
      request.AddField("Value", value);

      // Start the HTTP request
      request.Send();
      yield return StartCoroutine(request);

      try
      {
        // As in every coroutine, only 200 forwards the body. Every other status turns into a
        // failure carrying that status as state.
        if (request.Response.StatusCode == 200)
        {
          callback(request.Response.DataAsText);
        }
        else
        {
          callback(ErrorResp(request.Response.StatusCode, "network error!(" + request.Response.Message + ")"));
        }
      }
      catch (System.Exception e)
      {
        callback(ErrorResp(-1, e.Message));
      }
    }
  }
}
