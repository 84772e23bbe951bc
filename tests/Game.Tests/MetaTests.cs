using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static TestGame;

// Attendance, achievements, coupons, rankings and sharing as the player meets them: the host's scenes, sign-in
// on the game-server stand-in (in-process on loopback) with a user it already knows, then the play scene.
public class MetaTests : IDisposable
{
    readonly Server server = new Server();
    static N5GameMaster GM => N5GameMaster.Static;
    static string Today => DateTime.Now.ToString("yyyy-MM-dd");

    public void Dispose() => server.Stop();

    // Signs the user's device in from the first scene and runs the play scene until the title screen (or state).
    User Start(User u, N5GameMaster.Status until = N5GameMaster.Status.IDLE)
    {
        server.Start(0);
        u.Device = "meta-" + u.UserIdx;
        u.NickName = "P" + u.UserIdx; u.RegistDate = "0"; u.LastDay ??= Today;
        lock (server.Data) server.Data.Users.Add(u);
        TestGame.Start(server, u.Device, until);
        return u;
    }

    // Closes each reward dialog as it comes, until the run of them is over.
    static void CloseRewards(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Until(() => GM.dialogReward.activeSelf);
            GM.dialogReward.GetComponent<N5UIDialogReward>().buttonClose.onClick.Invoke();
        }
        PlayerLoop.RunFrames(30);
    }

    int Calls(string path) { lock (server.Data) return server.Calls.Count(c => c == path); }

    [Fact]
    public void AttendanceOnTheDaysFirstLoginGrantsThatDaysRow()
    {
        // Five days come before: today is day 6 (10 gems, 1000 gold).
        Start(new User { UserIdx = "4001", Days = 5, LastDay = "2020-01-01" }, N5GameMaster.Status.PREFARE);
        var attendance = GM.dialogAttendance.GetComponent<N5UIDialogAttendance>();
        Until(() => attendance.textDay.text == "6" && attendance.buttonConfirm.interactable);
        Assert.Equal(6, attendance.arrayToggle.Count(t => t.isOn));
        // Closing the dialog grants the day as confirming does.
        attendance.buttonClose.onClick.Invoke();
        CloseRewards(2);
        Until(() => GM.GetState() == N5GameMaster.Status.IDLE);
        Assert.Equal(10, N5Inven.Static.haveGem);
        Assert.Equal(1000, N5Inven.Static.haveGold);
        Assert.Equal("10", GameSaveData.GetString("_HAVE_GEM", ""));
        // Another language reloads the play scene: the day is not shown or paid again in this login.
        N5GameMaster before = GM;
        GM.ON_CLICK_LANGUAGE_SELECT("KOREAN");
        Until(() => GM && GM != before && GM.GetState() == N5GameMaster.Status.IDLE);
        Assert.Equal(1000, N5Inven.Static.haveGold);
    }

    [Fact]
    public void AnAchievementClaimSendsTheNextProgressAndGrantsBothRewards()
    {
        // Wave 12 reached, the first stage row (wave 3) claimed: the second (wave 5: 1000 gold, 5 gems) is claimable.
        User u = Start(new User { UserIdx = "4002", Level = 5, RecentWave = 12, AchievementStage = 1, AchievementLevel = 2 });
        Assert.True(GM.objectNotiAchieveReward.activeSelf);
        GM.ON_CLICK_ACHIEVEMENT();
        var dialog = GM.dialogAchieve.GetComponent<N5UIDialogAchieve>();
        // The rows are built in the list's scroll content.
        Until(() => dialog.transformContent.GetComponentsInChildren<N5UIListItemAchieve>().Length == 2);
        dialog.GetComponentsInChildren<N5UIListItemAchieve>().Single(r => r.buttonReceive.interactable).buttonReceive.onClick.Invoke();
        CloseRewards(2);
        lock (server.Data) Assert.Equal((2, 2), (u.AchievementStage, u.AchievementLevel));
        Assert.Equal((1000, 5), (N5Inven.Static.haveGold, N5Inven.Static.haveGem));
        // The list is built again, the old rows gone; nothing is left to claim, so the title's dot goes out.
        Assert.Equal(2, dialog.GetComponentsInChildren<N5UIListItemAchieve>(true).Count(r => r != dialog.listItemTemplete));
        Assert.DoesNotContain(dialog.GetComponentsInChildren<N5UIListItemAchieve>(), r => r.buttonReceive.interactable);
        Assert.False(GM.objectNotiAchieveReward.activeSelf);
    }

    [Fact]
    public void ACouponGrantsOnceThroughTheServerAndIsRefusedWhenUsedOrUnknown()
    {
        User u = Start(new User { UserIdx = "4003" });
        GM.ON_CLICK_COUPON();
        var coupon = GM.dialogCoupon.GetComponent<N5UIDialogCoupon>();
        var box = N5SceneManager.Static.objectMessage.GetComponent<N5UIDialogMessage>();
        string Use(string code)
        {
            coupon.inputField.text = code;
            coupon.buttonOK.onClick.Invoke();
            Until(() => coupon.buttonClose.interactable && (box.gameObject.activeSelf || GM.dialogReward.activeSelf));
            if (!box.gameObject.activeSelf) return null;
            string message = box.textMessage.text;
            box.buttonOK_OK.onClick.Invoke();
            return message;
        }
        Assert.Null(Use("WELCOME"));
        CloseRewards(2);
        // Shown, then credited by the server's deltas (1000 gold, 10 gems).
        Until(() => N5Inven.Static.haveGem == 10);
        Assert.Equal(1000, N5Inven.Static.haveGold);
        Assert.Equal(N5Data.Static.GetString(20009), Use("WELCOME"));
        Assert.Equal("Invalid Coupon!", Use("NOSUCH"));
        PlayerLoop.RunFrames(30);
        Assert.Equal((1000, 10), (N5Inven.Static.haveGold, N5Inven.Static.haveGem));
        // Signed in again on a new save: the server hands back the same totals.
        TestGame.Start(server, u.Device);
        Assert.Equal((1000, 10), (N5Inven.Static.haveGold, N5Inven.Static.haveGem));
    }

    [Fact]
    public void TheRankingDialogListsTheServersOrderWithTheOwnRowApart()
    {
        // Seeded: Alice (level 5, wave 12), Bob (level 3, wave 20).
        Start(new User { UserIdx = "4004", RankDate = "2026-02-03 04:05:06", RankLevel = 4, Stage = 15, Att = 1 });
        var rank = GM.dialogRank.GetComponent<N5UIDialogRank>();
        string[] Rows() => rank.transformContent.GetComponentsInChildren<N5UIListItemRank>().Select(r => r.textPlayerName.text).ToArray();
        GM.ON_CLICK_LEADERBOARD();
        Until(() => rank.itemPlayerRank.textPlayerName.text != "");
        Assert.Equal(new[] { "Bob", "P4004", "Alice" }, Rows());
        Assert.Equal(("P4004", "15"), (rank.itemPlayerRank.textPlayerName.text, rank.itemPlayerRank.textPlayerRankValue.text));
        // Another tab asks once, for itself.
        rank.togglLevel.isOn = true;
        Until(() => Rows()[0] == "Alice");
        PlayerLoop.RunFrames(30);
        Assert.Equal(new[] { "Alice", "P4004", "Bob" }, Rows());
        Assert.Equal("4", rank.itemPlayerRank.textPlayerRankValue.text);
        Assert.Equal(2, Calls("_selectRanking.php"));
    }

    [Fact]
    public void AShareOfTheScreenPaysTheDailyRewardOnce()
    {
        User u = Start(new User { UserIdx = "4005" });
        var share = GM.dialogShare.GetComponent<N5UIDialogShare>();
        for (int i = 0; i < 2; i++)
        {
            GM.ON_CLICK_SHARE();
            Until(() => GM.dialogShare.activeSelf);
            share.buttonWechat.onClick.Invoke();
            if (i == 0) CloseRewards(1); else PlayerLoop.RunFrames(60);
            Assert.False(GM.dialogReward.activeSelf);
            Assert.Equal(N5Config.Static.dailyShareRewardGem, N5Inven.Static.haveGem);
        }
        Assert.Equal(1, Calls("_updateShareReward.php"));
        lock (server.Data) Assert.Equal(Today, u.ShareDay);
    }
}
