/*
 * Meteor spell. ACTIVE spawns four side meteors around a point ahead of the camera plus one
 * central meteor, each randomly jittered and kept inactive, then reveals them 0.15 s apart with a
 * sound each. After a delay it shakes the camera and damages every enemy with a level-scaled
 * value. It then stays ACTIVE for duration seconds before moving to END. READY uses Goto instead
 * of SetNextState followed by NextState.
 */
using UnityEngine;
using System.Collections;

public class N5SpellThunder : N5Spell {
	public GameObject fireMeteor;	
	public GameObject fireMeteorSub;	
	N5EnemyForce	enemyForce;
	public float	delayDamage = 1f;

	void Awake() {
		enemyForce = GetComponent<N5EnemyForce>();
	}
	
	IEnumerator READY_STATE() {
		Goto (SpellState.ACTIVE);
		yield return null;
	}

	IEnumerator ACTIVE_STATE() {
		onActive = true;
		// The centre is 5 units along world forward from the camera position, whatever way the
		// camera faces.
		Vector3 electricSpawnPosition = Camera.main.transform.position + Vector3.forward * 5;

		// Offsets of ±10 on x and z put the four side meteors at the corners of a square, each
		// shifted by up to 2.5 units at random.
		GameObject objectMeteor0 = Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(10f, 0, 10f) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor0.SetActive(false);
		// One instantiation per frame spreads the five spawns across separate frames.
		yield return null;
		GameObject objectMeteor1 = Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(-10f, 0, 10f) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor1.SetActive(false);
		yield return null;
		GameObject objectMeteor2 = Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(-10f, 0, -10f) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor2.SetActive(false);
		yield return null;
		GameObject objectMeteor3 = Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(10f, 0, -10f) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor3.SetActive(false);
		yield return null;
		GameObject objectMeteor4 = Instantiate(fireMeteor, electricSpawnPosition + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor4.SetActive(false);
		yield return null;
		objectMeteor0.SetActive (true);
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		objectMeteor1.SetActive (true);
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		objectMeteor2.SetActive (true);
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		objectMeteor3.SetActive (true);
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		objectMeteor4.SetActive (true);
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);

		// With the default delayDamage of 1, the hit lands 1.5 s after the last meteor appears.
		yield return new WaitForSeconds(delayDamage * 1.5f);
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		orbitCamera.enabled = false;
		iTween.ShakeRotation( Camera.main.gameObject, Vector3.one * 0.15f, 1.25f );

		int thunderDamage = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
		// Clamped to at least 1 so a low table value still deals damage.
		thunderDamage = (thunderDamage < 1) ? 1:thunderDamage;
		enemyForce.DamageAll( thunderDamage, N5UnitBlock.DamagedBy.THUNDER );
		float timeAccum = 0;
		// The loop exits early if m_State leaves ACTIVE elsewhere. Otherwise it ends once
		// timeAccum passes duration; for example, a duration of 2 at 60 fps takes about 120
		// frames.
		while (m_State == SpellState.ACTIVE) {
			if (timeAccum > duration) {
				SetNextState (SpellState.END);
				break;
			}
			timeAccum += Time.deltaTime;
			yield return null;
		}
		// In both exit cases the orbit camera is re-enabled before NextState runs.
		orbitCamera.enabled = true;
		NextState();
	}
	
	IEnumerator END_STATE() {
		Goto (SpellState.DEACTIVE);
		yield return null;
	}
}
