/*
 * An enemy block that can drop a knight, picked by weighted chance, when it dies. It can also be
 * knocked away with a spin before it goes back to the object pool. Awake saves the first local
 * rotation, and OnEnable restores it and sets spawnKnight again, so each reuse from the pool
 * starts upright and able to drop a knight. Collisions play a hit effect at most once per short
 * real-time window. DEAD_STATE gets the knight id from DetermineKnightIdByChance and broadcasts
 * the spawn at the block's position.
 */
using UnityEngine;
using System.Collections;

public class N5UnitKnightJail : N5UnitBlock {
    /// <summary>
    /// Shortest real-time gap, in seconds, between two hit effects; contacts inside that window
    /// play nothing.
    /// </summary>
    private const float constCollideSkipTime = 0.1f;
    public   bool  testSpawnChance = false;
    public   int   testNumber      = 1000000;
    public   string sep00 = "-----------------------------------------------------";
    /// <summary>
    /// Returned when the roll falls past every cumulative band, which with the defaults below
    /// happens for 800 of 10000 rolls.
    /// </summary>
    public   int   defaultSpawnKnight = 10001;

    public   string sep01 = "-----------------------------------------------------";
    /// <summary>
    /// Each spawnPercent is a percent of 10000 rolls, taken times 100 and truncated, so 2.5 gives
    /// 250 rolls and 2.555 gives 255. The fields stack in declaration order into cumulative bands.
    /// </summary>
    public float  spawnPercent_10001 = 50f;
    public float  spawnPercent_10002 =  2f;
    public float  spawnPercent_10003 =  2f;
    public float  spawnPercent_10004 =  2f;
    public float  spawnPercent_10005 =  2f;

    public   string sep02 = "-----------------------------------------------------";
    public float  spawnPercent_20001 =  2f;
    public float  spawnPercent_20002 =  2f;
    public float  spawnPercent_20003 =  2f;
    public float  spawnPercent_20004 =  2f;
    public float  spawnPercent_20005 =  2f;

    public   string sep03 = "-----------------------------------------------------";
    public float  spawnPercent_20011 =  2f;
    public float  spawnPercent_20012 =  2f;
    public float  spawnPercent_20013 =  2f;
    public float  spawnPercent_20014 =  2f;
    public float  spawnPercent_20015 =  2f;

    public   string sep04 = "-----------------------------------------------------";
    public float  spawnPercent_20021 =  2f;
    public float  spawnPercent_20022 =  2f;
    public float  spawnPercent_20023 =  2f;
    public float  spawnPercent_20024 =  2f;
    public float  spawnPercent_20025 =  2f;

    public   string sep05 = "-----------------------------------------------------";
    public float  spawnPercent_20031 =  2f;
    public float  spawnPercent_20032 =  2f;

    [HideInInspector]
    public bool spawnKnight  = true;
    
    /// <summary>
    /// Local rotation as first set up. It is restored on each enable because CRASH_WALL_STATE
    /// leaves the block spun.
    /// </summary>
    private Quaternion localRotation;
    private float prevCollideTime;

    private void Awake() {
        base.Awake();
        // Captured once, before any spin, so pooled reuses can return to this pose.
        localRotation = transform.localRotation;
    }
    
    private void OnEnable() {
        base.OnEnable();
        
        // Undoes any rotation left from a crash before the block is shown again.
        this.transform.localRotation = localRotation;
        spawnKnight = true;
    }

    private void Start() {
        base.Start();
    }
    
    private void OnDestroy() {
        base.OnDestroy();
    }
   
    private void OnCollisionEnter(Collision inCollider) {
        base.OnCollisionEnter(inCollider);
        
        if (inCollider.contacts.Length > 0) {
            // realtimeSinceStartup ignores time scale, so the throttle holds even when game time
            // is slowed or paused. Only the first contact point gets the effect.
            if (Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime) {
                N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
                prevCollideTime = Time.realtimeSinceStartup;
            }
        }
    }
    
    private IEnumerator READY_STATE() {
        while (m_State == State.READY) {
            yield return null;
        }

        NextState();
    }

    private IEnumerator ALIVE_STATE() {
        while (m_State == State.ALIVE) {
            yield return null;
        }

        NextState();
    }
    
    private IEnumerator DEAD_STATE() {
        // Removal and the death sound go out first, ahead of the knight spawn, on the first frame
        // the state runs.
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
         
        if (spawnKnight)
        {
            // Drawn only while spawnKnight is still set, and spawned at the block's current
            // position.
            int knightId = DetermineKnightIdByChance();
            LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", transformCache.position, knightId);
        }

        // Stops every effect in arrayFx so none keeps playing while the block waits for its next
        // state.
        foreach (N5FxControl aFxControl in arrayFx) {
            aFxControl.Stop();
        }

        while (m_State == State.DEAD) {
            yield return null;
        }

        NextState();
    }
    
