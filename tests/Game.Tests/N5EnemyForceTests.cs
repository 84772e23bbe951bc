using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Builds the play scene's objects in code: the global singletons, the pool prefabs, the main camera,
// the launcher and N5GameMaster's object with N5EnemyForce and N5SpellManager beside it. Empty
// inspector fields get blank objects; the data is src/Resources.
static class PlayScene
{
    const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    public static T Fill<T>(T component, int depth = 1) where T : Component
    {
        for (Type type = component.GetType(); type != null && type.Assembly == typeof(N5GameMaster).Assembly; type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(Fields))
            {
                object value = field.GetValue(component);
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(HideInInspector))
                    || value != null && !(value is Array empty && empty.Length == 0))
                    continue;
                Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : null;
                if (element == null)
                    value = Blank(field.FieldType, component, depth);
                else if (typeof(UnityEngine.Object).IsAssignableFrom(element))
                {
                    var array = Array.CreateInstance(element, 5);
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(Blank(element, component, depth), i);
                    value = array;
                }
                if (value != null)
                    field.SetValue(component, value);
            }
        return component;
    }

    static object Blank(Type type, Component owner, int depth)
    {
        if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsAbstract)
            return null;
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            return Activator.CreateInstance(type, true);
        var child = new GameObject(type.Name);
        child.transform.SetParent(owner.transform, false);
        if (type == typeof(GameObject))
            return child;
        Component component = type == typeof(Transform) ? child.transform : child.AddComponent(type);
        if (depth > 0 && component is MonoBehaviour)
            Fill(component, depth - 1);
        return component;
    }

    static GameObject Object(string name, GameObject parent, params Type[] types)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        foreach (Type type in types)
            Fill(go.AddComponent(type));
        return go;
    }

    static void Prefab(string name, params Type[] types)
    {
        GameObject prefab = PlayerLoop.NewPrefab(name);
        foreach (Type type in types)
            Fill(prefab.AddComponent(type));
        PlayerLoop.RegisterPrefab("Prefab/" + name, prefab);
    }

    public static N5GameMaster Build()
    {
        string dataDir = Path.Combine(Path.GetTempPath(), "n5-enemy-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("N5_DATA_DIR", dataDir);
        PlayerLoop.Reset();

        foreach (string name in new[] { "MOB", "BOSS", "BOMB" })
            Prefab(name, typeof(Rigidbody), typeof(BoxCollider), typeof(N5UnitBlock));
        Prefab("ADD_KNIGHT", typeof(Rigidbody), typeof(BoxCollider), typeof(N5UnitKnightJail));
        Prefab("crash_piece", typeof(N5Crash));
        Prefab("SCORE_N", typeof(N5UIScore));
        Prefab("AD_DIGIT", typeof(N5UIFlyto));
        Prefab("DIGIT_EFFECT_RED", typeof(UnityEngine.UI.Text), typeof(TweenAlpha), typeof(TweenPosition), typeof(N5UIDigitEffect));

        var global = new GameObject("01.Global");
        global.SetActive(false);
        foreach (Type type in new[] { typeof(N5Config), typeof(N5Data), typeof(N5Inven), typeof(N5Application), typeof(N5GameServerIf), typeof(N5SceneManager), typeof(LsObjectPool) })
            Fill(global.AddComponent(type));
        // Their Start only reaches the network or fades the screen.
        global.GetComponent<N5GameServerIf>().enabled = false;
        global.GetComponent<N5SceneManager>().enabled = false;
        global.SetActive(true);
        // As after the loading scene's sign-in.
        N5GameServerIf.Static.userInfoReceived = (RalreVio.UserInfo)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(RalreVio.UserInfo));

        Object("Main Camera", null, typeof(Camera), typeof(OrbitCamera)).tag = "MainCamera";

        var root = new GameObject("S2_Play");
        root.SetActive(false);
        GameObject objectMaster = Object("GameMaster", root, typeof(N5EnemyForce), typeof(N5SpellManager), typeof(N5GameMaster));
        var master = objectMaster.GetComponent<N5GameMaster>();
        foreach (N5UIDamageDigit digit in objectMaster.GetComponent<N5EnemyForce>().arrayDamageDigit)
            digit.gameObject.AddComponent<UnityEngine.UI.Text>();
        // The scene object shows effects only; the tests drive the run as its states would.
        master.testFxMode = true;
        var player = Object("Player", root, typeof(N5UnitPlayer)).GetComponent<N5UnitPlayer>();
        Object("Animator", player.gameObject, typeof(Animator));
        root.SetActive(true);
        master.playerScript = player;
        // The launcher's own jobs (knights from jails) need the knight prefabs; here it only resets.
        LsEventListener.RemoveListener(player);
        PlayerLoop.RunFrames(2);
        return master;
    }
}

