using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The enemy rows, beside N5GameMaster. The grid has 6 columns by 11 rows of 4-unit tiles from
/// leftTop; row 0 is the far one and row 10 the one next to the princess's wall. Each stage of a
/// wave (stage.csv, boss.csv) is one row. A wave starts with its formation's rows; each turn ends
/// when the player's attack ends or the stage's Move_Duration runs out, then every row moves one
/// tile toward the wall, a block pushed past row 10 crashes into it, and the next stage's row
/// comes in at row 0. The wave ends when its last stage is in and no block is left.
/// </summary>
public class N5EnemyForce : LsState<N5EnemyForce.State>
{
    public enum State { READY, SPAWN, TURN, MOVE, END }

    const int W = 6, H = 11;
    const float timeMove = 0.5f;

    public Transform leftTop;
    // Free digits are taken in order for the damage numbers of knight hits.
    public N5UIDamageDigit[] arrayDamageDigit = new N5UIDamageDigit[0];

    // Row H is the wall: blocks pushed there wait for their CRASH_WALL_STATE to take them off.
    N5UnitBlock[,] tile = new N5UnitBlock[W, H + 1];
    Dictionary<N5UnitBlock, int> dicBomb = new Dictionary<N5UnitBlock, int>();
    Dictionary<N5UnitBlock, N5CSVParserBoss.Data> dicBoss = new Dictionary<N5UnitBlock, N5CSVParserBoss.Data>();
    Dictionary<N5UnitBlock, int> dicBossTurn = new Dictionary<N5UnitBlock, int>();
    int wave, nextStage, bombLeft;
    string bombPrefab;
    bool fired;

    void Awake()
    {
        LsEventListener.AddListener("EVENT_REMOVE_ENEMY", this);
        LsEventListener.AddListener("EVENT_REMOVE_FROM_TILE_BUFFER", this);
        LsEventListener.AddListener("EVENT_ATTACK_STATE_END", this);
        LsEventListener.AddListener("EVENT_PLAYER_FIRED", this);
        LsEventListener.AddListener("EVENT_END_OF_GAME", this);
    }

    // The princess has fallen: the rows stop, and no wave is cleared after her.
    void EVENT_END_OF_GAME() { SetNextState(State.END); }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    public void Reset()
    {
        StopAllCoroutines();
        for (int x = 0; x < W; x++) {
            for (int z = 0; z <= H; z++) {
                if (tile[x, z])
                    LsObjectPool.Static.Return(tile[x, z].gameObject);
                tile[x, z] = null;
            }
        }
        dicBomb.Clear();
        dicBoss.Clear();
        dicBossTurn.Clear();
        fired = false;
        m_State = State.READY;
    }

    public void FirstSpawn()
    {
        wave = N5SceneManager.Static.startWave;
        SpawnWave();
    }

    /// <summary>
    /// N5GameMaster calls this when play starts, right after it asks for the next wave's SPAWN.
    /// </summary>
    public void StartGame()
    {
        if (m_State == State.SPAWN)
            return;

        StopAllCoroutines();
        Goto(State.TURN);
    }

    public bool CanControlAim()
    {
        return m_State == State.TURN;
    }

    public N5UnitBlock GetMonster(int tileX, int tileZ)
    {
        return (tileX >= 0 && tileX < W && tileZ >= 0 && tileZ < H) ? tile[tileX, tileZ] : null;
    }

    public bool IsThereAnyMonster()
    {
        return IsThereAny(0, W - 1, 0, H - 1);
    }

    public bool IsThereAnyMonsterOnSpearTrap(int tileX)
    {
        return IsThereAny(tileX, tileX, 0, H - 1);
    }

    public void DamageAll(int damage, N5UnitBlock.DamagedBy by)
    {
        for (int x = 0; x < W; x++)
            DamageColumn(damage, by, x);
    }

    public void DamageBySpearTrap(int damage, int tileX)
    {
        DamageColumn(damage, N5UnitBlock.DamagedBy.SPEAR_TRAP, tileX);
    }

    /// <summary>
    /// The blocks over the trap hop one tile high and land back on their tiles before the spears hit.
    /// </summary>
    public void JumpBySpearTrap(int tileX)
    {
        for (int z = 0; z < H; z++) {
            if (GetMonster(tileX, z))
                StartCoroutine(CoroutineJump(tile[tileX, z], TilePosition(tileX, z)));
        }
    }

