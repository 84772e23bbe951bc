/*
 * Heal spell run as state coroutines. READY moves straight to ACTIVE, which plays the heal
 * particles and sound, waits two seconds, then broadcasts the HP recovery event. END returns the
 * spell to DEACTIVE and announces that the heal has finished.
 */
using UnityEngine;
using System.Collections;

public class N5SpellHeal : N5Spell {
	public ParticleSystem	particleHeal;
	N5EnemyForce			enemyForce;

	void Awake() {
		enemyForce = GetComponent<N5EnemyForce>();
	}	

	void OnDestroy() {
		LsEventListener.RemoveListener (this);
	}

	IEnumerator READY_STATE() {
		SetNextState (SpellState.ACTIVE);
		NextState();
		yield return null;
	}

	IEnumerator ACTIVE_STATE() {
		onActive = true;
		particleHeal.gameObject.SetActive (true);
		// Clear before Play removes particles left over from an earlier cast.
		particleHeal.Clear ();
		particleHeal.Play (true);

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_HEAL);
		yield return new WaitForSeconds (2f);

		LsEventListener.Broadcast ("EVENT_RECOVER_HP");

		SetNextState (SpellState.END);
		NextState();
	}

	IEnumerator END_STATE() {
		Goto (SpellState.DEACTIVE);
		LsEventListener.Broadcast ("EVENT_SPELL_END", Type.HEAL);
		yield return null;
	}
}