public class N5EnemyForceTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    readonly N5GameMaster master = PlayScene.Build();
    N5EnemyForce Force => master.enemyForce;

    int PrincessHP => (int)typeof(N5GameMaster).GetField("princessHP", Private).GetValue(master);

    // As N5GameMaster's GOTO_READY_STATE begins a run: its Reset, then the first rows.
    void FirstSpawn()
    {
        typeof(N5GameMaster).GetMethod("Reset", Private).Invoke(master, null);
        Force.FirstSpawn();
    }

    List<N5UnitBlock> Row(int z)
    {
        var list = new List<N5UnitBlock>();
        for (int x = 0; x < 6; x++)
            if (Force.GetMonster(x, z))
                list.Add(Force.GetMonster(x, z));
        return list;
    }

    List<N5UnitBlock> Blocks()
    {
        var list = new List<N5UnitBlock>();
        for (int z = 0; z < 11; z++)
            list.AddRange(Row(z));
        return list;
    }

    [Fact]
    public void FirstSpawnFillsTheFirstRowsOfWave1()
    {
        FirstSpawn();

        // Wave 1: formation 3, stages 1..3 with 1..3 mobs of 1 HP, a knight jail by chance.
        for (int z = 0; z < 3; z++)
        {
            List<N5UnitBlock> row = Row(z);
            Assert.InRange(row.Count, 1, 4);
            Assert.All(row, b => Assert.Equal(N5UnitBlock.ah.ALIVE, b.GetState()));
            Assert.All(row, b => Assert.Equal(3 - z, b.GetLevel()));
        }
        for (int z = 3; z < 11; z++)
            Assert.Empty(Row(z));
        Assert.Equal("3", master.textLine.text);
    }

    [Fact]
    public void DamageAllKillsBlocksAndPaysGoldAndExp()
    {
        FirstSpawn();
        List<N5UnitBlock> blocks = Blocks();
        long gold = N5Inven.Static.haveGold, exp = N5Inven.Static.princessExp;
        int levels = 0;
        blocks.ForEach(b => levels += b.GetLevel());

        Force.DamageAll(1, N5UnitBlock.DamagedBy.THUNDER);
        PlayerLoop.Run(3f);

        Assert.False(Force.IsThereAnyMonster());
        Assert.All(blocks, b => Assert.False(b.gameObject.activeSelf));
        // 10 gold a kill in wave 1, and the all-clear bonus doubles the stage's kill gold.
        Assert.Equal(gold + 2 * 10 * blocks.Count, N5Inven.Static.haveGold);
        Assert.Equal(exp + levels, N5Inven.Static.princessExp);
    }

    [Fact]
    public void NextWaveReachesTheMasterAfterTheLastBlock()
    {
        FirstSpawn();
        Force.StartGame();
        List<N5UnitBlock> blocks = Blocks();

        for (int i = 1; i < blocks.Count; i++)
            blocks[i].Damage(1, N5UnitBlock.DamagedBy.FIREBALL);
        PlayerLoop.RunFrames(3);
        Assert.NotEqual(N5GameMaster.Status.BREAK, master.GetState());
        Assert.Equal(N5EnemyForce.ab.TURN, Force.GetState());

        blocks[0].Damage(1, N5UnitBlock.DamagedBy.FIREBALL);
        PlayerLoop.RunFrames(3);
        Assert.Equal(N5GameMaster.Status.BREAK, master.GetState());
        Assert.Equal(N5EnemyForce.ab.END, Force.GetState());
    }

    [Fact]
    public void AShotHoldsTheTurnTimerAndTheAttacksEndMovesTheRows()
    {
        FirstSpawn();
        Force.StartGame();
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
        FirstSpawn();
        int hp = PrincessHP;
        List<N5UnitBlock> front = Row(2);
        Force.StartGame();

        // A turn lasts the stage's Move_Duration (1 s), then every row moves one tile toward the wall.
        for (int i = 0; i < 1000 && Row(10).Count == 0; i++)
            PlayerLoop.Frame();
        Assert.Equal(front, Row(10));
        Assert.Equal(hp, PrincessHP);

        for (int i = 0; i < 100 && PrincessHP == hp; i++)
            PlayerLoop.Frame();
        PlayerLoop.RunFrames(3);
        Assert.Equal(hp - front.Count * N5Config.Static.damageMobNormal, PrincessHP);
        Assert.All(front, b => Assert.Equal(N5UnitBlock.ah.CRASH_WALL, b.GetState()));
        Assert.All(front, b => Assert.DoesNotContain(b, Blocks()));
    }
}