    /// <summary>
    /// The first free tile past the target in its column: toward row 0 when forward, else toward
    /// the wall, at the knight's height; Vector3.zero when there is none.
    /// </summary>
    public Vector3 FindJumpOverPosition(Vector3 from, N5UnitBlock target, bool forward)
    {
        int index = Find(target);
        if (index < 0)
            return Vector3.zero;

        int x = index / (H + 1), step = forward ? -1 : 1;
        for (int z = index % (H + 1) + step; z >= 0 && z < H; z += step) {
            if (!tile[x, z]) {
                Vector3 position = TilePosition(x, z);
                position.y = from.y;
                return position;
            }
        }
        return Vector3.zero;
    }

    Vector3 TilePosition(int tileX, int tileZ)
    {
        return leftTop.position + new Vector3(tileX * 4f + 2f, 0f, -tileZ * 4f + 2f);
    }

    bool IsThereAny(int x0, int x1, int z0, int z1)
    {
        for (int x = x0; x <= x1; x++)
            for (int z = z0; z <= z1; z++)
                if (GetMonster(x, z))
                    return true;
        return false;
    }

    void DamageColumn(int damage, N5UnitBlock.DamagedBy by, int tileX)
    {
        for (int z = 0; z < H; z++) {
            N5UnitBlock block = GetMonster(tileX, z);
            if (block)
                block.Damage(damage, by);
        }
    }

    int Find(N5UnitBlock block)
    {
        for (int x = 0; x < W; x++)
            for (int z = 0; z <= H; z++)
                if (ReferenceEquals(tile[x, z], block))
                    return x * (H + 1) + z;
        return -1;
    }

    bool Remove(N5UnitBlock block)
    {
        int index = Find(block);
        if (index < 0)
            return false;

        tile[index / (H + 1), index % (H + 1)] = null;
        dicBomb.Remove(block);
        dicBoss.Remove(block);
        dicBossTurn.Remove(block);
        return true;
    }

    void SpawnWave()
    {
        nextStage = N5Data.Static.GetStartStageFromWave(wave);
        bombLeft = N5Data.Static.GetBombCountByWave(wave);
        bombPrefab = N5Data.Static.GetBombPrefabName(wave);

        // The formation's rows from row 0 down, the wave's first stage lowest.
        int count = 0;
        while (count < Mathf.Min(N5Data.Static.GetStartSpawnCount(wave), H) && N5Data.Static.IsThereStageInWave(wave, nextStage + count))
            count++;
        for (int z = count - 1; z >= 0; z--)
            SpawnRow(z);
    }

    /// <summary>
    /// One stage's row on random columns: its boss (boss.csv) or else its leader (prefab_boss_mini,
    /// hp normal_hp x boss_mini_level, none at level 0), a knight jail by add_Knights_spwan percent
    /// (add_Knights_Prefab by add_Knights_Type percent, else the normal ADD_KNIGHT), one of the
    /// wave's bomb mobs while any is left, and normal_mob_min..max mobs (gold mobs in a bonus wave).
    /// </summary>
    void SpawnRow(int z)
    {
        int stage = nextStage++;
        N5CSVParserStage.Data data = N5Data.Static.GetStageDataFrom(stage);
        List<int> listColumn = new List<int> { 0, 1, 2, 3, 4, 5 };
        N5UnitBlock.Type typeNormal = N5Data.Static.GetWaveType(wave) == N5CSVParserStage.Wave_Type.BONUS ? N5UnitBlock.Type.GOLD : N5UnitBlock.Type.NORMAL;

        if (N5Data.Static.IsThereBossStage(stage)) {
            N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData(stage);
            N5UnitBlock boss = Spawn(dataBoss.boss_prefab, listColumn, z, N5UnitBlock.Type.BOSS, data.boss_level, dataBoss.hp);
            dicBoss[boss] = dataBoss;
            dicBossTurn[boss] = 0;
            LsEventListener.Broadcast("EVENT_UI_MSG_BOSS_ALERT", dataBoss.boss_image);
        } else if (data.bossmini_level > 0) {
            Spawn(data.prefabBossMini, listColumn, z, N5UnitBlock.Type.LEADER, data.bossmini_level, data.normalHp * data.bossmini_level);
        }

        if (Random.Range(0, 100) < data.addKnightSpawnPercent) {
            string prefab = Random.Range(0, 100) < data.addKnightSpecialSpawnPercent ? data.add_Knights_Prefab : N5CSVParserStage.constPrefabNameAddKnightNormal;
            Spawn(prefab, listColumn, z, N5UnitBlock.Type.NORMAL, data.level, data.addKnightHp);
        }

        if (bombLeft > 0 && listColumn.Count > 0) {
            bombLeft--;
            N5UnitBlock bomb = Spawn(bombPrefab, listColumn, z, typeNormal, data.level, Mathf.CeilToInt(data.normalHp * N5Config.Static.bombHpRatio));
            dicBomb[bomb] = Mathf.Max(1, Mathf.CeilToInt(data.normalHp * N5Config.Static.bombDamageRatio));
        }

        for (int count = Random.Range(data.normal_min, data.normal_max + 1); count > 0; count--)
            Spawn(data.prefab, listColumn, z, typeNormal, data.level, data.normalHp);

        LsEventListener.Broadcast("EVENT_NEXT_STAGE", stage);
    }

