/*
 * Fireball spell that sweeps one tile column of the enemy grid. StartSpell(tileX) records the
 * column; READY moves straight to ACTIVE. ACTIVE spawns pooled fire effects row by row, waits
 * delayDamage, kills every monster found in the column, waits duration, returns the effects and
 * moves to END, which leads to DEACTIVE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5SpellFireball : N5Spell
{
	public float delayDamage = 1f;
	private N5EnemyForce enemyForce;
	int attackTileX = 1;
	private List<GameObject> listThrowMark = new List<GameObject>();
	private List<N5UnitBlock> listMonsterTemp = new List<N5UnitBlock>();
	private List<GameObject> listFireball = new List<GameObject>();

	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	public void StartSpell(int tileX)
	{
		attackTileX = tileX;
		StartSpell();
	}

	#region - state -

	private IEnumerator READY_STATE()
	{
		SetNextState(SpellState.ACTIVE);
		NextState();

		yield return null;
	}

	private IEnumerator ACTIVE_STATE()
	{
		// Set here and cleared only in DEACTIVE, so StartSpell is ignored for the whole cast.
		onActive = true;

		int tileX = attackTileX;
		Vector3 tilePositionOffset = new Vector3(0, 0.5f, 0);
		listFireball.Clear();
		LsEventListener.Broadcast(
			"EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_FIRE);
		for (int tileZ = 10; tileZ >= 0 ; tileZ--)
		{
			GameObject fireObject = LsObjectPool.Static.Take("CFXM_Spell_Fire");
			// Tiles are 4 units wide, centred with +2; for tileX 1, tileZ 10 this gives (6, 0,
			// -38) from leftTop, plus the 0.5 height offset.
			Vector3 positionFromTile = new Vector3(tileX * 4f + 2f, 0, - tileZ * 4f + 2f);
			fireObject.transform.position = enemyForce.leftTop.position
				+ positionFromTile
				+ tilePositionOffset;
			fireObject.SetActive(true);
			listFireball.Add(fireObject);
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(delayDamage);

		for (int tileZ = 9; tileZ >= 0; tileZ--)
		{
			N5UnitBlock aMonster = enemyForce.GetMonster(tileX, tileZ);
			// The Contains check means a monster returned for several tiles is collected, and
			// damaged, only once.
			if (aMonster && !listMonsterTemp.Contains(aMonster))
			{
				listMonsterTemp.Add(aMonster);
			}
		}
			
		foreach (N5UnitBlock aMonster in listMonsterTemp)
		{
			aMonster.Damage(999999999, N5UnitBlock.DamagedBy.FIREBALL);
			yield return new WaitForSeconds(0.1f);
		}

		listMonsterTemp.Clear();

		float timeAccum = 0f;

		// Waits here until duration has passed, then queues END; the effects go back to the pool
		// only after this wait.
		while (m_State == SpellState.ACTIVE)
		{
			if (timeAccum > duration)
			{
				SetNextState(SpellState.END);
				break;
			}

			timeAccum += Time.deltaTime;
			yield return null;
		}

		foreach (GameObject aFireBall in listFireball)
		{
			LsObjectPool.Static.Return(aFireBall);
		}

		NextState();
	}

	private IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);
		yield return null;
	}

	#endregion
}