    IEnumerator CRASH_WALL_STATE() {
        // Drops any running tweens so they do not override the physics launch below.
        LsUtiliTween.RemoveTweenRecursive(this.gameObject);

        float angularVelocity = 100f;

        rigidBodyCache.isKinematic = false;
        rigidBodyCache.useGravity = true;
        // Launches up and toward +z: (0,1,1) × 60 gives a speed of about 84.9.
        rigidBodyCache.velocity = new Vector3(0f, 1f, 1f) * 60f;
        rigidBodyCache.angularVelocity = new Vector3(0f, angularVelocity, 0f);
        // Raised to match the spin rate, since Rigidbody clamps angular velocity to
        // maxAngularVelocity and the default limit is below 100 rad/s.
        rigidBodyCache.maxAngularVelocity = angularVelocity;
                        
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", this);

        // Gives the flight 2.5 s to play out, then returns the object to the pool without calling
        // NextState.
        yield return new WaitForSeconds(2.5f);
        LsObjectPool.Static.Return(this.gameObject);
    }

    /// <summary>
    /// Picks a knight id with one weighted roll. Each chanceNN is the running total of its own band
    /// and all earlier ones, and the first total above the roll wins. With the defaults, 10001
    /// covers 0..4999 and each 2 percent id covers 200 values, so the other 21 bands end at 9200.
    /// </summary>
    public int DetermineKnightIdByChance()
    {
        int chance00 = (int)(spawnPercent_10001 * 100f);
        int chance01 = (int)(spawnPercent_10002 * 100f) + chance00;
        int chance02 = (int)(spawnPercent_10003 * 100f) + chance01;
        int chance03 = (int)(spawnPercent_10004 * 100f) + chance02;
        int chance04 = (int)(spawnPercent_10005 * 100f) + chance03;

        int chance05 = (int)(spawnPercent_20001 * 100f) + chance04;
        int chance06 = (int)(spawnPercent_20002 * 100f) + chance05;
        int chance07 = (int)(spawnPercent_20003 * 100f) + chance06;
        int chance08 = (int)(spawnPercent_20004 * 100f) + chance07;
        int chance09 = (int)(spawnPercent_20005 * 100f) + chance08;

        int chance10 = (int)(spawnPercent_20011 * 100f) + chance09;
        int chance11 = (int)(spawnPercent_20012 * 100f) + chance10;
        int chance12 = (int)(spawnPercent_20013 * 100f) + chance11;
        int chance13 = (int)(spawnPercent_20014 * 100f) + chance12;
        int chance14 = (int)(spawnPercent_20015 * 100f) + chance13;

        int chance15 = (int)(spawnPercent_20021 * 100f) + chance14;
        int chance16 = (int)(spawnPercent_20022 * 100f) + chance15;
        int chance17 = (int)(spawnPercent_20023 * 100f) + chance16;
        int chance18 = (int)(spawnPercent_20024 * 100f) + chance17;
        int chance19 = (int)(spawnPercent_20025 * 100f) + chance18;

        int chance20 = (int)(spawnPercent_20031 * 100f) + chance19;
        int chance21 = (int)(spawnPercent_20032 * 100f) + chance20;

        // Roll in 0..9999, compared against the bands in hundredths of a percent. If the bands add
        // up past 10000, the ones beyond that point are never reached; a zero percent gives an
        // empty band that is skipped.
        int itemValue = UnityEngine.Random.Range(0, int.MaxValue) % 10000;
        
        if (itemValue < chance00)
        {
			return 10001;
        }
        else if (itemValue < chance01)
        {
			return 10002;
        }
        else if (itemValue < chance02)
        {
			return 10003;
        }
        else if (itemValue < chance03)
        {
			return 10004;
        }
        else if (itemValue < chance04)
        {
			return 10005;
        }
        else if (itemValue < chance05)
        {
			return 20001;
        }
        else if (itemValue < chance06)
        {
			return 20002;
        }
        else if (itemValue < chance07)
        {
			return 20003;
        }
        else if (itemValue < chance08)
        {
			return 20004;
        }
        else if (itemValue < chance09)
        {
			return 20005;
        }
        else if (itemValue < chance10)
        {
			return 20011;
        }
        else if (itemValue < chance11)
        {
			return 20012;
        }
        else if (itemValue < chance12)
        {
			return 20013;
        }
        else if (itemValue < chance13)
        {
			return 20014;
        }
        else if (itemValue < chance14)
        {
			return 20015;
        }
        else if (itemValue < chance15)
        {
			return 20021;
        }
        else if (itemValue < chance16)
        {
			return 20022;
        }
        else if (itemValue < chance17)
        {
			return 20023;
        }
        else if (itemValue < chance18)
        {
			return 20024;
        }
        else if (itemValue < chance19)
        {
			return 20025;
        }
        else if (itemValue < chance20)
        {
			return 20031;
        }
        else if (itemValue < chance21)
        {
			return 20032;
        }
        else
        {
            // With the defaults, rolls 9200..9999 land here; with the default id this lifts 10001
            // from 50 to 58 percent.
            return defaultSpawnKnight;
        }
    }
}