    /// <summary>
    /// Takes a block from the pool onto a random free column of the list; none when no column is left.
    /// </summary>
    N5UnitBlock Spawn(string prefabName, List<int> listColumn, int z, N5UnitBlock.Type type, int level, int hp)
    {
        if (listColumn.Count == 0)
            return null;

        int index = Random.Range(0, listColumn.Count);
        int x = listColumn[index];
        listColumn.RemoveAt(index);

        GameObject objectBlock = LsObjectPool.Static.Take(prefabName);
        N5UnitBlock block = objectBlock.GetComponent<N5UnitBlock>();
        block.typeMob = type;
        block.level = level;
        block.InitHealth(hp);
        objectBlock.transform.position = TilePosition(x, z);
        objectBlock.SetActive(true);
        block.Goto(N5UnitBlock.State.ALIVE);

        tile[x, z] = block;
        return block;
    }

    /// <summary>
    /// Every summon_turn moves a boss calls summon_min..max mobs (summon_hp_min..max HP, one of its
    /// summon prefabs) onto the free tiles of its row.
    /// </summary>
    void SummonByBoss()
    {
        foreach (N5UnitBlock boss in new List<N5UnitBlock>(dicBoss.Keys)) {
            N5CSVParserBoss.Data data = dicBoss[boss];
            if (data.summon_turn < 1 || ++dicBossTurn[boss] % data.summon_turn != 0)
                continue;

            int z = Find(boss) % (H + 1);
            if (z >= H)
                continue;

            List<int> listColumn = new List<int>();
            for (int x = 0; x < W; x++)
                if (!tile[x, z])
                    listColumn.Add(x);

            List<string> listPrefab = new List<string>();
            foreach (string prefab in data.arraySummon_prefab)
                if (!string.IsNullOrEmpty(prefab))
                    listPrefab.Add(prefab);

            for (int count = Random.Range(data.summon_min, data.summon_max + 1); count > 0 && listPrefab.Count > 0; count--)
                Spawn(listPrefab[Random.Range(0, listPrefab.Count)], listColumn, z, N5UnitBlock.Type.NORMAL, data.stage, Random.Range(data.summon_hp_min, data.summon_hp_max + 1));
        }
    }

    /// <summary>
    /// Once the wave's last stage is in and no block is left: EVENT_NEXT_WAVE with the next wave,
    /// or with the final wave again once it is reached.
    /// </summary>
    bool CheckWaveEnd()
    {
        if (m_State == State.END || IsThereAnyMonster() || N5Data.Static.IsThereStageInWave(wave, nextStage))
            return false;

        bool alreadyFinal = wave >= N5Data.Static.GetFinalWaveNumber();
        if (!alreadyFinal)
            wave++;

        SetNextState(State.END);
        LsEventListener.Broadcast("EVENT_NEXT_WAVE", wave, alreadyFinal);
        return true;
    }

    IEnumerator CoroutineJump(N5UnitBlock block, Vector3 position)
    {
        iTween.MoveTo(block.gameObject, position + Vector3.up * 4f, 0.35f);
        yield return new WaitForSeconds(0.35f);
        if (block.gameObject.activeSelf)
            iTween.MoveTo(block.gameObject, position, 0.35f);
    }

    void EVENT_PLAYER_FIRED()
    {
        fired = true;
    }

    void EVENT_ATTACK_STATE_END()
    {
        fired = false;
        if (m_State == State.TURN)
            SetNextState(State.MOVE);
    }

