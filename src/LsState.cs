/*
 * Runs a state machine through named coroutines: entering a state starts the coroutine whose name
 * is the state value plus "_STATE", so a value Idle runs Idle_STATE.
 */
using UnityEngine;

public partial class LsState<T> : MonoBehaviour
{
	protected T m_State;
	public T State
	{
		set
		{
			m_State = value;
		}
		get
		{
			return m_State;
		}
	}

	protected T m_PrevState;
	public T PrevState
	{
		get
		{
			return m_PrevState;
		}
	}

	public void InitState( T state )
	{
		SetNextState( state );
		NextState();
	}

	public void SetNextState( T state)
	{
		m_PrevState = m_State;
		m_State = state;
	}

	/// <summary>
	/// Goto does not stop the coroutine of the state being left; StopState stops only the current
	/// state's coroutine.
	/// </summary>
	public void Goto( T state )
	{
		SetNextState( state );
		NextState();
	}

	public T GetState()
	{
		return m_State;
	}

	public void StopState()
	{
		string stateName = m_State.ToString() + "_STATE";

		this.StopCoroutine( stateName );
	}

	public void NextState()
	{
		string stateName = m_State.ToString() + "_STATE";

		this.StartCoroutine( stateName );
	}
}
