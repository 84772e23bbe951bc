/*
 * Runs a block that turns units aside. When a rigidbody with N5UnitMyBase enters its trigger, the
 * unit is redirected along this block's forward axis, the block gives a short bounce, and a hit
 * effect plays at most once per 0.1 s. The READY and ALIVE state coroutines only wait for the
 * state to change before calling NextState. CRASH_WALL_STATE launches the block with physics,
 * broadcasts its removal from the tile buffer, and returns it to the object pool after 2.5 s.
 */
using UnityEngine;
using System.Collections;

public class N5UnitRedirector : N5UnitBlock
{
    /// <summary>
    /// This value is both the length of the bounce tween and the minimum real-time gap between two
    /// hit effects.
    /// </summary>
    const float constCollideSkipTime = 0.1f;

    Quaternion    localRotation;

    [HideInInspector]
    public bool spawnKnight = true;

    [HideInInspector]
    public int rewardKnightId = -1;

    float    prevCollideTime;

    //---------------------------------------------

    void Awake()
    {
        base.Awake();

        localRotation = transform.localRotation;        
    }

    void OnEnable()
    {
        base.OnEnable();

        // The rotation captured in Awake is restored on every enable, which undoes the spin a
        // crash gives the block before it returns to the pool. spawnKnight is reset on enable as
        // well.
        transform.localRotation = localRotation;

        spawnKnight = true;
    }

    void Start()
    {
        base.Start();
    }

    void OnDestroy()
    {
        base.OnDestroy();
    }

    //-------------------

    void OnTriggerEnter(Collider other)
    {
        Rigidbody rigidBody = other.gameObject.GetComponent<Rigidbody>();
        N5UnitMyBase unitBase = rigidBody ? rigidBody.GetComponent<N5UnitMyBase>() : null;

        if(rigidBody && unitBase)
        {
            Vector3 contactPoint = rigidBody.position;

            // The redirect point takes this block's x and z with the unit's own y, so the unit
            // turns here without changing height.
            unitBase.Redirect(transformCache.forward, new Vector3(transformCache.position.x, contactPoint.y, transformCache.position.z));
            
            TweenScale tweenScale = TweenScale.Begin(graphicRoot, constCollideSkipTime, scaleBackupGraphic);

            // The graphic snaps to 92.5% of its saved scale and bounces back to full scale within
            // 0.1 s.
            tweenScale.from = scaleBackupGraphic * 0.925f;

            tweenScale.method = UITweener.Method.BounceOut;            

            // Real time is used, so the effect throttle ignores Time.timeScale.
            if((Time.realtimeSinceStartup - prevCollideTime) > constCollideSkipTime)
            {
                N5FxControl.PlayOnce("CFXM_Hit_NormalMob", contactPoint, 0.5f);
                prevCollideTime = Time.realtimeSinceStartup;
            }
        }
    }

    IEnumerator READY_STATE()
    {
        while(m_State == State.READY)
        {
            yield return null;
        }

        NextState();
    }

    IEnumerator ALIVE_STATE()
    {
        while(m_State == State.ALIVE)
        {
            yield return null;
        }

        NextState();
    }

    IEnumerator CRASH_WALL_STATE()
    {
        // Tweens are removed first so that they do not fight the physics launch below.
        LsUtiliTween.RemoveTweenRecursive(gameObject);

        const float angularVelocity = 100.0f;

        rigidBodyCache.isKinematic   = false;
        rigidBodyCache.useGravity    = true;

        // Launch velocity is (0, 60, 60), about 84.9 units per second, up and forward.
        // maxAngularVelocity is raised to 100 so the 100 rad/s spin about y is not clamped to
        // Unity's low default.
        rigidBodyCache.velocity      = new Vector3(0.0f, 1.0f, 1.0f) * 60.0f;
        rigidBodyCache.angularVelocity = new Vector3(0.0f, angularVelocity, 0.0f);
        rigidBodyCache.maxAngularVelocity = angularVelocity;

        LsEventListener.Broadcast(N5EventMessage.EVENT_REMOVE_FROM_TILE_BUFFER, this);
        
        yield return new WaitForSeconds(2.5f);

        LsObjectPool.Static.Return(gameObject);
    }
}
