using UnityEngine;

// Used for ingame state.
public partial class LsState<T> : MonoBehaviour
{
    // ### public propertys ###
    public LsStateMachine<T> stateMachine
    {
        // The state machine that drives this state, assigned from outside; null until set.
        get{return _stateMachine;}
        set{_stateMachine = value;}
    }

    // ### private variables ###
    private LsStateMachine<T> _stateMachine;    
}

// Used for UI state.
public abstract class LsUIState<StateType> : MonoBehaviour where StateType : class
{
    // public propterys.
    public LsUIStateMachine<StateType> stateMachine
    {
        get{return _stateMachine;}
        set{_stateMachine = value;}
    }

    // private variables.
    private LsUIStateMachine<StateType> _stateMachine;
    
    // public methods.
    public virtual void Awake() {}
    /// <summary>
    /// Empty virtual Unity hooks so subclasses override only the messages they need.
    /// </summary>
    public virtual void Start() {}
    public virtual void Update() {}
    public virtual void OnGUI() {}
    /// <summary>
    /// Enter and Exit are called by the UI state machine on transitions, not by Unity.
    /// </summary>
    public virtual void Enter() {}
    public virtual void Exit() {}
}
