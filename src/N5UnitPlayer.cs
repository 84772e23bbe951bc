/*
 * Runs the player's launcher as a state machine. Screen touches become an aim line on the ground,
 * and a volley of knights built from the inventory is fired one by one, then waited on and
 * recalled. Each state coroutine polls m_State and calls NextState when it leaves. Input calls
 * (StartAim, Drag, LockAim, Attack, CancelAim) and LsEventListener events (groundings, princess
 * spells, field spawns, clones) request state changes. Four unit lists are shared throughout:
 * groundings are counted against fired units plus clones to end the volley, and the WAIT and
 * RETREAT timeouts force every unit down. Buffs run once per volley before firing and leave sums
 * that the firing delay, animator speed and unit movement read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// NOTE : 유닛 상태
public class N5UnitPlayer : N5Unit<N5UnitPlayer.State>
{
    /// <summary>
    /// Units built for the current volley from the inventory in ATTACK_STATE, sorted and already
    /// reduced by fortress absorption; IDLE_STATE clears it each turn.
    /// </summary>
    public List<N5UnitMyBase> listUnitAll = new List<N5UnitMyBase>();

    /// <summary>
    /// The subset of listUnitAll actually launched, in firing order; together with listUnitClone it
    /// is what EVENT_UNIT_GROUNDED counts arrivals against.
    /// </summary>
    public List<N5UnitMyBase> listUnitFired = new List<N5UnitMyBase>();

    /// <summary>
    /// Knights spawned on the field that walk to the retreat point; unlike the other lists
    /// IDLE_STATE leaves it alone, so entries stay until they ground or the next ATTACK_STATE
    /// credits them to the inventory.
    /// </summary>
    public List<N5UnitMyBase> listUnitField = new List<N5UnitMyBase>(); 

    /// <summary>
    /// Clones created by CoroutineCloneKnight during a volley; each one raises the number of
    /// groundings needed to finish the volley.
    /// </summary>
    public List<N5UnitMyBase> listUnitClone = new List<N5UnitMyBase>(); 

    // 화살표 Mark Transform
    public Transform arrowMark;

    // 후퇴지점 Transform
    public Transform retreatPoint;

    /// <summary>
    /// AIM_STATE sets its aim angle and ATTACK_STATE reads it back as the launch direction for
    /// every unit.
    /// </summary>
    public N5GuideLine guideLine;

    /// <summary>
    /// Main aim segment; AIM_LOCK_STATE tints its material red while the aim is locked.
    /// </summary>
    public LineRenderer lineRenderer;

    /// <summary>
    /// Draws the part of a long drag nearest the press point, which the main line leaves out; see
    /// AIM_STATE.
    /// </summary>
    public LineRenderer lineRendererOffset;

    public ParticleSystem particleLevelup;

    /// <summary>
    /// Captured once in Awake so OnEnable and EVENT_ENABLE_RT_SHADOW can switch shadow casting
    /// without searching the children again.
    /// </summary>
    private MeshRenderer[] arrayMeshRenderer;

    /// <summary>
    /// Screen position the aim starts from, already shifted by StartAim's search; AIM_STATE
    /// measures the drag from here.
    /// </summary>
    private Vector3 clickPosition;

    /// <summary>
    /// Ground point under clickPosition, fixed for the whole aim and used as the start of the fire
    /// direction.
    /// </summary>
    private Vector3 clickPositionWorld;

    private Vector3 clickPositionWorldInput;

    /// <summary>
    /// Latest drag position in screen coordinates, written by Drag and read every frame by
    /// AIM_STATE.
    /// </summary>
    private Vector3 currentPosition;

    private Camera cameraMain;

    private List<Vector3> listVelocityTemp = new List<Vector3>();

    private List<Vector3> listAngularVTemp = new List<Vector3>();

    // 스킬 사용 여부
    private bool onSkillThunder;

    /// <summary>
    /// While set, fired units and clones are paused and the ATTACK, WAIT and RETREAT loops hold.
    /// </summary>
    private bool onSkillSpearTrap;

    /// <summary>
    /// Single-bit mask built in Awake so every raycast here hits only the ground_touch layer.
    /// </summary>
    private int layerMaskGroundTouch;

    /// <summary>
    /// Shared by GetWorldFromScreen and IsHitGround; each raycast overwrites it.
    /// </summary>
    private RaycastHit hitInfo;

    private Vector3 fireDirection;

    /// <summary>
    /// Position of the first fired unit or clone to ground in a volley; CoroutineMoveNext pans
    /// toward its x.
    /// </summary>
    private Vector3 firstArrivedPosition;

    /// <summary>
    /// Groundings of fired units and clones in the current volley; reset in IDLE_STATE and Reset.
    /// </summary>
    private int arrivedCount;

    private Animator animControl;

    /// <summary>
    /// True only while IDLE_STATE is in its loop; StartAim refuses to aim at any other time.
    /// </summary>
    private bool IdleInited;

    private bool enemyReady;

    /// <summary>
    /// Set once every fired unit and clone has grounded; EVENT_UNIT_GROUNDED and WAIT_STATE use it
    /// to end the stage.
    /// </summary>
    private bool unitArriveAll;
    
    /// <summary>
    /// When true, neither ATTACK_STATE nor WAIT_STATE recalls units automatically once no monsters
    /// remain.
    /// </summary>
    private bool dontRetreat;

    /// <summary>
    /// Sum of BUFF_SPEED fire values as fractions, e.g. values 20 and 30 give 0.5; it shortens the
    /// firing delay and speeds up the animator.
    /// </summary>
    private float fireSpeedupSum;

    /// <summary>
    /// Sum of BUFF_SPEED move values as fractions, passed to Fire for every launched unit and
    /// clone.
    /// </summary>
    private float moveSpeedupSum;

    /// <summary>
    /// Fraction of a 1280-pixel height: 1280 × 0.15 = 192 pixels, the distance StartAim first
    /// shifts the touch by and the fixed length AIM_STATE uses for the offset line.
    /// </summary>
    private const float constDefaultDragOffsetScreen = 0.15f;

    /// <summary>
    /// Share of the drag that the main aim line covers: 1 for short drags, 192 / drag length for
    /// long ones.
    /// </summary>
    private float defaultOffsetRatio;

    /// <summary>
    /// 상태 
    /// </summary>
    public enum State {
        READY,          // 스테이지 시작시 대기 상태
        IDLE,           // 유닛(기사) 발사조준 대기 상태
        AIM,            // 유닛 발사 조준 상태(클릭 ~ 클릭유지(드래그))
        AIM_LOCK,       // 유닛 발사 조준 후 정지 상태(클릭 ~ 릴리즈(방향유지))
        ATTACK,         // 발사 상태
        RETREAT,        // 후퇴명령 상태
        WAIT,           // 발사 완료 대기 상태
        BREAK,          // 게임 브레이크 상태
        /// <summary>
        /// STAGE_END_STATE passes straight through this state back to IDLE.
        /// </summary>
        STAGE_END,
        END
    };

    private IEnumerator CoroutineAuto()
    {
        yield return null;
    }

    private void SetAutoPlay()
    {
    }
  
    #region 초기화 관련 함수
    private void Awake() 
    {
        base.Awake();

        cameraMain = Camera.main;
        // Shifting 1 by the layer index gives a mask containing that layer alone.
        layerMaskGroundTouch = 1 << LayerMask.NameToLayer("ground_touch");

        // Subscribes this component to the events whose names match the EVENT_ methods below;
        // OnDestroy removes all of them at once.
        LsEventListener.AddListener("EVENT_UNIT_GROUNDED"           , this);
        LsEventListener.AddListener("EVENT_PRINCESS_SKILL"          , this);
        LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD"   , this);
        LsEventListener.AddListener("EVENT_UNIT_RETREAT"            , this);
        LsEventListener.AddListener("EVENT_NEXT_WAVE"               , this);
        LsEventListener.AddListener("EVENT_ENABLE_RT_SHADOW"        , this);
        LsEventListener.AddListener("EVENT_CLONE_KNIGHT"            , this);

        animControl = GetComponentInChildren<Animator>();

        arrayMeshRenderer = gameObject.GetComponentsInChildren<MeshRenderer>();
    }

    private void Start()
    {
        // Both aim lines start hidden; AIM_STATE shows them on its first ground hit.
        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);
    }
    
    private void OnEnable()
    {
        // Stops any state or helper coroutine left over from before the object was disabled, so
        // READY starts clean.
        StopAllCoroutines();
        Goto(State.READY);

        // Shadow casting follows the light control's current setting each time the object is
        // enabled; with no light control the renderers are left as they are.
        if(N5LightControl.Static) {
            foreach(MeshRenderer aRenderer in arrayMeshRenderer) {
                aRenderer.shadowCastingMode = N5LightControl.Static.IsEnableRTShadow() ?
                    UnityEngine.Rendering.ShadowCastingMode.On :
                    UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }
    
    private void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }
    #endregion //초기화 관련 함수


    #region Public Functions
    /// <summary>
    /// 조준을 시작합니다.
    /// </summary>
    /// <param name="inClick">입력 좌표</param>
    /// <returns>조준선이 그려지면 true를 반환합니다.</returns>
    public bool StartAim(Vector3 inClick)
    {
        // Aiming is refused outside the IDLE loop and while either princess spell is active.
        if(IdleInited == false || onSkillThunder || onSkillSpearTrap) {
            return false;
        }

        bool isHitted = false;

        // Starts the search 192 pixels below the touch, in Unity's bottom-up screen coordinates,
        // so the aim origin sits under the finger.
        var adjustedInput = inClick - Vector3.up * 1280f * constDefaultDragOffsetScreen;

        // Up to ten raycasts, each 19.2 pixels higher: offsets −192, −172.8 … −19.2. If all of
        // them miss, the last step brings adjustedInput back to the touch itself, and the method
        // returns false without changing state.
        for(int aIndex = 0; aIndex < 10; ++aIndex) {
            isHitted = GetWorldFromScreen(adjustedInput, out clickPositionWorld);

            if(isHitted) {
                break;
            } else {
                adjustedInput += Vector3.up * 1280f * constDefaultDragOffsetScreen / 10f;
            }
        }

        clickPosition = adjustedInput;

        if(isHitted) {
            SetNextState(State.AIM);

            // Starting with no drag makes AIM_STATE nudge currentPosition one pixel up on its
            // first frame.
            currentPosition = clickPosition;
            return true;
        }

        return false;
    }

    /// <summary>
    /// 조준을 취소합니다.
    /// </summary>
    public void CancelAim()
    {
        // Works from any state other than IDLE: it requests IDLE and hides both lines and the
        // guide.
        if(m_State != State.IDLE) {
            SetNextState(State.IDLE);
            
            lineRenderer.gameObject.SetActive(false);
            lineRendererOffset.gameObject.SetActive(false);
            guideLine.gameObject.SetActive(false);
        }
    }

    // 게임을 시작합니다.
    public void StartGame()
    {
        // Drops whatever state coroutine is running, including READY's wait, before entering IDLE.
        StopAllCoroutines();
        Goto(State.IDLE);
    }
    
    public void Reset()
    {
        // A copy is iterated because EVENT_UNIT_GROUNDED removes field knights from listUnitField
        // during the loop. Each unit goes through the normal grounding path, so field knights are
        // credited and the others return to the pool.
        List<N5UnitMyBase> listUnitTemp = new List<N5UnitMyBase>();
        listUnitTemp.AddRange(listUnitFired);
        listUnitTemp.AddRange(listUnitField);
        listUnitTemp.AddRange(listUnitClone);

        foreach(var aUnit in listUnitTemp) {
            EVENT_UNIT_GROUNDED(aUnit);
        }

        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);

        guideLine.gameObject.SetActive(false);

        dontRetreat = false;

        arrivedCount = 0;

        listUnitAll.Clear();
        listUnitField.Clear();
        listUnitFired.Clear();
        listUnitClone.Clear();

        StopAllCoroutines();

        // Rebind returns the animator to its default pose and parameters.
        animControl.Rebind();

        SetAutoPlay();
    }

    /// <summary>
    /// 유닛의 자동 후퇴를 중단시킵니다.
    /// </summary>
    /// <param name="isSet">중단할 경우 true</param>
    public void SetDontRetreat(bool isSet)
    {
        dontRetreat = isSet;
    }
    
    public void LockAim(bool isLock)
    {
        // Only toggles between AIM and AIM_LOCK; calls in any other state do nothing.
        if(m_State == State.AIM && isLock)
            SetNextState(State.AIM_LOCK);

        if(m_State == State.AIM_LOCK && isLock == false)
            SetNextState(State.AIM);
    }

    public void Drag(Vector3 inPosition)
    {
        currentPosition = inPosition;
    }

    public void Attack()
    {
        // Has an effect only after StartAim has succeeded, that is in AIM or AIM_LOCK.
        if(m_State != State.AIM && m_State != State.AIM_LOCK)
            return;

        SetNextState(State.ATTACK);

        LsEventListener.Broadcast("EVENT_UI_KNIGHT_ANIMATION", "run");
    }

    public bool IsHitGround(Vector3 inScreenPos)
    {
        // 바닥에 클릭이 되었는지 체크함
        Ray aRay = cameraMain.ScreenPointToRay(inScreenPos);

        // Same ground-only raycast as GetWorldFromScreen but without returning the point; it still
        // overwrites hitInfo.
        return Physics.Raycast(aRay, out hitInfo, float.MaxValue, layerMaskGroundTouch);        
    }

    public void LevelupEffect() {
        // Activating, clearing and then playing with children restarts the effect from the
        // beginning even if it was mid-play.
        particleLevelup.gameObject.SetActive(true);
        particleLevelup.Clear();
        particleLevelup.Play(true);
    }

    public bool IsThereAddUnitInField()
    {
        // Counts field knights still walking to the retreat point.
        return listUnitField.Count > 0;
    }

    public bool CanControlAim()
    {
        return GetState() == State.IDLE;
    }

    #endregion Public Functions

    #region Private Function

    /// <summary>
    /// 유닛 테이블로부터 유닛을 생성합니다.
    /// </summary>
    /// <param name="tableId">생성할 유닛의 테이블 번호</param>
    /// <returns>생성된 유닛</returns>
    private N5UnitMyBase AddUnitFromTable(int tableId)
    {
        // Prefab name, color id and power come from the knight table row; the color id is passed
        // to InitUnit as its skill type.
        string prefabName = N5Data.Static.GetPrefabFromKnightTable(tableId);
        int skillType = N5Data.Static.GetColorIDFromKnightTable(tableId);
        int unitPower = N5Data.Static.GetPowerFromKnightTable(tableId);

        // Taken from the object pool by prefab name; the paths in this class give it back with
        // LsObjectPool.Static.Return, and callers activate it when it enters play.
        GameObject objUnit = LsObjectPool.Static.Take(prefabName);
        N5UnitMyBase myUnit = objUnit.GetComponent<N5UnitMyBase>();

        myUnit.InitUnit(tableId, unitPower, skillType);

        return myUnit;
    }

    /// <summary>
    /// 전열 스킬 처리.
    /// </summary>
    private void ApplyBuffFortress()
    {
        List<N5UnitMyBase> listFortress = new List<N5UnitMyBase>();
        List<N5UnitMyBase> listTemp = new List<N5UnitMyBase>();

        foreach(var aUnit in listUnitAll) {
            if(aUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS)) {
                listFortress.Add(aUnit);
            }
        }

        foreach(var fortUnit in listFortress) {

            // unit count to up
            int unitCount = fortUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_FORTRESS);

            // unit damage to up
            float unitDamage = fortUnit.GetSkillValue_2(N5UnitMyBase.SkillType.BUFF_FORTRESS) * 0.01f;

            // unit count to up
            int absorbedCount = 0;

            // unit damage to up
            int damageValue = 0;
            
            // buff target units
            listTemp.Clear();

            damageValue += fortUnit.GetBaseDamage();

            // Candidates are every unit whose table row is not of type "sp", in listUnitAll order,
            // which ATTACK_STATE has sorted. The list is rebuilt for each holder, so a later
            // fortress holder only sees units that earlier holders left behind.
            foreach(var aUnit in listUnitAll) {
                var isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", aUnit.tableId);
                if(isSpecial == false) {
                    listTemp.Add(aUnit);
                }
            }

            // The count is checked after the increment, so one non-"sp" unit is absorbed even when
            // the skill value is 0 or less. Absorbed units are removed from listUnitAll, never
            // fired, and go back to the pool.
            foreach(var aUnit in listTemp) {
                damageValue += aUnit.GetBaseDamage();

                listUnitAll.Remove(aUnit);
                LsObjectPool.Static.Return(aUnit.gameObject);
                
                ++absorbedCount;

                if(absorbedCount >= unitCount) {
                    break;
                }
            }

            // The extra 0.5 pushes most fractional results up. Example: values 2 and 20 give
            // unitCount 2 and unitDamage 0.2; own damage 101 plus absorbed 40 and 60 makes 201,
            // and 201 × 1.2 + 0.5 = 241.7 rounds to 242.
            int targetDamage = Mathf.RoundToInt(damageValue * (1f + unitDamage) + 0.5f);
            
            fortUnit.SetBaseDamage(targetDamage);
        }
    }

    /// <summary>
    /// 속업 스킬 처리.
    /// </summary>
    private void ApplyBuffSpeedup()
    {
        // The sums restart on every volley.
        fireSpeedupSum = 0;
        moveSpeedupSum = 0;

        foreach(var aUnit in listUnitAll) {
            if(aUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_SPEED) == false)
                continue;

            int fireValue = aUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_SPEED);
            int moveValue = aUnit.GetSkillValue_2(N5UnitMyBase.SkillType.BUFF_SPEED);

            // A value of int.MaxValue from GetSkillValue is skipped, so a missing value adds
            // nothing.
            if(fireValue != int.MaxValue) {
                fireSpeedupSum += fireValue * 0.01f;
            }

            if(moveValue != int.MaxValue) {
                moveSpeedupSum += moveValue * 0.01f;
            }
        }
        
        // Multiplies the current animator speed, e.g. 1 becomes 1.5 for a sum of 0.5; ATTACK_STATE
        // sets it back to 1 after firing, so the boost does not compound across volleys.
        if(fireSpeedupSum > 0f) {    	
    		animControl.speed += animControl.speed * fireSpeedupSum;
        }
    }

    /// <summary>
    /// 치명타 스킬 처리.
    /// </summary>
    private void ApplyBuffCritical()
    {
        float damageValue = 0.0f;

        // 치명타 초기화
        foreach(var aUnit in listUnitAll) {
            // Reset first so the special knights skipped below end with 0 rather than a previous
            // volley's value.
            aUnit.buffCriticalChance = 0;
        }

        foreach(var aUnit in listUnitAll) {
            if(aUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_CRITICAL) == false)
                continue;

            // Values from all holders add up, e.g. 10 and 15 give 0.25, and that same chance goes
            // to every non-special unit, the holders included.
            damageValue = damageValue +
                aUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_CRITICAL) * 0.01f;
        }

        // 특수주력 유닛제외
        foreach(var aUnit in listUnitAll) {
            if(aUnit.IsSpecialKnight())
                continue;

            aUnit.buffCriticalChance = damageValue;
        }
    }

    /// <summary>
    /// 화면 좌표를 월드 좌표로 변환시킵니다.
    /// </summary>
    /// <param name="inScreenPos">화면 좌표</param>
    /// <param name="inWorldPos">월드 좌표</param>
    /// <returns>화면 좌표 위치에 바닥 면이 있을 경우 true를 반환합니다.</returns>
    private bool GetWorldFromScreen(Vector3 inScreenPos, out Vector3 inWorldPos)
    {
        // 바닥에 클릭이 되었는지 체크함
        Ray aRay = cameraMain.ScreenPointToRay(inScreenPos);

        // Ray from the camera through the screen point, unlimited length, ground_touch layer only.
        bool isHitted = Physics.Raycast(aRay, out hitInfo, float.MaxValue, layerMaskGroundTouch);

        // The out value is zero on a miss; callers check the return value.
        inWorldPos = Vector3.zero;

        if(isHitted) {
            inWorldPos = hitInfo.point;

            return true;
        }

        return false;
    }

    /// <summary>
    /// 팬 이동이 필요할 경우 팬 이동을 처리합니다.
    /// </summary>
    private void CheckAndMoveToNextPosition()
    {
        // Stopped and started by name so a pan still running from a previous volley is replaced
        // instead of running twice.
        StopCoroutine("CoroutineMoveNext");
        StartCoroutine("CoroutineMoveNext");
    }

    /// <summary>
    /// 팬 이동 코루틴
    /// </summary>
    private IEnumerator CoroutineMoveNext()
    {
        // Waits until the first fired unit or clone has grounded and set firstArrivedPosition.
        while(arrivedCount < 1) {
            yield return null;
        }

        var targetTo = transformCache.position;

        // Only x moves, clamped to −10…10; y and z stay where they are.
        targetTo.x = firstArrivedPosition.x;
        targetTo.x    = Mathf.Clamp(targetTo.x, -10, 10);

        while(true) {
            // Each frame covers 10 × deltaTime of the remaining gap, about a sixth at 60 fps, so
            // the pan eases out; it snaps to the target once the gap is under 0.001 units (squared
            // 1e-6).
            transformCache.position = Vector3.Lerp(transformCache.position, targetTo, Time.deltaTime * 10f);

            var length = transformCache.position - targetTo;
            
            if(length.sqrMagnitude < 0.000001f) {
                transformCache.position = targetTo;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 사용 가능한 유닛이 존재하는지 체크합니다.
    /// </summary>
    /// <returns>있을 경우 true를 반환합니다.</returns>
    private bool IsThereActiveUnit()
    {
        bool hasActiveUnit = false;

        // A unit in listUnitAll counts while its GameObject is active; EVENT_UNIT_GROUNDED
        // deactivates units as they land.
        foreach(var aUnit in listUnitAll) {
            if(aUnit.gameObject.activeSelf) {
                hasActiveUnit = true;
                break;
            }
        }

        // Clones still flying and field knights still on their way to the retreat point keep the
        // recall going.
        return hasActiveUnit || listUnitClone.Exists(aUnit => aUnit.gameObject.activeSelf) || listUnitField.Count > 0;
    }
    
    /// <summary>
    /// Fired units and clones count toward the end of the volley; field knights return to the pool
    /// and are credited to the inventory; any other unit only returns to the pool. Reset and the
    /// WAIT and RETREAT timeouts also call this directly to force every unit down.
    /// </summary>
    private void EVENT_UNIT_GROUNDED(N5UnitMyBase inArrived)
    {

        if(listUnitFired.Contains(inArrived) || listUnitClone.Contains(inArrived)) {
            arrivedCount++;

            if(arrivedCount == 1) {
                firstArrivedPosition = inArrived.transform.position;
            }

            // Example: with five fired units and one clone, the sixth grounding sets
            // unitArriveAll. A clone added later raises the target.
            if(arrivedCount >= listUnitFired.Count + listUnitClone.Count) {
                LsEventListener.Broadcast("EVENT_UI_KNIGHT_ANIMATION", "idle");
                
                unitArriveAll = true;
            }                
        } else if(listUnitField.Contains(inArrived)) {
            LsObjectPool.Static.Return(inArrived.gameObject);

            listUnitField.Remove(inArrived);

            // Whether the knight is new is read before AddUnitByLevel adds it, so the broadcast
            // reports the state before this arrival.
            bool unitFirst = !N5Inven.Static.HaveAlreadyKnight(inArrived.GetTableId());

            N5Inven.Static.AddUnitByLevel(inArrived.GetTableId());

            LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", inArrived.GetTableId(), unitFirst);
        } else {
            LsObjectPool.Static.Return(inArrived.gameObject);
        }
        
        // Unity's object test, which is false for a destroyed object.
        if(inArrived) {
            inArrived.gameObject.SetActive(false);
        }

        // On the final arrival every unit in listUnitAll goes back to the pool, including ones
        // that were never fired, and so does every clone.
        if(unitArriveAll) {
            SetNextState(State.STAGE_END);

            foreach(var unitBase in listUnitAll) {
                LsObjectPool.Static.Return(unitBase.gameObject);
            }
            foreach(var unitBase in listUnitClone) {
                LsObjectPool.Static.Return(unitBase.gameObject);
            }
        }        
    }

    /// <summary>
    /// 필드에 기사를 소환합니다.
    /// </summary>
    /// <param name="inPosition">소환할 위치</param>
    /// <param name="tableId">테이블 아이디</param>
    public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
    {
        // 현재 레벨에서 생성 가능한 최대 기사 Lv 체크
        int maxKnightLevel = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        N5UnitMyBase myUnit = AddUnitFromTable(tableId);

        myUnit.gameObject.SetActive(true);

        // Placed at the arrow mark's height, the same height at which fired units are launched.
        inPosition.y = arrowMark.transform.position.y;
        myUnit.transform.position = inPosition;

        listUnitField.Add(myUnit);
        
        // Capture receives the retreat point; when this knight grounds, EVENT_UNIT_GROUNDED takes
        // the listUnitField branch.
        myUnit.Capture(retreatPoint.position);

		N5FxControl.PlayOnce ("CFX_GroundSmokeExplosionAlt", inPosition, 5.0f);
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GET_KNIGHT);
    }

    // 재상님 스킬 사용 체크
    private void EVENT_PRINCESS_SKILL(bool enableSkill, N5Spell.Type inSpell)
    {
        if(enableSkill == true) {
            if(inSpell == N5Spell.Type.METHO) {
                onSkillThunder = true;

                // A thunder spell during a volley recalls units at once; the flag also stops
                // further shots in ATTACK_STATE and blocks StartAim and the IDLE loop.
                if(m_State == State.ATTACK || m_State == State.WAIT) {
                    SetNextState(State.RETREAT);
                }
            }

			if(inSpell == N5Spell.Type.SPEAR_TRAP) {
				onSkillSpearTrap = true;

				// Pauses fired units and clones only; unfired units in listUnitAll are untouched,
				// and the ATTACK, WAIT and RETREAT loops hold while the flag is set.
				foreach(var aUnit in listUnitFired) {
					aUnit.SetPause(true);
				}
				foreach (var aUnit in listUnitClone) {
					aUnit.SetPause(true);
				}
			}

        } else {
            // Any disable clears both flags together and unpauses fired units and clones,
            // whichever spell ended.
            onSkillThunder = false;
            onSkillSpearTrap = false;

			foreach(var aUnit in listUnitFired) {
				aUnit.SetPause(false);
			}
			foreach (var aUnit in listUnitClone) {
				aUnit.SetPause(false);
			}
        }
    }

    private void EVENT_MONSTER_APPROACH_WARNING(bool inEnable)
    {
        // warn ready
        if(inEnable) {
            // Triggers only on enable; turning the warning off leaves the animator alone.
            animControl.SetTrigger("alert");
        }
    }
    
    private void EVENT_UNIT_RETREAT()
    {
        // A recall is honored only during a volley; requests in IDLE, AIM or other states are
        // ignored.
        if(m_State == State.WAIT || m_State == State.ATTACK) {
            SetNextState(State.RETREAT);
        }
    }

    private void EVENT_NEXT_WAVE(int inWave, bool alreadyFinal)
    {
    }

    private void EVENT_ENABLE_RT_SHADOW(bool inEnable)
    {
        // Requires the light control to exist, as OnEnable does, but applies the event's flag
        // rather than the control's setting.
        if(N5LightControl.Static) {
            foreach(MeshRenderer aRenderer in arrayMeshRenderer) {
                aRenderer.shadowCastingMode = inEnable ?
                    UnityEngine.Rendering.ShadowCastingMode.On :
                    UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }

    }

    /// <summary>
    /// 클론 유닛 이벤트
    /// </summary>
    /// <param name="inUnit">클론 스킬을 사용한 유닛</param>
    private void EVENT_CLONE_KNIGHT(N5UnitMyBase inUnit)
    {
        // Started by name, so StopAllCoroutines in Reset, StartGame and OnEnable also cancels a
        // clone that is still animating.
        StartCoroutine("CoroutineCloneKnight", inUnit);
    }

    /// <summary>
    /// 클론 유닛 생성 코루틴
    /// </summary>
    /// <param name="inUnit">클론 스킬을 사용한 유닛</param>
    private IEnumerator CoroutineCloneKnight(N5UnitMyBase inUnit)
    {
        var spawnPosition = inUnit.transform.position;

        N5FxControl.PlayOnce("CFXM_Clone", spawnPosition + Vector3.up * 1f, 0.5f);

        // The CLONE skill's first value is the knight table id used for the clone.
        int spawnKnightId = inUnit.GetSkillValue_1(N5UnitMyBase.SkillType.CLONE);

        N5UnitMyBase unitClone = AddUnitFromTable(spawnKnightId);

        unitClone.gameObject.SetActive(true);

        // Added before the animation, so the clone already counts toward the groundings needed to
        // end the volley.
        listUnitClone.Add(unitClone);
        
        // Grows to 1.75 × scale in 0.25 s while spinning 1.8 to 2.2 turns over 0.5 s, then shrinks
        // back to the start scale in the remaining 0.25 s, so the spin ends as the shrink does.
        float scaleTarget   = 1.75f;
        float animDuration  = 0.25f;

        unitClone.transform.position = spawnPosition;

        Vector3 startScale = unitClone.transform.localScale;

        // 확대
        var itweenHash = LsUtiliTween.AddHash_scale(null, startScale * scaleTarget);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, animDuration);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);

        iTween.ScaleTo(unitClone.gameObject, itweenHash);

        // Add Rotation
        iTween.RotateAdd(
            unitClone.gameObject,
            Vector3.up * 360 * UnityEngine.Random.Range(1.8f, 2.2f),
            animDuration * 2f
            );

        yield return new WaitForSeconds(animDuration);

        // 축소
        itweenHash = LsUtiliTween.AddHash_scale(null, startScale * 1f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, animDuration);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeInCubic);

        iTween.ScaleTo(unitClone.gameObject, itweenHash);

        yield return new WaitForSeconds(animDuration);

        // The clone receives only the move speed sum, not the guide line direction that fired
        // units get.
        unitClone.Fire(moveSpeedupSum);
    }
    #endregion //Private Functions

    #region Coroutines
    private IEnumerator READY_STATE()
    {
        // 이쪽에선 상태가 바뀌기 까지 대기.
        while(m_State == State.READY) {
            yield return null;
        }

        NextState();
    }
    
    private IEnumerator IDLE_STATE()
    {
        // Per-volley state is reset here; listUnitField is kept so field knights survive between
        // turns.
        unitArriveAll = false;
        enemyReady = false;
        arrivedCount = 0;
        
        guideLine.gameObject.SetActive(false);

        // Opens StartAim; cleared again when the loop exits.
        IdleInited = true;

        listUnitAll.Clear();
        listUnitFired.Clear();
        listUnitClone.Clear();

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);

        StartCoroutine("CoroutineAuto");

        while(m_State == State.IDLE) {
            // A thunder spell keeps the loop here until it ends.
            while(onSkillThunder) {
                yield return null;
            }

            yield return null;
        }

        // On leaving IDLE, normally for AIM, the guide line is shown and refreshed before aiming.
        guideLine.gameObject.SetActive(true);
        guideLine.Aiming();    // update aiming            

        IdleInited = false;

        NextState();
    }
    
    private IEnumerator AIM_STATE()
    {
        // 에이밍 시작
        float anglePrev = 0f;

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        while(m_State == State.AIM) {
            // A zero-length drag would give no fire direction, so the current point is moved one
            // pixel up.
            if(clickPosition == currentPosition) {
                currentPosition = clickPosition + Vector3.up;
            }

            // Calc World Touch Position
            Vector3 currentPositionWorld;
            bool isHitted = GetWorldFromScreen(currentPosition, out currentPositionWorld);

            float lengthBetween = (currentPosition - clickPosition).magnitude;
            // Same 192 pixels as StartAim's offset. Drags longer than 211.2 pixels (192 × 1.1) set
            // the ratio to 192 / length, e.g. 384 pixels gives 0.5; shorter drags use 1.
            float offsetBetween = 192;
            if(lengthBetween > offsetBetween * 1.1f) {
                defaultOffsetRatio = offsetBetween / lengthBetween;
            } else {
                defaultOffsetRatio = 1f;
            }

            // NOTE : 바닥에 터치가 되었을 경우에만 발사선 갱신하기
            if(isHitted) {
                Vector3 clickPositionWorldTemp = clickPositionWorld;

                // Both ends are pulled 10 units toward the camera so the lines draw in front of
                // the ground.
                var firstPoint = clickPositionWorld +
                    (Camera.main.transform.position - clickPositionWorld).normalized * 10;
                var endPoint = currentPositionWorld +
                    (Camera.main.transform.position - currentPositionWorld).normalized * 10;
                // The main line runs from the ratio point to the drag point, and the offset line
                // covers the rest back to the press point; with ratio 1 the offset line has zero
                // length.
                lineRenderer.SetPosition(0, firstPoint + (endPoint - firstPoint) * defaultOffsetRatio);
                lineRenderer.SetPosition(1, endPoint);

                lineRendererOffset.SetPosition(0, firstPoint + (endPoint - firstPoint) * defaultOffsetRatio);
                lineRendererOffset.SetPosition(1, firstPoint);

                if(lineRenderer.gameObject.activeSelf == false) {
                    lineRenderer.gameObject.SetActive(true);
                    lineRendererOffset.gameObject.SetActive(true);
                }

                // World-space direction from the press point to the current ground point.
                fireDirection = currentPositionWorld - clickPositionWorld;
                fireDirection = fireDirection.normalized;

                // Unsigned angle from +z, given the sign of the x component: (1,0,1) gives +45 and
                // (−1,0,1) gives −45.
                float angleBetween = Vector3.Angle(Vector3.forward, fireDirection);
                float dotProduct = Vector3.Dot(fireDirection, Vector3.right);
                angleBetween = dotProduct > 0 ? angleBetween : -angleBetween;

	            guideLine.UpdateAimDirection(angleBetween);

                anglePrev = angleBetween;
            }
            yield return null;
        }

        // 완료
        NextState();
    }

    private IEnumerator AIM_LOCK_STATE()
    {
        // The red tint marks a locked aim and is set back to white when the state is left.
        lineRenderer.material.color = Color.red;

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        while(m_State == State.AIM_LOCK) {
            yield return null;
        }
        lineRenderer.material.color = Color.white;

        // 완료
        NextState();
    }

    private IEnumerator ATTACK_STATE()
    {
        animControl.SetTrigger("attack");

        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);
        guideLine.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        LsEventListener.Broadcast("EVENT_PLAYER_FIRED");

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.ATTACK);

        // 쓸만큼 썼으니,
        if(listUnitField.Count > 0) {
            // Field knights still walking when a new volley starts are credited to the inventory
            // at once and returned to the pool, with the same first-time flag as
            // EVENT_UNIT_GROUNDED.
            Debug.LogWarning("ATTACK_STATE - unit field count - " + listUnitField.Count);

            // 해당유닛은 들어가있다고 봐야함.
            foreach(var aUnit in listUnitField) {
                Debug.LogWarning(aUnit.gameObject.activeSelf);

                bool unitFirst = !N5Inven.Static.HaveAlreadyKnight(aUnit.GetTableId());

                N5Inven.Static.AddUnitByLevel(aUnit.GetTableId());

                LsObjectPool.Static.Return(aUnit.gameObject);

                LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", aUnit.GetTableId(), unitFirst);
            }
            
            listUnitField.Clear();
        }

        // 여기서 부터 시작
        var enemyForce = N5GameMaster.Static.enemyForce;
        
        // Sort order: "sp" knights first, then ascending skill type, then ascending power. E.g. an
        // "sp" knight of type 3 comes before a non-"sp" knight of type 1, and of two type-1
        // knights with power 50 and 80, the 50 fires first.
        var arrayUnitType = N5Inven.Static.GetUnitList();
        arrayUnitType.Sort((lUnit, rUnit) => {
            bool isLspStage = N5Data.Static.IsTypeFromKnightTable("sp", lUnit.tableID);
            bool isRspStage = N5Data.Static.IsTypeFromKnightTable("sp", rUnit.tableID);

            // sp 기사가 앞으로 오게 함.
            if(isLspStage != isRspStage) {
                return isLspStage ? -1 : 1;
            }

            int lUnitType = N5Data.Static.GetSkillTypeFromKnightTable(lUnit.tableID);
            int rUnitType = N5Data.Static.GetSkillTypeFromKnightTable(rUnit.tableID);

            if(lUnitType != rUnitType) {
                return lUnitType < rUnitType ? -1 : 1;
            }

            return N5Data.Static.GetPowerFromKnightTable(lUnit.tableID).CompareTo(
                   N5Data.Static.GetPowerFromKnightTable(rUnit.tableID));
        });

        foreach(var aUnit in arrayUnitType) {
            listUnitAll.Add(AddUnitFromTable(aUnit.tableID));
        }

        // Runs on the freshly built list with fortress first, so absorbed units no longer add
        // speed or receive critical chance.
        ApplyBuffFortress();
        ApplyBuffSpeedup();
        ApplyBuffCritical();

        float fireDelayMaster = N5Config.Static.fireDelayDefault;
        // The delay shrinks with fire speed and is clamped between fireDelayMin and the default,
        // e.g. default 0.4 and sum 0.5 give 0.2; sums of 1 or more fall to the minimum.
        float fireDelay = Mathf.Clamp(fireDelayMaster * (1f - fireSpeedupSum), N5Config.Static.fireDelayMin, fireDelayMaster);

        bool stopFire = false;

        for(int aIndex = 0; aIndex < listUnitAll.Count; ++aIndex) {
            N5UnitMyBase myUnit = listUnitAll[aIndex];
            
            // Firing stops on thunder or a recall, or, once no monsters remain, after six units
            // (indexes 0–5) have gone.
            stopFire = onSkillThunder || m_State == State.RETREAT || (enemyForce.IsThereAnyMonster() == false && aIndex > 5);

            if(stopFire)
                break;

            // The spear trap holds the next shot; this wait does not count toward the delay.
            while(onSkillSpearTrap)
                yield return null;

            var fireDirection = guideLine.GetCurrentAimDirection();

            myUnit.gameObject.SetActive(true);
            myUnit.Fire(fireDirection, moveSpeedupSum);
            // Set after Fire so the unit starts at the launch mark.
            myUnit.transform.position = arrowMark.transform.position;
            
            listUnitFired.Add(myUnit);

            // No wait follows the last unit. Between shots it waits on fixed updates until the
            // summed fixedDeltaTime reaches fireDelay plus 1 %, e.g. 0.303 s for a 0.3 s delay.
            if(aIndex < listUnitAll.Count - 1) {
                float accumTime = 0;
                float randomTable = fireDelay * 0.01f;
                while(true) {
                    accumTime += Time.fixedDeltaTime;
                    
                    if(accumTime < fireDelay + randomTable) {
                        yield return new WaitForFixedUpdate();
                    } else {
                        break;
                    }
                }
            }
        }

        // The 0.2 s pause happens only when the loop ran to the end without stopping.
        if(stopFire == false) {
            yield return new WaitForSeconds(0.2f);
        }

        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);

        // Resets the speed raised by ApplyBuffSpeedup.
        animControl.speed = 1;
        animControl.SetTrigger("idle");

        // NOTE : dontRetreat / 계속 발사 스킬이 있으면 자동 후퇴가 중단된다. (공주 스킬은 자동 후퇴)
        if(dontRetreat == false) {
            // With auto recall on, thunder or an empty field recalls at once; otherwise a volley
            // still in ATTACK moves on to WAIT.
            if(onSkillThunder || enemyForce.IsThereAnyMonster() == false) {
                SetNextState(State.RETREAT);
            }
        }

        if(m_State == State.ATTACK) {
            SetNextState(State.WAIT);
        }

        NextState();

        yield return null;
    }
 
    private IEnumerator RETREAT_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);

        animControl.SetTrigger("Spell_Thunder");

        // Waits 0.25 s after the animation trigger before recalling units.
        yield return new WaitForSeconds(0.25f);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.RECALL);
                
        // Only units still active are sent back, because grounded ones have been deactivated.
        for(int aIndex = 0; aIndex < listUnitAll.Count; ++aIndex) {
            var myUnit = listUnitAll[aIndex];
            
            if(myUnit.gameObject.activeSelf) {
                myUnit.Retreat(retreatPoint.position);
            }
        }

        for(int aIndex = 0; aIndex < listUnitClone.Count; ++aIndex) {
            var myUnit = listUnitClone[aIndex];
            
            if(myUnit.gameObject.activeSelf) {
                myUnit.Retreat(retreatPoint.position);
            }
        }

        // Units get a second to start back before they are moved to layer 20 and the completion
        // checks begin.
        yield return new WaitForSeconds(1);

        foreach(var unitBase in listUnitAll) {
            unitBase.gameObject.layer = 20;
        }

        // Timing starts after the 1.25 s of waits above; frames held by the spear trap are not
        // counted.
        float accumTime = 0;
        while(m_State == State.RETREAT) {
            while(onSkillSpearTrap) {
                yield return null;
            }

            // 현재 유닛이 남아있는지 체크함.
            if(IsThereActiveUnit() == false) {
                SetNextState(State.STAGE_END);
            }

            // After 30 s every remaining unit is forced through the grounding path and all lists
            // are cleared; a copy is iterated because EVENT_UNIT_GROUNDED removes field knights
            // from listUnitField.
            if(accumTime > 30.0f) {
                List<N5UnitMyBase> listUnitTemp = new List<N5UnitMyBase>();
                listUnitTemp.AddRange(listUnitFired);
                listUnitTemp.AddRange(listUnitField);
                listUnitTemp.AddRange(listUnitClone);

                foreach(var aUnit in listUnitTemp) {
                    EVENT_UNIT_GROUNDED(aUnit);
                }
                
                listUnitFired.Clear();
                listUnitField.Clear();
                listUnitClone.Clear();

                SetNextState(State.STAGE_END);
            }

            accumTime += Time.deltaTime;

            yield return null;
        }

        NextState();
    }

    private IEnumerator WAIT_STATE()
    {
        bool speedUp    = false;
        bool recallTip  = false;

        float accumTime = 0;

        // Starts panning toward the first landing of this volley.
        CheckAndMoveToNextPosition();

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        
        var enemyForce = N5GameMaster.Static.enemyForce;

        while(m_State == State.WAIT) {
            // 속업 스킬
            if(speedUp == false && accumTime > N5Config.Static.speedIncreaseTime) {
                speedUp = true;
                
                LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", true);

                for(int aIndex = 0; aIndex < listUnitAll.Count; ++aIndex) {
                    listUnitAll[aIndex].IncreaseSpeed(N5Config.Static.speedIncreaseRatio);
                }
            }

            // 후퇴 안내(뉴비용)
            if(recallTip == false && accumTime > N5Config.Static.recallTipDisplayTime) {
                recallTip = true;
                            
                LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", true);
            }

            accumTime += Time.deltaTime;

            // 후퇴명령
            if(dontRetreat == false && enemyForce.IsThereAnyMonster() == false) {
                SetNextState(State.RETREAT);
            }
            
            // 도착.
            if(unitArriveAll == true) {
                SetNextState(State.STAGE_END);
            }

            // 120초 제한 체크
            if(accumTime > 120f) {
                List<N5UnitMyBase> listUnitTemp = new List<N5UnitMyBase>();
                listUnitTemp.AddRange(listUnitFired);
                listUnitTemp.AddRange(listUnitField);
                listUnitTemp.AddRange(listUnitClone);

                foreach(var aUnit in listUnitTemp) {
                    EVENT_UNIT_GROUNDED(aUnit);
                }
                
                listUnitFired.Clear();
                listUnitField.Clear();
                listUnitClone.Clear();

                SetNextState(State.STAGE_END);
            }

            // accumTime advances before this hold, so frames spent under the spear trap do not
            // count toward the timers.
            while(onSkillSpearTrap) {
                yield return null;
            }

            yield return null;
        }

        // NOTE : 이전 상태와 관련없이 tip과 speedup 표시는 갱신되도록 조치함
        LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", false);
        LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", false);

        NextState();
    }

    private IEnumerator STAGE_END_STATE()
    {
        // Announces the end of the volley and goes straight back to IDLE.
        LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");

        SetNextState(State.IDLE);
        NextState();

        yield return null;
    }
    
    private IEnumerator BREAK_STATE()
    {
        // 이쪽에선 상태가 바뀌기 까지 대기.
        while(m_State == State.BREAK) {
            yield return null;
        }

        NextState();
    }
    #endregion //Coroutine
}
