using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static TestGame;

// The play jobs through S2_Play as the host builds it: signed in to the game-server stand-in
// in-process, Start on the title, then the player's own touches and buttons.
public class PlayTests
{
    static readonly Server server = new Server();
    static int users = 9000;
    static N5GameMaster Gm => N5GameMaster.Static;
    static N5Inven Inven => N5Inven.Static;

    static PlayTests() => server.Start(0);

    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
    static int Health(N5UnitBlock b) => Field<int>(b, "health");
    static N5UnitBlock[] Blocks() => UnityEngine.Object.FindObjectsOfType<N5UnitBlock>().Where(b => b.GetState() == N5UnitBlock.State.ALIVE).ToArray();
    static bool Ready() => Gm.GetState() == N5GameMaster.Status.ON_GAME && Gm.playerScript.GetState() == N5UnitPlayer.State.IDLE && Gm.enemyForce.CanControlAim() && !Gm.GetComponent<N5SpellManager>().OnSpell();

    // A player who has seen the tutorials up to the step (and came today) signs in from the first scene; optionally Start.
    static void SignIn(bool start = true, int tutorialStep = 9)
    {
        string device = "play-" + ++users;
        lock (server.Data) server.Data.Users.Add(new User { UserIdx = users.ToString(), NickName = "P", Device = device, RegistDate = "0", TutorialStep = tutorialStep, LastDay = DateTime.Now.ToString("yyyy-MM-dd") });
        TestGame.Start(server, device);
        N5Application.Static.saveData.doneTip = 1;
        // No knight-jail rows: a rescued knight is the rule test's, from a set spot.
        for (int stage = 1; stage <= 100; stage++) N5Data.Static.GetStageDataFrom(stage).addKnightSpawnPercent = 0;
        if (!start) return;
        Gm.ON_CLICK_START();
        Until(Ready);
    }

