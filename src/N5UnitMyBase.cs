/*
 * Moves the player's knight over the field with Rigidbody physics. Public commands such as Fire,
 * Capture, RunAway, Retreat and Redirect set a speed, a direction or a target and then request a
 * state through SetNextState. These commands only record the request; the switch happens when the
 * running loop sees m_State change. Steering loops run once per physics step, turning velocity and
 * facing toward a target, and skip their work while isPause is set. InitUnit loads the texture,
 * the damage and at most one skill from the knight table, and TryJumpOver uses that skill to move
 * the knight past a block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Player knight driven by its states. Each state runs as a NAME_STATE coroutine that loops
/// until m_State changes, then calls NextState.
/// </summary>
public class N5UnitMyBase : N5Unit<N5UnitMyBase.State> {
    public enum State {
        READY,
        FIRE,
        RETREAT,
        CAPTURE,
        REDIRECT,
        RUN_AWAY,
        END
    }
    
    public enum SkillType
    {
        NONE,
        CRITICAL,
        BUFF_SPEED,
        BUFF_CRITICAL,
        BUFF_FORTRESS,
        CLONE,
        JUMP_OVER,
        END,
    }
    
    /// <summary>
    /// Per-knight skill settings from the knight table. For JUMP_OVER, value1 is the chance in
    /// percent and value2 the active time in seconds.
    /// </summary>
    public struct SkillData
    {
        public SkillType skillType;
        public int value1;
        public int value2;
    }

    /// <summary>
    /// Read by the steering loops; set by SetPause.
    /// </summary>
    [HideInInspector]
    public bool isPause = false;

    /// <summary>
    /// -1 until InitUnit stores the table id.
    /// </summary>
    [HideInInspector]
    public int tableId = -1;
    
    public Texture[] arrayKnightTexture;
    public SkinnedMeshRenderer skMeshBody;

    /// <summary>
    /// InitUnit sets this to the level; SetBaseDamage can override it later.
    /// </summary>
    protected int baseDamage = 1;
    
    [HideInInspector]
    public float buffCriticalChance = 0f;

    public float fireDelay = 0.5f;
    /// <summary>
    /// Base launch speed. Fire scales it by 1 + speedupRatio, and the CAPTURE, RUN_AWAY and
    /// REDIRECT exits use 1.25 times it.
    /// </summary>
    public float fireSpeed = 5f;
    
    /// <summary>
    /// Target speed: FIRE eases the body toward it and RETREAT runs at 1.5 times it. IncreaseSpeed
    /// scales it.
    /// </summary>
    protected float speedCurrent;
    /// <summary>
    /// Set by Redirect and read by REDIRECT_STATE, which holds the knight at positionRedirect while
    /// it turns to face directionRedirect.
    /// </summary>
    protected Vector3 directionRedirect;
    protected Vector3 positionRedirect;
    protected Animator animControl;
    
    /// <summary>
    /// Passed to FindJumpOverPosition. InitUnit sets it true, and CoroutineJumpoverTimeCheck clears
    /// it once the jump-over active time has run out.
    /// </summary>
    protected bool isForwardJumpOver = true;

    /// <summary>
    /// One entry per skill type, of the knight InitUnit last set up.
    /// </summary>
    protected Dictionary<SkillType, SkillData> dicSkill = new Dictionary<SkillType, SkillData>();

    protected void Awake() {
        base.Awake();
        
        // First Animator among the children; trigger and speed calls go to it.
        this.animControl = this.gameObject.GetComponentInChildren<Animator>();

        SphereCollider collider = this.gameObject.GetComponent<SphereCollider>();
        // Collision radius comes from shared config, not from the prefab.
        collider.radius = N5Config.Static.unitRadius;
        
        Rigidbody rigidBody = this.gameObject.GetComponent<Rigidbody>();
        // Continuous dynamic detection keeps the fast-moving knight from passing through thin
        // colliders between physics steps.
        rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }
    
    protected void OnEnable() {
        // On pooled reuse, stops any state loop, jump-over or blink coroutine left from the
        // previous life before restarting.
        StopAllCoroutines();

        SkinnedMeshRenderer[] arrayRenderer = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer aRenderer in arrayRenderer) {
            // CoroutineBlink can leave renderers hidden, so all of them are shown again.
            aRenderer.enabled = true;
        }
        
        // CAPTURE and RUN_AWAY move the object to layer 20; this puts it back on the unit layer.
        LsUtil.SetLayerRecursively(this.gameObject, LayerMask.NameToLayer("unit"));
        SetNextState(State.READY);
        // Requests READY and starts its loop, so the knight sits idle until a command arrives.
        NextState();
    }

    private void OnCollisionStay(Collision inCollider) {
        // OnCollisionStay repeats every physics step while the contact holds, so the grounded
        // event and the READY request fire again each step until the contact ends.
        if (inCollider.gameObject.layer == 13) {
            LsEventListener.Broadcast("EVENT_UNIT_GROUNDED", this);
            SetNextState(State.READY);
        }
    }
    
    public void Fire(float speedupRatio) {
        // The body must be non-kinematic for the velocity below to move it.
        rigidBodyCache.isKinematic = false;
        // Re-aims along the current forward with world up, which removes any roll.
        transformCache.LookAt(transformCache.position + transformCache.forward, Vector3.up);

        // For example, fireSpeed 5 and speedupRatio 0.4 give 7; a ratio of 0 gives fireSpeed.
        speedCurrent = (fireSpeed + fireSpeed * speedupRatio);
        rigidBodyCache.velocity = transformCache.forward * speedCurrent;

        SetNextState(State.FIRE);
    }
    
    public void Fire(Vector3 inDirection, float speedupRatio) {
        rigidBodyCache.isKinematic = false;
        transformCache.LookAt(transformCache.position + inDirection, Vector3.up);

        speedCurrent = (fireSpeed + fireSpeed * speedupRatio);
        // inDirection is not normalized, so its length scales the speed; a unit vector gives
        // exactly speedCurrent.
        rigidBodyCache.velocity = inDirection * speedCurrent;

        SetNextState(State.FIRE);
    }

    public void Capture(Vector3 inTarget) {
        // Faces world -z. The body is left as it is here; CAPTURE_STATE makes it kinematic for the
        // hop.
        transformCache.LookAt(transformCache.position + -Vector3.forward, Vector3.up);

        speedCurrent = fireSpeed;
        // Capture shares retreatTarget with Retreat, and CAPTURE_STATE steers toward it.
        retreatTarget = inTarget;

        SetNextState(State.CAPTURE);
    }
    
    public void RunAway(Vector3 inTarget) {
        transformCache.LookAt(transformCache.position + -Vector3.forward, Vector3.up);

        speedCurrent = fireSpeed;
        // Read only by RUN_AWAY_STATE.
        runAwayTarget = inTarget;

        SetNextState(State.RUN_AWAY);
    }

    public void Redirect(Vector3 inDirection, Vector3 inPosition) {
        // Ignored in any other state, so a redirect only turns a knight that is in FIRE.
        if (m_State == State.FIRE) {
            this.directionRedirect = inDirection;
            this.positionRedirect = inPosition;

            SetNextState(State.REDIRECT);
        }
    }
    
    public void SetTriggerOnAnimator(string inTrigger) {
        this.animControl.SetTrigger(inTrigger);
    }

    public void SetAnimatorSpeed(float inSpeed) {
        this.animControl.speed = inSpeed;
    }

    public void IncreaseSpeed(float inRatio) {
        // Multiplies, so calls compound: 5 scaled by 1.2 twice gives 7.2.
        this.speedCurrent *= inRatio;
    }
    
    public float GetSpeedCurrent() {
        return this.speedCurrent;
    }
    
    public void InitUnit(int inTableId, int inLevel, int colorID) {        
        Texture[] arrayTexture = arrayKnightTexture;
        // An index past the end clamps to the last texture. With 4 textures, colorID 9 uses index
        // 3.
        colorID = (colorID >= arrayTexture.Length) ? (arrayTexture.Length - 1) : colorID;
        skMeshBody.material.mainTexture = arrayTexture[colorID];

        baseDamage = inLevel;
        this.tableId = inTableId;
        // Cleared first, so a pooled knight keeps no skill from its previous table id.
        dicSkill.Clear();
        
        int skillType   = N5Data.Static.GetSkillTypeFromKnightTable(inTableId);
        int skillValue1 = N5Data.Static.GetSkillValueFromKnightTable_1(inTableId);
        int skillValue2 = N5Data.Static.GetSkillValueFromKnightTable_2(inTableId);
        
        // NONE leaves the dictionary empty, which makes IsSpecialKnight false. The table gives at
        // most one skill, so the dictionary holds zero or one entry.
        if (skillType != (int)SkillType.NONE) {
            SkillData skillData = new SkillData();
        
            skillData.skillType = (SkillType)skillType;
            skillData.value1 = skillValue1; 
            skillData.value2 = skillValue2;
            
            if (!dicSkill.ContainsKey(skillData.skillType)) {
                dicSkill.Add(skillData.skillType, skillData);
            }
        }
        
        // A freshly set-up knight may jump forward again until its active time runs out during
        // FIRE.
        isForwardJumpOver = true;
    }

    public bool IsSpecialKnight() {
        return dicSkill.Keys.Count > 0;
    }

    public bool HaveSkill(SkillType inSkill) {
        return dicSkill.ContainsKey(inSkill); 
    }
    
    public int GetSkillValue_1(SkillType inSkill) {
        // int.MaxValue marks a skill this knight does not have.
        return HaveSkill(inSkill) ? dicSkill[inSkill].value1 : int.MaxValue; 
    }

    public int GetSkillValue_2(SkillType inSkill) {
        return HaveSkill(inSkill) ? dicSkill[inSkill].value2 : int.MaxValue; 
    }
    
    public int GetBaseDamage() {
        return this.baseDamage;
    }
    
    public void SetBaseDamage(int inDamage) {
        this.baseDamage = inDamage;
    }
    
    public int GetTableId() {
        return this.tableId;
    }

    protected Vector3 retreatTarget = Vector3.zero;
    protected Vector3 runAwayTarget = Vector3.zero;

    public void Retreat(Vector3 inTarget) {
        // Only the target changes; speed and velocity carry over from the current state.
        retreatTarget = inTarget;
        SetNextState(State.RETREAT);
    }
    
    public void SetPause(bool isPause) {
        this.isPause = isPause;
        // Kinematic freezes the body in place, and the steering loops skip their work while
        // paused.
        rigidBodyCache.isKinematic = isPause;
    }
    
    public void TryJumpOver(N5UnitBlock targetBlock) {
        int    jumpChance    = GetSkillValue_1(SkillType.JUMP_OVER);
        int    jumpActiveTime = GetSkillValue_2(SkillType.JUMP_OVER);
        
        // Rolls 0..99 against value1: value1 is the chance in percent.
        if (UnityEngine.Random.Range(0, 100) < jumpChance) {
            N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;
            
            if (enemyForce) {
                Vector3 jumpPosition = enemyForce.FindJumpOverPosition(transformCache.position, targetBlock, isForwardJumpOver);
            
                // A vector within 0.1 of the world origin is taken to mean no position was found.
                if (jumpPosition.sqrMagnitude > 0.01f) {
                    // Started by name, so it runs alongside the state loop.
                    StartCoroutine("CoroutineJumpOver", jumpPosition); 
                }
            }
        }    
    }
    
    IEnumerator CoroutineJumpOver(Vector3 jumpPosition) {
        // Saved so the run carries on with the same motion after the jump.
        Vector3 velocityPrev = rigidBodyCache.velocity;
        Vector3 angularVelocityPrev = rigidBodyCache.angularVelocity;

        // Kinematic so physics does not fight the iTween move.
        rigidBodyCache.isKinematic = true;
                       
        N5FxControl.PlayOnce("CFXM_JumpOver", transformCache.position + Vector3.up*2f, 0.5f);
        yield return new WaitForSeconds(0.20f);
        
        iTween.MoveTo(this.gameObject, jumpPosition, 0.2f);
        N5FxControl.PlayOnce("CFXM_JumpOver", jumpPosition + Vector3.up*2f, 0.5f);

        // 0.25 s covers the 0.2 s move, so the whole jump takes 0.45 s.
        yield return new WaitForSeconds(0.25f);
        
        rigidBodyCache.isKinematic = false;
        rigidBodyCache.velocity = velocityPrev;
        rigidBodyCache.angularVelocity = angularVelocityPrev ;
    }
    
    IEnumerator CoroutineJumpoverTimeCheck() {
        float timeAccum = 0f;
        // Active time in seconds, counted in frame time only while this coroutine runs. FIRE_STATE
        // starts it and stops it when FIRE ends, so time outside FIRE does not count and a new
        // FIRE starts the count from zero.
        int activeTime = GetSkillValue_2(SkillType.JUMP_OVER);
        
        while (timeAccum < activeTime) {
            timeAccum += Time.deltaTime;
            
            yield return null;
        }
        
        // Stays false until InitUnit runs again.
        isForwardJumpOver = false;
    }
    
    /// <summary>
    /// Loops until stopped, hiding the renderers on every third frame (frames 3, 6, 9, ...) and
    /// showing them on the others.
    /// </summary>
    IEnumerator CoroutineBlink() {
        SkinnedMeshRenderer[] arrayRenderer = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        int aCount = 0;
        
        while (true) {
            aCount++;

            foreach (SkinnedMeshRenderer aRenderer in arrayRenderer) {
                if ((aCount % 3) == 0) {
                    if (aRenderer.enabled)
                        aRenderer.enabled = false;
                }
                else {
                    if (!aRenderer.enabled)
                        aRenderer.enabled = true;
                }
            }

            yield return null;
        }
    }
    
    protected IEnumerator READY_STATE() {
        while (m_State == State.READY) {
            yield return null;
        }
        
        NextState();
    }
    
    protected IEnumerator CAPTURE_STATE() {
        SetTriggerOnAnimator("run");
        
        Vector3 velocityPrev = Vector3.zero;
        Vector3 positionPrev = Vector3.zero;
        
        this.gameObject.layer = 20; // 20 : none-collider

        // Both tween legs start from here, and the knight is snapped back to it when the hop ends.
        Vector3 startPosition = transformCache.position;
        Vector3 targetPosition = transformCache.position;
        Vector3 startScale = transformCache.localScale;

        // Hop peak: 10 up and 1 toward +z from the start.
        targetPosition.y += 10f;
        targetPosition.z += 1f;
        
        // Kinematic with no constraints, so the tweens can move, scale and spin the object freely;
        // the saved constraints are restored afterwards.
        rigidBodyCache.isKinematic = true;

        RigidbodyConstraints oldConstraints = rigidBodyCache.constraints;
        rigidBodyCache.constraints = RigidbodyConstraints.None;

        // The rise and the 1.75× scale-up take 0.5 s, while the 360° spin lasts 1 s and spans both
        // legs.
        TweenPosition tweenPosition = null;
        tweenPosition = TweenPosition.Begin(this.gameObject, 0.5f, targetPosition);
        tweenPosition.method = UITweener.Method.EaseOut;
        
        Hashtable itweenHash = LsUtiliTween.AddHash_scale(null, startScale* 1.75f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.5f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(this.gameObject, itweenHash);

        iTween.RotateAdd(this.gameObject, Vector3.up * 360f, 1.0f);

        yield return new WaitForSeconds(0.5f);

        // Falls back to the start and scales back down over the second 0.5 s.
        tweenPosition = TweenPosition.Begin(this.gameObject, 0.5f, startPosition);
        tweenPosition.method = UITweener.Method.EaseIn;

        Hashtable itweenHash2 = LsUtiliTween.AddHash_scale(null, startScale );
        itweenHash2 = LsUtiliTween.AddHash_time(itweenHash2, 0.5f);
        itweenHash2 = LsUtiliTween.AddHash_easetype(itweenHash2, iTween.EaseType.easeInCubic);
        iTween.ScaleTo(this.gameObject, itweenHash2);

        yield return new WaitForSeconds(0.5f);

        rigidBodyCache.constraints = oldConstraints;
        rigidBodyCache.isKinematic = false;
        // Leaves along its facing at 1.25 × fireSpeed, for example 6.25 when fireSpeed is 5.
        rigidBodyCache.velocity = transformCache.forward * fireSpeed * 1.25f;
        // Snaps to the exact start so any tween rounding is dropped.
        transformCache.position = startPosition;
        
        while (m_State == State.CAPTURE) {
            if (!isPause) {

                Vector3 velocityNormalized = rigidBodyCache.velocity.normalized;
            
                // look rotate
                Quaternion rotationCurrent = Quaternion.LookRotation(velocityNormalized, Vector3.up);
                // Facing eases toward the direction of travel each step.
                rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, rotationCurrent, Time.fixedDeltaTime * 20f);
            
                // velocity rotate ( smooth turn )
                Vector3 velocityCurrent = rigidBodyCache.velocity;
                Vector3 directionDirection = retreatTarget - this.transformCache.position;
                directionDirection = directionDirection.normalized;
                // Normalized before y is zeroed, so a target far above or below gives a short
                // horizontal vector. A target straight above or below gives zero and skips the
                // turn.
                directionDirection.y = 0f;
                
                if (directionDirection.sqrMagnitude > float.Epsilon) {
                    float velocityMagnitude = velocityCurrent.magnitude;
                    // Turns the direction at most fixedDeltaTime × 10 radians per step, which is
                    // 0.2 rad (about 11.5°) at a 0.02 s step; the magnitude argument 0 keeps the
                    // unit length.
                    velocityCurrent = Vector3.RotateTowards(velocityNormalized, directionDirection, Time.fixedDeltaTime * 10f, 0f);
                    
                    // Speed is kept; only the direction changes.
                    Vector3 targetVelocity = velocityCurrent.normalized * velocityMagnitude;
                    rigidBodyCache.velocity = targetVelocity;
                }
            }
            
            yield return new WaitForFixedUpdate();
        }
        
        NextState();
    }
    
    /// <summary>
    /// Same hop and steering as CAPTURE_STATE, but toward runAwayTarget and with an unpaused timer.
    /// </summary>
    protected IEnumerator RUN_AWAY_STATE() {
        SetTriggerOnAnimator("run");
        
        Vector3 velocityPrev = Vector3.zero;
        Vector3 positionPrev = Vector3.zero;
        
        this.gameObject.layer = 20; // 20 : none-collider

        Vector3 startPosition = transformCache.position;
        Vector3 targetPosition = transformCache.position;
        Vector3 startScale = transformCache.localScale;

        targetPosition.y += 10f;
        targetPosition.z += 1f;
        
        rigidBodyCache.isKinematic = true;

        RigidbodyConstraints oldConstraints = rigidBodyCache.constraints;
        rigidBodyCache.constraints = RigidbodyConstraints.None;

        TweenPosition tweenPosition = null;
        tweenPosition = TweenPosition.Begin(this.gameObject, 0.5f, targetPosition);
        tweenPosition.method = UITweener.Method.EaseOut;

        Hashtable itweenHash = LsUtiliTween.AddHash_scale(null, startScale* 1.75f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.5f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(this.gameObject, itweenHash);

        iTween.RotateAdd(this.gameObject, Vector3.up * 360f, 1.0f);

        yield return new WaitForSeconds(0.5f);

        tweenPosition = TweenPosition.Begin(this.gameObject, 0.5f, startPosition);
        tweenPosition.method = UITweener.Method.EaseIn;
        
        Hashtable itweenHash2 = LsUtiliTween.AddHash_scale(null, startScale );
        itweenHash2 = LsUtiliTween.AddHash_time(itweenHash2, 0.5f);
        itweenHash2 = LsUtiliTween.AddHash_easetype(itweenHash2, iTween.EaseType.easeInCubic);
        iTween.ScaleTo(this.gameObject, itweenHash2);

        yield return new WaitForSeconds(0.5f);

        rigidBodyCache.constraints = oldConstraints;
        rigidBodyCache.isKinematic = false;
        rigidBodyCache.velocity = transformCache.forward * fireSpeed * 1.25f;
        transformCache.position = startPosition;

        float timeAccum = 0f;
        while (m_State == State.RUN_AWAY) {
            if (!isPause) {

                Vector3 velocityNormalized = rigidBodyCache.velocity.normalized;
            
                // look rotate
                Quaternion rotationCurrent = Quaternion.LookRotation(velocityNormalized, Vector3.up);
                rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, rotationCurrent, Time.fixedDeltaTime * 20f);
            
                // velocity rotate ( smooth turn )
                Vector3 velocityCurrent = rigidBodyCache.velocity;
                Vector3 directionDirection = runAwayTarget - this.transformCache.position;
                directionDirection = directionDirection.normalized;
                directionDirection.y = 0f;
                
                if (directionDirection.sqrMagnitude > float.Epsilon) {
                    float velocityMagnitude = velocityCurrent.magnitude;
                    velocityCurrent = Vector3.RotateTowards(velocityNormalized, directionDirection, Time.fixedDeltaTime * 10f, 0f);
                    
                    Vector3 targetVelocity = velocityCurrent.normalized * velocityMagnitude;
                    rigidBodyCache.velocity = targetVelocity;
                }
                
                timeAccum += Time.deltaTime;
                
                // After more than 5 s of unpaused running, the knight goes back to the pool while
                // still in RUN_AWAY.
                if (timeAccum > 5f) {
                    // return to pool
                    LsObjectPool.Static.Return(this.gameObject);
                }
            }
            
            yield return new WaitForFixedUpdate();
        }
        
        NextState();
    }
    protected IEnumerator RETREAT_STATE() {
        Vector3 velocityPrev = Vector3.zero;
        
        while (m_State == State.RETREAT) {
            if (!isPause) {
                // Steers only while moving. A zero velocity is replaced by the last non-zero one
                // so the knight cannot stall. On entry velocityPrev is zero, so a knight already
                // at rest stays at rest.
                if (rigidBodyCache.velocity != Vector3.zero) {
                    velocityPrev = rigidBodyCache.velocity;
                    
                    Vector3 velocityNormalized = rigidBodyCache.velocity.normalized;
                
                    // look rotate
                    Quaternion rotationCurrent = Quaternion.LookRotation(velocityNormalized, Vector3.up);
                    rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, rotationCurrent, Time.fixedDeltaTime * 20f);
                
                    // velocity rotate ( smooth turn )
                    Vector3 velocityCurrent = rigidBodyCache.velocity;
                    Vector3 directionDirection = retreatTarget - this.transformCache.position;
                    directionDirection = directionDirection.normalized;
                    directionDirection.y = 0f;
                    
                    if (directionDirection.sqrMagnitude > float.Epsilon) {
                        float velocityMagnitude = velocityCurrent.magnitude;
                        velocityCurrent = Vector3.RotateTowards(velocityNormalized, directionDirection, Time.fixedDeltaTime * 10f, 0f);
                        
                        // Speed is forced to 1.5 × speedCurrent rather than kept, so 5 gives 7.5.
                        Vector3 targetVelocity = velocityCurrent.normalized * speedCurrent * 1.5f;  // retreat speed up
                        rigidBodyCache.velocity = targetVelocity;
                    }
                }
                else {
                    rigidBodyCache.velocity = velocityPrev;
                }
            }
            
            yield return new WaitForFixedUpdate();
        }
        
        NextState();
    }
    
    protected IEnumerator FIRE_STATE() {
        SetTriggerOnAnimator("run");

        // Only knights with the jump-over skill count down their active time.
        if (HaveSkill(SkillType.JUMP_OVER)) 
            StartCoroutine("CoroutineJumpoverTimeCheck");
        
        Vector3 velocityPrev = Vector3.zero;
        
        while (m_State == State.FIRE) {
            if (!isPause) {
                if (rigidBodyCache.velocity != Vector3.zero) {
                    velocityPrev = rigidBodyCache.velocity;
                    
                    Vector3 velocityNormalized = rigidBodyCache.velocity.normalized;
                
                    // look rotate
                    Quaternion rotationCurrent = Quaternion.LookRotation(velocityNormalized, Vector3.up);
                    rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, rotationCurrent, Time.fixedDeltaTime * 20f);
                
                    // velocity speed up ( except redirect )
                    Vector3 velocityCurrent = rigidBodyCache.velocity;
                    Vector3 targetVelocity = velocityCurrent.normalized * speedCurrent;
                    // Eases speed toward speedCurrent while keeping direction. Each step closes a
                    // fixedDeltaTime fraction of the gap, 2 percent at 0.02 s, so after a redirect
                    // the speed drifts from 1.25 × fireSpeed back to speedCurrent.
                    rigidBodyCache.velocity = Vector3.Lerp(rigidBodyCache.velocity, targetVelocity, Time.fixedDeltaTime * 1f);
                }
                else {
                    // Restores the last non-zero velocity if the body was stopped.
                    rigidBodyCache.velocity = velocityPrev;
                }
            }
            
            yield return new WaitForFixedUpdate();
        }
        
        // Stopped by name so only FIRE time counts toward the jump-over limit.
        StopCoroutine("CoroutineJumpoverTimeCheck");
        NextState();
    }
    
    protected IEnumerator REDIRECT_STATE() {
        // Snaps to the redirect point once on entry.
        transformCache.position = positionRedirect;
        
        float timeAccumulated = 0f;
        
        while (m_State == State.REDIRECT) {
            // Held in place every step, paused or not, while it turns.
            rigidBodyCache.velocity = Vector3.zero;
            rigidBodyCache.angularVelocity = Vector3.zero;
            
            if (!isPause) {
                // look rotate
                Quaternion rotationCurrent = Quaternion.LookRotation(directionRedirect, Vector3.up);
                rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, rotationCurrent, Time.fixedDeltaTime * 20f);
                
                // After about 0.25 s of unpaused time, the knight asks to fire again.
                if (timeAccumulated > 0.25f) {
                    SetNextState(State.FIRE);
                }
                
                timeAccumulated += Time.fixedDeltaTime;
            }
            
            yield return new WaitForFixedUpdate();
        }
        
        // Launches on exit whatever the next state is, along directionRedirect × fireSpeed × 1.25.
        // It uses fireSpeed rather than speedCurrent, so the Fire speedup ratio is not carried
        // into this launch.
        rigidBodyCache.velocity = directionRedirect * fireSpeed * 1.25f;
        NextState();
    }
}
