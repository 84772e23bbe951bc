using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the enemy blocks that N5EnemyForce takes from the pool and lays on its grid. A knight's
/// hit deals its base damage (critical rolls scaled by N5Config.criticalDamagePercentMin/Max) and
/// shows a damage digit; at 0 HP the block goes DEAD and asks N5EnemyForce to remove it; touching
/// the wall (N5CollideWallNear) or being pushed past the last row sends it to CRASH_WALL.
/// </summary>
public class N5UnitBlock : N5Unit<N5UnitBlock.State>
{
    public enum State { READY, ALIVE, DEAD, CRASH_WALL }
    public enum Type { NORMAL, LEADER, BOSS, GOLD }
    public enum DamagedBy { UNIT, SPEAR_TRAP, THUNDER, FIREBALL, BOMB }

    // Set by N5EnemyForce from the row it spawns: mob, leader, boss, or gold mob of a bonus wave.
    [HideInInspector] public Type typeMob;
    public N5FxControl[] arrayFx = new N5FxControl[0];
    public GameObject graphicRoot;
    [HideInInspector] public Vector3 scaleBackupGraphic;
    internal int level = 1;

    protected void Awake()
    {
        base.Awake();
        scaleBackupGraphic = graphicRoot.transform.localScale;
    }

    protected void OnEnable()
    {
        base.OnEnable();
        // A pooled block may come back from a wall crash with physics on; on the grid it only moves by tweens.
        rigidBodyCache.isKinematic = true;
        rigidBodyCache.useGravity = false;
        rigidBodyCache.velocity = rigidBodyCache.angularVelocity = Vector3.zero;
    }

    protected void Start() { }

    protected void OnDestroy() { }

    public int GetLevel() { return level; }

    /// <summary>
    /// Only a living block takes damage; reaching 0 HP ends ALIVE_STATE into DEAD_STATE.
    /// </summary>
    public void Damage(int inDamage, DamagedBy inBy)
    {
        if (m_State != State.ALIVE)
            return;

        health -= inDamage;
        if (health <= 0)
            SetNextState(State.DEAD);
    }

    protected void OnCollisionEnter(Collision inCollider)
    {
        if (m_State != State.ALIVE)
            return;

        if (inCollider.gameObject.GetComponent<N5CollideWallNear>()) {
            SetNextState(State.CRASH_WALL);
            return;
        }

        N5UnitMyBase unit = inCollider.gameObject.GetComponent<N5UnitMyBase>();
        if (!unit)
            return;

        // Critical chance: the player's critical buff (0..1) plus a CRITICAL knight's own percent.
        int damage = unit.GetBaseDamage();
        float chance = unit.buffCriticalChance + (unit.HaveSkill(N5UnitMyBase.SkillType.CRITICAL) ? unit.GetSkillValue_1(N5UnitMyBase.SkillType.CRITICAL) * 0.01f : 0f);
        bool critical = Random.Range(0f, 1f) < chance;
        if (critical)
            damage = Mathf.Max(damage, damage * Random.Range(N5Config.Static.criticalDamagePercentMin, N5Config.Static.criticalDamagePercentMax + 1) / 100);

        Vector3 point = inCollider.contacts.Length > 0 ? inCollider.contacts[0].point : transformCache.position;
        foreach (N5UIDamageDigit aDigit in N5GameMaster.Static.enemyForce.arrayDamageDigit) {
            if (!aDigit.onActive) {
                aDigit.PlayTween(damage, point, 0.6f, critical);
                break;
            }
        }

        Damage(damage, DamagedBy.UNIT);

        if (health > 0 && unit.HaveSkill(N5UnitMyBase.SkillType.JUMP_OVER))
            unit.TryJumpOver(this);
    }

    IEnumerator ALIVE_STATE()
    {
        while (m_State == State.ALIVE)
            yield return null;

        NextState();
    }

    IEnumerator DEAD_STATE()
    {
        // N5EnemyForce rewards the kill and returns the block to the pool.
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);

        foreach (N5FxControl aFxControl in arrayFx)
            aFxControl.Stop();

        while (m_State == State.DEAD)
            yield return null;

        NextState();
    }

    IEnumerator CRASH_WALL_STATE()
    {
        LsUtiliTween.RemoveTweenRecursive(gameObject);

        rigidBodyCache.isKinematic = false;
        rigidBodyCache.useGravity = true;
        rigidBodyCache.velocity = new Vector3(0f, 1f, 1f) * 60f;

        // N5EnemyForce takes it off the grid and hurts the princess.
        LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", this);

        yield return new WaitForSeconds(2.5f);

        LsObjectPool.Static.Return(gameObject);
    }
}
