/*
 * Base spell that drives its phases through LsState; StartSpell restarts at READY unless a cast is
 * still active, and DEACTIVE clears the onActive flag.
 */
using UnityEngine;
using System.Collections;

public class N5Spell : LsState<N5Spell.SpellState>
{
	public   enum Type
	{
		METHO = 0,
		SPEAR_TRAP,
		HEAL,
		FIREBALL,
		END,
	}

	public enum SpellState
	{
		READY = 0,
		ACTIVE = 1,
		END,
		DEACTIVE,
	}

	public Type typeSpell;
	public float duration = 2.0f;
	[HideInInspector] public bool onActive;

	public void StartSpell()
	{
		if (onActive)
		{
			return;
		}

		// Drops coroutines still left from an earlier cast before the state machine starts again.
		StopAllCoroutines();
		
		Goto(SpellState.READY);
	}

	public void Cancel()
	{
		SetNextState(SpellState.DEACTIVE);
	}
	
	#region - state -

	private IEnumerator DEACTIVE_STATE()
	{
		onActive = false;
		yield return null;
	}

	#endregion
}
