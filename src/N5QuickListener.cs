/*
 * Connects the game to the QuickSDK library. Public methods build request objects and pass them to
 * QuickSDK.getInstance(), and the overridden callbacks receive the SDK's results. Login,
 * switch-account, logout, payment and exit results are forwarded to N5ChannelInterface.Static.
 * Init results are ignored and share results are only logged. The live instance is published in
 * Static from Awake and cleared in OnDestroy.
 */
using System.Collections;
using System.Security.Cryptography;
using StuckPixel;
using quicksdk;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class N5QuickListener : QuickSDKListener
{
    /// <summary>
    /// Set in Awake and reset to null in OnDestroy, so callers must check it once this object may
    /// be gone.
    /// </summary>
    public static N5QuickListener Static = null;


    void showLog(string title, string message)
    {
        Debug.Log("title: " + title + ", message: " + message);
    }
	
    // Use this for initialization
    void Start ()
    {
	}

    private void Awake()
    {
        // If two instances exist, the one awakened last wins, and destroying either one clears the
        // field.
        Static = this;        
    }
	
    private void OnDestroy()
    {
        Static = null;
    }

	
    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            
        }
    }

    //----------主要接口----------
    public void onLogin()
    {
        QuickSDK.getInstance().login();
    }

    public void onLogout()
    {
        QuickSDK.getInstance().logout();
    }

    public void onWeiboShare()
    {
        // The share payload is a fixed four-entry table; the same table goes to all three share
        // calls.
        Hashtable ht = new Hashtable();
        ht.Add("A", "1");
        ht.Add("B", "2");
        ht.Add("C", "3");
        ht.Add("D", "4");
        QuickSDK.getInstance().weiboShare(ht);
    }

    public void onWxShare()
    {
        Hashtable ht = new Hashtable();
        ht.Add("A", "1");
        ht.Add("B", "2");
        ht.Add("C", "3");
        ht.Add("D", "4");
        // The false here, against true in onWxShareFriendCircle, is the only difference between
        // the two WeChat shares.
        QuickSDK.getInstance().wxShare(ht, false);
    }

    public void onWxShareFriendCircle()
    {
        Hashtable ht = new Hashtable();
        ht.Add("A", "1");
        ht.Add("B", "2");
        ht.Add("C", "3");
        ht.Add("D", "4");
        QuickSDK.getInstance().wxShare(ht, true);
    }
    
    /// <summary>
    /// Builds a payment request for one unit of the given product. The count is fixed at 1,
    /// extrasParams carries the product id and cpOrderID is the caller's order id. The role sent
    /// with it takes its server fields and creation time from the arguments, and its other fields
    /// are fixed strings.
    /// </summary>
    public void onPay(string productId, string productName, string productDesc, 
        int amount, double price, string orderId, string serverId, string serverName, string createTime)
    {
        OrderInfo order = new OrderInfo();
        order.goodsID = productId;
        order.goodsName = productName;
        order.goodsDesc = productDesc;
        order.quantifier = "个";
        order.extrasParams = productId;
        order.count = 1;
        order.amount = amount;
        order.price = price;
        order.callbackUrl = "http://203.0.113.10/game/hero/_cb_quicksdk.php";
        order.cpOrderID = orderId;

        GameRoleInfo gameRoleInfo = new GameRoleInfo();
        gameRoleInfo.gameRoleBalance = "RENTERIA_gameRoleBalance";
        gameRoleInfo.gameRoleID = "RENTERIA_gameRoleID";
        gameRoleInfo.gameRoleLevel = "1";
        gameRoleInfo.gameRoleName = "RENTERIA_gameRoleName";
        gameRoleInfo.partyName = "RENTERIA_partyName";
        gameRoleInfo.serverID = serverId;
        gameRoleInfo.serverName = serverName;
        gameRoleInfo.vipLevel = "1";
        gameRoleInfo.roleCreateTime = createTime;
        // The outcome is not returned here; it arrives through the onPaySuccess, onPayCancel or
        // onPayFailed overrides below.
        QuickSDK.getInstance().pay(order, gameRoleInfo);
    }
    
    /// <summary>
    /// This parameterless overload sends a payment with fixed values: count 10, amount 1, price 0.1
    /// and an empty callbackUrl.
    /// </summary>
    public void onPay()
    {
        OrderInfo order = new OrderInfo();
        order.goodsID = "1";
        order.goodsName = "勾玉";
        order.goodsDesc = "10个勾玉";
        order.quantifier = "个";
        order.extrasParams = "extparma";
        order.count = 10;
        order.amount = 1;
        order.price = 0.1f;
        order.callbackUrl = "";
        order.cpOrderID = "cporderidzzw";
		
        GameRoleInfo gameRoleInfo = new GameRoleInfo();
        gameRoleInfo.gameRoleBalance = "0";
        gameRoleInfo.gameRoleID = "000001";
        gameRoleInfo.gameRoleLevel = "1";
        gameRoleInfo.gameRoleName = "钱多多";
        gameRoleInfo.partyName = "同济会";
        gameRoleInfo.serverID = "1";
        gameRoleInfo.serverName = "火星服务器";
        gameRoleInfo.vipLevel = "1";
        gameRoleInfo.roleCreateTime = "roleCreateTime";
        QuickSDK.getInstance().pay(order, gameRoleInfo);
    }

    /// <summary>
    /// Reports role creation with a fully filled, fixed role record; onEnterGame and
    /// onUpdateRoleInfo send the same values.
    /// </summary>
    public void onCreatRole()
    {
        GameRoleInfo gameRoleInfo = new GameRoleInfo();
        gameRoleInfo.gameRoleBalance = "0";
        gameRoleInfo.gameRoleID = "000001";
        gameRoleInfo.gameRoleLevel = "1";
        gameRoleInfo.gameRoleName = "钱多多";
        gameRoleInfo.partyName = "同济会";
        gameRoleInfo.serverID = "1";
        gameRoleInfo.serverName = "火星服务器";
        gameRoleInfo.vipLevel = "1";
        gameRoleInfo.roleCreateTime = "roleCreateTime";
        gameRoleInfo.gameRoleGender = "男";
        gameRoleInfo.gameRolePower = "38";
        gameRoleInfo.partyId = "1100";
        gameRoleInfo.professionId = "11";
        gameRoleInfo.profession = "法师";
        gameRoleInfo.partyRoleId = "1";
        gameRoleInfo.partyRoleName = "帮主";
        gameRoleInfo.friendlist = "无";
        QuickSDK.getInstance().createRole(gameRoleInfo);
    }
    
    public void onEnterGame()
    {
        GameRoleInfo gameRoleInfo = new GameRoleInfo();
        gameRoleInfo.gameRoleBalance = "0";
        gameRoleInfo.gameRoleID = "000001";
        gameRoleInfo.gameRoleLevel = "1";
        gameRoleInfo.gameRoleName = "钱多多";
        gameRoleInfo.partyName = "同济会";
        gameRoleInfo.serverID = "1";
        gameRoleInfo.serverName = "火星服务器";
        gameRoleInfo.vipLevel = "1";
        gameRoleInfo.roleCreateTime = "roleCreateTime";
        gameRoleInfo.gameRoleGender = "男";
        gameRoleInfo.gameRolePower = "38";
        gameRoleInfo.partyId = "1100";
        gameRoleInfo.professionId = "11";
        gameRoleInfo.profession = "法师";
        gameRoleInfo.partyRoleId = "1";
        gameRoleInfo.partyRoleName = "帮主";
        gameRoleInfo.friendlist = "无";
        QuickSDK.getInstance().enterGame(gameRoleInfo);
		
        // The role is reported to the SDK before the scene change, and the scene is loaded by name
        // with Application.LoadLevel.
        UnityEngine.Application.LoadLevel ("scene4");
    }

    public void onUpdateRoleInfo()
    {
        GameRoleInfo gameRoleInfo = new GameRoleInfo();
        gameRoleInfo.gameRoleBalance = "0";
        gameRoleInfo.gameRoleID = "000001";
        gameRoleInfo.gameRoleLevel = "1";
        gameRoleInfo.gameRoleName = "钱多多";
        gameRoleInfo.partyName = "同济会";
        gameRoleInfo.serverID = "1";
        gameRoleInfo.serverName = "火星服务器";
        gameRoleInfo.vipLevel = "1";
        gameRoleInfo.roleCreateTime = "roleCreateTime";
        gameRoleInfo.gameRoleGender = "男";
        gameRoleInfo.gameRolePower = "38";
        gameRoleInfo.partyId = "1100";
        gameRoleInfo.professionId = "11";
        gameRoleInfo.profession = "法师";
        gameRoleInfo.partyRoleId = "1";
        gameRoleInfo.partyRoleName = "帮主";
        gameRoleInfo.friendlist = "无";
        QuickSDK.getInstance().updateRole(gameRoleInfo);
    }
    
    public void onNext()
    {
        UnityEngine.Application.LoadLevel ("scene3");
    }
    

    /// <summary>
    /// When the channel provides its own exit dialog, exit is handed to the SDK; otherwise the call
    /// only logs a warning.
    /// </summary>
    public void onExit ()
    {
        if (QuickSDK.getInstance ().isChannelHasExitDialog ()) {
            QuickSDK.getInstance ().exit ();
        } else {
            Debug.LogWarning ("OnExit");
        }
    }

    public void onExitCancel ()
    {
        Debug.LogWarning ("onExitCancel");
    }

    public void onExitConfirm ()
    {
        Debug.LogWarning ("OnExit");
        // Unlike onExit, this calls the SDK's exit without checking isChannelHasExitDialog.
        QuickSDK.getInstance ().exit ();
    }

    public void onShowToolbar ()
    {
        // The toolbar is always placed bottom-left.
        QuickSDK.getInstance ().showToolBar (ToolbarPlace.TOOLBAR_BOTTOM_LEFT);
    }

    public void onHideToolbar ()
    {
        QuickSDK.getInstance ().hideToolBar ();
    }

    public void onEnterUserCenter ()
    {
        QuickSDK.getInstance ().callFunction (FuncType.FUNCTION_ENTERUSERCENTER);
    }

    public void onEnterBBS ()
    {
        QuickSDK.getInstance ().callFunction (FuncType.FUNCTION_ENTERBBS);
    }

    public void onEnterCustomer ()
    {
        QuickSDK.getInstance ().callFunction (FuncType.FUNCTION_ENTERCUSTOMER);
    }

    public void onUserId ()
    {
        // The userId, channelType, function-support and config lookups below only write their
        // answer to the log through showLog and return nothing.
        string userId = QuickSDK.getInstance ().userId ();
        showLog ("userId", userId);
    }

    public void onChannelType ()
    {
        int channelType = QuickSDK.getInstance ().channelType ();
        showLog ("channelType", "" + channelType);
    }

    public void onFuctionSupport (int type)
    {
        // The int is cast straight to FuncType, so callers pass the enum's numeric value.
        bool fuctionSupport = QuickSDK.getInstance ().isFunctionSupported ((FuncType)type);
        showLog ("fuctionSupport", fuctionSupport ? "yes" : "no");
    }

    public void onGetConfigValue (string key)
    {
        string value = QuickSDK.getInstance ().getConfigValue (key);
        showLog ("onGetConfigValue", key + ": " + value);
    }

    public void onOk ()
    {
    }

    public void onPauseGame ()
    {
        // A timeScale of 0 zeroes Time.deltaTime, while N5SceneManager's fades use real time and
        // keep running. onResumeGame restores 1 but does not call the SDK.
        Time.timeScale = 0;
        QuickSDK.getInstance ().callFunction (FuncType.FUNCTION_ONPAUSEGAME);
    }

    public void onResumeGame ()
    {
        Time.timeScale = 1;
    }
	
    //----------回调接口----------

    public override void onInitSuccess ()
    {
    }
	
    public override void onInitFailed (ErrorMsg errMsg)
    {
    }

    public override void onLoginSuccess(UserInfo userInfo)
    {
        // Each result callback below passes the SDK object unchanged to N5ChannelInterface.Static,
        // which must be set when the SDK calls back.
        N5ChannelInterface.Static.OnLoginSuccess_QUICK(userInfo);
    }
	
    public override void onSwitchAccountSuccess(UserInfo userInfo)
    {
        N5ChannelInterface.Static.OnSwitchAccountSuccess_QUICK(userInfo);
    }

    public override void onLoginFailed(ErrorMsg errMsg)
    {
        N5ChannelInterface.Static.OnLoginFailed_QUICK(errMsg);
    }

    public override void onLogoutSuccess()
    {
        N5ChannelInterface.Static.OnLogoutSuccess_QUICK();
    }
    
    public override void onPaySuccess (PayResult payResult)
    {
        N5ChannelInterface.Static.OnPaySuccess_QUICK(payResult);
    }
    
    public override void onPayCancel (PayResult payResult)
    {
        N5ChannelInterface.Static.OnPayCancel_QUICK(payResult);
    }
    
    public override void onPayFailed (PayResult payResult)
    {
        N5ChannelInterface.Static.OnPayFailed_QUICK(payResult);
    }
    
    public override void onExitSuccess ()
    {
        N5ChannelInterface.Static.OnExitSuccess_QUICK();
    }

    public override void onShareSuccess()
    {
        showLog("onShareSuccess","msg: ");
    }
    
    public override void onShareCancel()
    {
        showLog("onShareCancel","msg: ");
    }
    
    public override void onShareFiled(ErrorMsg errMsg)
    {
        // Share results are only logged; a failure includes the SDK's error text.
        showLog("onShareFiled","msg: " + errMsg.errMsg);
    }
}
