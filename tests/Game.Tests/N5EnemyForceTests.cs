using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// The enemy rows in S2_Play as the host builds it: offline to the title, Start, then the
// rows of wave 1 (stage.csv) as N5GameMaster spawns them; they are random, so the tests take them as they come.
public class N5EnemyForceTests
{
    readonly N5GameMaster master = Start(null);
    N5EnemyForce Force => master.enemyForce;
    int PrincessHP => (int)typeof(N5GameMaster).GetField("princessHP", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(master);

    // Start on the title, the aim guide seen; the first rows are in once the game is on.
    public N5EnemyForceTests()
    {
        N5Application.Static.saveData.doneTip = 1;
        master.ON_CLICK_START();
        Until(() => master.GetState() == N5GameMaster.Status.ON_GAME);
    }

    List<N5UnitBlock> Row(int z) => Enumerable.Range(0, 6).Select(x => Force.GetMonster(x, z)).Where(b => b).ToList();
    List<N5UnitBlock> Blocks() => Enumerable.Range(0, 11).SelectMany(Row).ToList();

    [Fact]
    public void FirstSpawnFillsTheFirstRowsOfWave1()
    {
        // Wave 1: formation 3, stages 1..3 with 1..3 mobs of 1 HP, a knight jail by chance.
        for (int z = 0; z < 3; z++)
        {
            List<N5UnitBlock> row = Row(z);
            Assert.InRange(row.Count, 1, 4);
            Assert.All(row, b => Assert.Equal((N5UnitBlock.State.ALIVE, 3 - z), (b.GetState(), b.GetLevel())));
        }
        Assert.Empty(Enumerable.Range(3, 8).SelectMany(Row));
        Assert.Equal("3", master.textLine.text);
    }

    [Fact]
    public void AShotHoldsTheTurnTimerAndTheAttacksEndMovesTheRows()
    {
        List<N5UnitBlock> front = Row(2);
        LsEventListener.Broadcast("EVENT_PLAYER_FIRED");
        PlayerLoop.Run(3f);
        Assert.Equal(front, Row(2));

        LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");
        PlayerLoop.Run(0.7f);
        Assert.Equal(front, Row(3));
        Assert.Empty(Row(0));
    }

    [Fact]
    public void RowReachingTheWallLowersThePrincessHP()
    {
        int hp = PrincessHP;
        List<N5UnitBlock> front = Row(2);

        // A turn lasts the stage's Move_Duration (1 s), then every row moves one tile toward the wall.
        Until(() => Row(10).Count > 0);
        Assert.Equal(front, Row(10));
        Assert.Equal(hp, PrincessHP);

        Until(() => PrincessHP < hp);
        PlayerLoop.RunFrames(3);
        Assert.Equal(hp - front.Count * N5Config.Static.damageMobNormal, PrincessHP);
        Assert.All(front, b => Assert.Equal(N5UnitBlock.State.CRASH_WALL, b.GetState()));
        Assert.All(front, b => Assert.DoesNotContain(b, Blocks()));
    }
}
