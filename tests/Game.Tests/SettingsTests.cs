using System;
using GameServer;
using UnityEngine;
using Xunit;
using static TestGame;

// Settings, language, pause, back key, aim tutorial and cloud backup, each through the game as the host
// starts it: offline (Play, no sign-in) up to the title screen of S2_Play; the backup signed in to the
// game-server stand-in (in-process on loopback).
public class SettingsTests
{
    // A new start of the program; the save folder is kept unless fresh.
    static N5GameMaster Start(bool fresh = true) => TestGame.Start(null, keepSave: !fresh);

    static void Back()
    {
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.RunFrames(2);
    }

    [Fact]
    public void SoundSettingsAreSavedAndReadBackOnANewStart()
    {
        N5GameMaster gm = Start();
        gm.ON_CLICK_SETTING();
        Assert.True(gm.toggleBGM_On.isOn);
        gm.ON_CHECK_BGM_OFF();
        gm.ON_CHECK_FXSOUND_OFF();

        gm = Start(fresh: false);
        Assert.False(N5SoundManager.Static.IsEnableMusic());
        gm.ON_CLICK_SETTING();
        Assert.True(gm.toggleBGM_Off.isOn);
        Assert.True(gm.toggleFxSound_Off.isOn);
        Assert.False(gm.toggleFxSound_On.isOn);
    }

    [Fact]
    public void TheLanguageChosenIsTheOneANewStartUses()
    {
        N5GameMaster gm = Start();
        gm.ON_CLICK_SETTING();
        // The play scene reloads in the language, also with time stopped (as the channel SDK's pause leaves it).
        Time.timeScale = 0f;
        gm.ON_CLICK_LANGUAGE_SELECT("KOREAN");
        Until(() => N5GameMaster.Static && N5GameMaster.Static != gm);
        Time.timeScale = 1f;
        Until(() => N5GameMaster.Static.GetState() == N5GameMaster.Status.IDLE);
        Assert.Equal("알림", N5Data.Static.GetString(eStringTable.ERROR_TITLE));

        gm = Start(fresh: false);
        Assert.Equal(SystemLanguage.Korean, N5Data.Static.languageSelected);
        gm.ON_CLICK_SETTING();
        Assert.Equal(0, gm.dropDownLanguage.value);
    }

    [Fact]
    public void PauseStopsTimeAndContinueResumesIt()
    {
        N5GameMaster gm = Start();
        gm.ON_CLICK_CONTINUE();
        Until(() => gm.GetState() == N5GameMaster.Status.ON_GAME);
        gm.ON_CLICK_PAUSE();
        PlayerLoop.Frame();
        float time = Time.time;
        PlayerLoop.Run(2);
        Assert.Equal(time, Time.time);

        gm.pauseRoot.GetComponent<N5UIPopupPause>().ON_CLICK_CONTINUE();
        PlayerLoop.Run(1);
        Assert.False(gm.pauseRoot.activeSelf);
        Assert.True(Time.time > time + 0.9f);
        Assert.Equal(N5GameMaster.Status.ON_GAME, gm.GetState());
    }

    [Fact]
    public void TheBackKeyClosesTheTopDialogBeforeItOpensTheExitPopup()
    {
        N5GameMaster gm = Start();
        gm.ON_CLICK_SETTING();
        gm.ON_CLICK_RESTART();
        Back();
        Assert.False(gm.canvasRestart.activeSelf);
        Assert.True(gm.canvasSetting.activeSelf);
        Back();
        Assert.False(gm.canvasSetting.activeSelf);
        Assert.False(gm.exitRoot.activeSelf);
        Back();
        Assert.True(gm.exitRoot.activeSelf);
        gm.ON_CLICK_EXIT_CANCEL();
        Assert.False(gm.exitRoot.activeSelf);
    }

    [Fact]
    public void TheAimTutorialRunsOnTheFirstGameOnly()
    {
        N5GameMaster gm = Start();
        gm.ON_CLICK_CONTINUE();
        Until(() => gm.tipObject.activeSelf);
        Until(() => N5Application.Static.IsDoneAimGuide() && !gm.tipObject.activeSelf);

        gm.ON_CLICK_PAUSE();
        gm.ON_CLICK_EXIT();
        Until(() => gm.GetState() == N5GameMaster.Status.IDLE);
        gm.ON_CLICK_CONTINUE();
        Until(() => gm.GetState() == N5GameMaster.Status.ON_GAME);
        for (int i = 0; i < 150; i++)
        {
            PlayerLoop.Frame();
            Assert.False(gm.tipObject.activeSelf);
        }
    }

    [Fact]
    public void BackupThenRestoreFromTheSettingsBringsTheSaveBack()
    {
        Server server = new Server();
        server.Start(0);
        User user = new User { UserIdx = "6001", NickName = "Rae", Device = "backup", RegistDate = "0", LastDay = DateTime.Now.ToString("yyyy-MM-dd") };
        lock (server.Data) server.Data.Users.Add(user);
        N5GameMaster gm = TestGame.Start(server, "backup");
        N5Inven.Static.haveGem = 77;
        gm.ON_CLICK_SETTING();
        // Signed out: the sign-in message, and the sign-in starts.
        gm.ON_CLICK_SETTING_BACKUP();
        Assert.Equal(N5Data.Static.GetString(10120), gm.textBackupMessage.text);
        Until(() => LsGPGS.Static.isLogined);

        gm.ON_CLICK_SETTING_BACKUP();
        Assert.Equal(N5Data.Static.GetString(10106), gm.textBackupMessage.text);
        N5Inven.Static.haveGem = 1;
        N5Application.Static.Save();
        gm.ON_CLICK_SETTING_RESTORE();
        gm.ON_CLICK_SETTING_BACKUP_WARN_OK();
        Assert.Equal(N5Data.Static.GetString(10107), gm.textBackupMessage.text);
        Assert.Equal(77, N5Inven.Static.haveGem);
        // Shown at once, and sent, so the next login does not write the server's copy back over it.
        Assert.Equal("77", gm.textHaveGem.text);
        Until(() => { lock (server.Data) return user.Gem == 77; });
        server.Stop();
    }
}