    /// <summary>
    /// A killed block pays through N5GameMaster (gold by EVENT_KILL_ENEMY or _BOSS, exp by its
    /// level), breaks into crash pieces, a bomb hurts the 8 blocks around it; a cleared row shows
    /// NICE, a cleared field GOOD and the all-clear bonus.
    /// </summary>
    void EVENT_REMOVE_ENEMY(N5UnitBlock block, bool isKilled)
    {
        int index = Find(block), bombDamage;
        bool isBomb = dicBomb.TryGetValue(block, out bombDamage);

        if (Remove(block) && isKilled) {
            Vector3 position = block.transform.position;

            if (block.typeMob == N5UnitBlock.Type.BOSS)
                LsEventListener.Broadcast("EVENT_KILL_ENEMY_BOSS", block, 0.5f);
            else
                LsEventListener.Broadcast("EVENT_KILL_ENEMY", block);
            LsEventListener.Broadcast("EVENT_ADD_EXP", block.GetLevel(), position);

            GameObject objectCrash = LsObjectPool.Static.Take("crash_piece");
            objectCrash.transform.position = position;
            objectCrash.SetActive(true);
            objectCrash.GetComponent<N5Crash>().Crash(Vector3.zero);

            int x = index / (H + 1), z = index % (H + 1);
            if (isBomb) {
                for (int ix = x - 1; ix <= x + 1; ix++)
                    for (int iz = z - 1; iz <= z + 1; iz++)
                        if (GetMonster(ix, iz))
                            tile[ix, iz].Damage(bombDamage, N5UnitBlock.DamagedBy.BOMB);
            }

            if (!IsThereAnyMonster()) {
                LsEventListener.Broadcast("EVENT_UI_MSG_GOOD", position);
                LsEventListener.Broadcast("EVENT_ALL_CLEAR");
                CheckWaveEnd();
            } else if (!IsThereAny(0, W - 1, z, z)) {
                LsEventListener.Broadcast("EVENT_UI_MSG_NICE", position);
            }
        }

        LsObjectPool.Static.Return(block.gameObject);
    }

    /// <summary>
    /// A block that hit the wall hurts the princess by its kind.
    /// </summary>
    void EVENT_REMOVE_FROM_TILE_BUFFER(N5UnitBlock block)
    {
        if (!Remove(block))
            return;

        N5Config config = N5Config.Static;
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", block.typeMob == N5UnitBlock.Type.BOSS ? config.damageMobBoss : block.typeMob == N5UnitBlock.Type.LEADER ? config.damageMobMiniboss : config.damageMobNormal);
    }

    IEnumerator SPAWN_STATE()
    {
        SpawnWave();
        Goto(State.TURN);
        yield break;
    }

    /// <summary>
    /// The turn's timer runs from the newest stage's Move_Duration (N5Config.monsterMoveDuration
    /// when it has none) and stops while the player's shot is out.
    /// </summary>
    IEnumerator TURN_STATE()
    {
        float duration = N5Data.Static.GetStageDataFrom(nextStage - 1).lineDuration;
        if (duration <= 0f)
            duration = N5Config.Static.monsterMoveDuration;

        float time = duration;
        while (m_State == State.TURN) {
            if (!fired) {
                time -= Time.deltaTime;
                LsEventListener.Broadcast("EVENT_UI_SET_MOBMOVE_TIMER", time, duration);
                if (time < 0f)
                    SetNextState(State.MOVE);
            }
            yield return null;
        }

        NextState();
    }

    IEnumerator MOVE_STATE()
    {
        for (int z = H - 1; z >= 0; z--) {
            for (int x = 0; x < W; x++) {
                N5UnitBlock block = tile[x, z];
                if (!block)
                    continue;

                tile[x, z] = null;
                tile[x, z + 1] = block;
                if (z + 1 < H)
                    iTween.MoveTo(block.gameObject, TilePosition(x, z + 1), timeMove);
                else if (block.GetState() == N5UnitBlock.State.ALIVE)
                    block.SetNextState(N5UnitBlock.State.CRASH_WALL);
            }
        }

        SummonByBoss();
        if (N5Data.Static.IsThereStageInWave(wave, nextStage))
            SpawnRow(0);

        yield return new WaitForSeconds(timeMove);

        LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", IsThereAny(0, W - 1, H - 1, H - 1));

        if (m_State == State.MOVE && !CheckWaveEnd())
            SetNextState(State.TURN);
        NextState();
    }

    IEnumerator END_STATE()
    {
        while (m_State == State.END)
            yield return null;

        NextState();
    }
}