    // Touch the ground low on the screen, drag up toward the nearest block (straight up if none), release:
    // the roster flies up the field at it.
    static void Fire()
    {
        Until(Ready);
        Vector3 to = new Vector3(360, 700, 0);
        N5UnitBlock near = Blocks().OrderBy(b => b.transform.position.z).FirstOrDefault();
        if (near && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(360, 400, 0)), out RaycastHit touched, float.MaxValue, 1 << LayerMask.NameToLayer("ground_touch")))
        {
            Vector3 aim = near.transform.position - Gm.playerScript.transform.position;
            to = Camera.main.WorldToScreenPoint(touched.point + new Vector3(aim.x, 0, aim.z).normalized * 10);
        }
        Input.SetTouch(TouchPhase.Began, 360, 400); PlayerLoop.RunFrames(3);
        Input.SetTouch(TouchPhase.Moved, to.x, to.y); PlayerLoop.RunFrames(3);
        Input.SetTouch(TouchPhase.Ended, to.x, to.y); PlayerLoop.Frame();
    }

    [Fact]
    public void AStartedGameClearsWaveOneBySpellsAndKillsAndPaysItsReward()
    {
        SignIn();
        Inven.haveGem = 20;
        Gm.ON_CLICK_Skill1();
        Assert.Equal(15, Inven.haveGem);
        Until(() => Gm.GetState() != N5GameMaster.Status.ON_GAME || Ready());
        while (Gm.GetState() == N5GameMaster.Status.ON_GAME)
        {
            Fire();
            Until(() => Gm.GetState() != N5GameMaster.Status.ON_GAME || Ready());
        }
        Until(() => { lock (server.Data) return Gm.clearRoot.activeSelf && server.Calls.Contains("_updateRanking.php"); });
        Assert.Equal(N5GameMaster.Status.BREAK, Gm.GetState());
        Assert.Equal("1", Gm.textClearStageNo.text);
        Assert.Equal(15 + N5Data.Static.GetWaveReward(1), Inven.haveGem);
        Assert.True(Inven.haveGold > 0);
        Assert.Equal(1, N5Application.Static.saveData.maxWave);

        Gm.ON_CLICK_NEXT_WAVE();
        Until(Ready);
        Assert.Equal("2", Gm.textWave.text);
    }

    [Fact]
    public void WaveOneLostToTheWallEndsWithoutWaveTwosSpearGuide()
    {
        SignIn(tutorialStep: N5GameServerIf.TutorialStepCondition.DIRECTION_SKILL_SPEAR);
        Until(() => Gm.GetState() == N5GameMaster.Status.BREAK);
        PlayerLoop.Run(1);
        Assert.False(Gm.rootGuideSkillSpear.activeSelf);
    }

    [Fact]
    public void AFiredVolleyDamagesABlockAndASwipeDownCallsTheKnightsHome()
    {
        SignIn();
        for (int i = 0; i < 3; i++) Inven.AddUnitDirect(10001);
        N5UnitBlock[] blocks = Blocks();
        int[] health = blocks.Select(Health).ToArray();
        Func<bool> hit = () => blocks.Select((b, i) => b.GetState() != N5UnitBlock.State.ALIVE || Health(b) < health[i]).Any(h => h);
        Fire();
        // The four leave one after another, each flying up the field behind the one before it.
        var fired = Gm.playerScript.listUnitFired;
        Until(() => fired.Count == 4);
        Assert.All(fired, k => Assert.True(k.GetComponent<Rigidbody>().velocity.z > 0));
        Assert.Equal(fired.OrderByDescending(k => k.transform.position.z), fired);
        // A volley that clears the whole field sends the knights home by itself; else a swipe down calls them back.
        Until(() => hit() && (Gm.playerScript.GetState() == N5UnitPlayer.State.WAIT || Gm.GetState() == N5GameMaster.Status.BREAK));
        if (Gm.GetState() == N5GameMaster.Status.ON_GAME)
        {
            Input.SetTouch(TouchPhase.Began, 360, 700); PlayerLoop.RunFrames(3);
            Input.SetTouch(TouchPhase.Moved, 360, 400); PlayerLoop.RunFrames(3);
            Input.SetTouch(TouchPhase.Ended, 360, 400); PlayerLoop.Frame();
            Assert.Equal(N5UnitPlayer.State.RETREAT, Gm.playerScript.GetState());
        }
        Until(() => Gm.playerScript.GetState() == N5UnitPlayer.State.IDLE || Gm.GetState() != N5GameMaster.Status.ON_GAME);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<N5UnitMyBase>(), k => k.gameObject.activeInHierarchy && !Gm.playerScript.listUnitField.Contains(k));
    }

    [Fact]
    public void AFortressKnightAndACloneGoBackToThePoolAndARecallWaitsForTheClone()
    {
        SignIn();
        foreach (int id in new[] { 10002, 10003, 20043, 20032 }) Inven.AddUnitDirect(id);
        var player = Gm.playerScript;
        var taken = Field<Dictionary<string, List<GameObject>>>(LsObjectPool.Static, "dicObjectActive")["KNIGHT"];
        Fire();
        // The fortress knight takes the three plain ones in, so only the two specials fly.
        Until(() => player.GetState() == N5UnitPlayer.State.WAIT);
        Assert.Equal(2, player.listUnitFired.Count);
        // A swipe down recalls them; then the twin knight calls its clone, which flies on.
        Input.SetTouch(TouchPhase.Began, 360, 700); PlayerLoop.RunFrames(3);
        Input.SetTouch(TouchPhase.Moved, 360, 400); PlayerLoop.RunFrames(3);
        Input.SetTouch(TouchPhase.Ended, 360, 400); PlayerLoop.Frame();
        Assert.Equal(N5UnitPlayer.State.RETREAT, player.GetState());
        LsEventListener.Broadcast("EVENT_CLONE_KNIGHT", player.listUnitFired.Find(k => k.HaveSkill(N5UnitMyBase.SkillType.CLONE)));
        N5UnitMyBase clone = player.listUnitClone.Single();
        Until(() => player.GetState() == N5UnitPlayer.State.IDLE);
        Assert.False(clone.gameObject.activeSelf);
        Assert.Empty(taken);
    }

    [Fact]
    public void KillsCreditGoldAndExpUpToALevelUp()
    {
        SignIn();
        Inven.princessExp = N5Data.Static.GetExpFromLevelTable(1) - 1;
        long gold = Inven.haveGold;
        while (!Gm.levelupRoot.activeSelf)
        {
            Fire();
            Until(() => Gm.levelupRoot.activeSelf || Ready());
        }
        Assert.Equal(2, Inven.princessLevel);
        Until(() => Time.timeScale == 0f);
        Gm.ON_CLICK_TOUCH_EMPTY_SPACE();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(N5Data.Static.GetHpFromLevelTable(2).ToString(), Gm.textPricessHPMax.text);
        Assert.Equal(N5Data.Static.GetMaxKnightLevelTable(2).ToString(), Gm.textHaveMax.text);
        Assert.Equal(N5Data.Static.GetPowerFromLevelTable_Skill1(2).ToString(), Gm.textSkillPower1.text);
        Until(() => Inven.haveGold > gold);
        Assert.Equal(0, (Inven.haveGold - gold) % Inven.GetKillPoint(1, N5UnitBlock.Type.NORMAL, 1, 1));
    }

    [Fact]
    public void ABossKillsGoldCountsOnceInTheAllClearBonusAndTheGoodMessageShows()
    {
        SignIn();
        N5UnitBlock boss = Blocks().First();
        long gold = Inven.haveGold;
        // As the enemy force reports a boss's death: nine coins fly, the last one pays.
        LsEventListener.Broadcast("EVENT_KILL_ENEMY_BOSS", boss, 0f);
        PlayerLoop.Run(3);
        long kill = Inven.haveGold - gold;
        Assert.True(kill > 0);
        // Then as it reports the field cleared: the message, and the bonus on the stage's kill gold.
        LsEventListener.Broadcast("EVENT_UI_MSG_GOOD", boss.transform.position);
        LsEventListener.Broadcast("EVENT_ALL_CLEAR");
        Assert.Equal(gold + kill + Mathf.RoundToInt(kill * N5Config.Static.allClearRewardForGoldSum), Inven.haveGold);
        PlayerLoop.RunFrames(3);
        Assert.All(Gm.imageMsgGood.GetComponentsInChildren<UnityEngine.UI.Graphic>(), g => Assert.Equal(1f, g.color.a));
    }

    [Fact]
    public void AFingerHeldStillAfterADragLocksTheAim()
    {
        SignIn();
        Until(Ready);
        Input.SetTouch(TouchPhase.Began, 360, 400); PlayerLoop.Frame();
        Input.SetTouch(TouchPhase.Moved, 360, 700); PlayerLoop.Frame();
        for (int i = 0; i < 40; i++) { Input.SetTouch(TouchPhase.Stationary, 360, 700); PlayerLoop.Frame(); }
        Assert.Equal(N5UnitPlayer.State.AIM_LOCK, Gm.playerScript.GetState());
    }

    [Fact]
    public void EachSpellSpendsItsPriceAndDoesItsWorkAndARefusedMeteorKeepsTheGems()
    {
        SignIn();
        Inven.haveGem = 20;
        Inven.haveGold = 10000;

        // Heal: gold per missing HP, the HP back to full.
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", 3);
        Gm.ON_CLICK_Skill3();
        Until(() => Field<int>(Gm, "princessHP") == N5Data.Static.GetHpFromLevelTable(1));
        Assert.Equal(10000 - 3 * Inven.GetSpellCostHeal(), Inven.haveGold);

        // Spear trap: the launcher stands over a block's column; that column's blocks fall.
        Until(Ready);
        N5UnitBlock target = Blocks().First(b => b.name.StartsWith("MOB"));
        Vector3 at = Gm.playerScript.transform.position;
        Gm.playerScript.transform.position = new Vector3(target.transform.position.x, at.y, at.z);
        Until(() => Gm.buttonSkill2.interactable);
        Gm.ON_CLICK_Skill2();
        Assert.Equal(15, Inven.haveGem);
        Until(() => target.GetState() != N5UnitBlock.State.ALIVE);

        // Meteor: every block on the field takes its power; a second one in the wave is refused for free.
        Until(Ready);
        N5UnitBlock[] blocks = Blocks();
        Gm.ON_CLICK_Skill1();
        Assert.Equal(10, Inven.haveGem);
        Until(() => blocks.All(b => b.GetState() != N5UnitBlock.State.ALIVE));
        Gm.ON_CLICK_Skill1();
        Assert.Equal(10, Inven.haveGem);
        Assert.False(Gm.storeGemRoot.activeSelf);
    }

    [Fact]
    public void AVideoWatchedToTheEndStartsAtTheWaveItOffers()
    {
        // Best wave 4 at a jump interval of 2 (the table has five waves): the dialog offers wave 5 for a video.
        SignIn(start: false);
        N5Config.Static.stageIntervalPlayWithAd = 2;
        N5Application.Static.saveData.maxWave = 4;
        Gm.ON_CLICK_START();
        PlayerLoop.Frame();
        // No ad is ever ready here: the ad's callback as a video watched to the end calls it.
        UnityEngine.Object.FindObjectOfType<N5UIDialogPlay>().CallbackAdsFinished(true);
        Until(Ready);
        Assert.Equal("5", Gm.textWave.text);
    }

    [Fact]
    public void ContinueSkipsABonusWaveAndARescuedKnightOverTheCapGoesToTheReserve()
    {
        SignIn(start: false);
        Inven.waveRecent = 3;
        Assert.Equal(N5CSVParserStage.Wave_Type.BONUS, N5Data.Static.GetWaveType(3));
        Gm.ON_CLICK_CONTINUE();
        Assert.Equal(4, N5SceneManager.Static.startWave);
        Until(Ready);

        int cap = N5Data.Static.GetMaxKnightLevelTable(1);
        while (Inven.GetHaveKnightActive() < cap) Inven.AddUnitDirect(10001);
        int reserve = Inven.GetUnitListReserve().Count;
        LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", new Vector3(-8, 0, -20), 10002);
        Fire();
        Until(() => Inven.HaveAlreadyKnight(10002));
        Assert.Equal(cap, Inven.GetHaveKnightActive());
        Assert.Equal(reserve + 1, Inven.GetUnitListReserve().Count);
        Assert.True(Gm.textKnightNew.gameObject.activeSelf);
    }

    [Fact]
    public void APoolTypeClearedIsHandedOutAgain()
    {
        SignIn(start: false);
        LsObjectPool.Static.Clear("SCORE_N");
        GameObject score = LsObjectPool.Static.Take("SCORE_N");
        PlayerLoop.Frame();
        Assert.True(score);
        Assert.Equal("SCORE_N", score.transform.parent.name);
    }

    // A listener whose handler broadcasts again, as the game's handlers may; the other has it only on its base class.
    class Listener : MonoBehaviour
    {
        public int heard;
        void EVENT_TEST_HEARD() { heard++; LsEventListener.Broadcast("EVENT_TEST_AGAIN"); }
    }
    class ListenerOnBase : Listener { }

    [Fact]
    public void AnEventReachesEachListenerAlsoWhenAHandlerBroadcastsAgainOrSitsOnTheBaseClass()
    {
        var g = new GameObject("listeners");
        Listener own = g.AddComponent<Listener>(), onBase = g.AddComponent<ListenerOnBase>();
        LsEventListener.AddListener("EVENT_TEST_HEARD", own);
        LsEventListener.AddListener("EVENT_TEST_HEARD", onBase);
        LsEventListener.Broadcast("EVENT_TEST_HEARD");
        Assert.Equal((1, 1), (own.heard, onBase.heard));
        LsEventListener.BroadcastToTarget("EVENT_TEST_HEARD", g);
        Assert.Equal((2, 2), (own.heard, onBase.heard));
        UnityEngine.Object.Destroy(g);
    }
}
