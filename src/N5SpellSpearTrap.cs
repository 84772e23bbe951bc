/*
 * Spear-trap spell. A position event places the trap over a tile column. ACTIVE shakes the camera,
 * replays the trap's tweens and makes enemies in that column jump. It then deals level-scaled
 * damage after 0.75 s and hides the trap one second later. Orbit control of the camera is off for
 * the whole sequence and restored before moving to END.
 */
using UnityEngine;
using System.Collections;

public class N5SpellSpearTrap : N5Spell {
	public GameObject	objectTrap;
	int damageTileX;
	N5EnemyForce enemyForce;
	TweenPosition[] arrayTweenPosition;
	Vector3[] arrayFirstPosition;
	
	void Awake() {
		LsEventListener.AddListener("EVENT_RECENT_SPEAR_POSITION_X", this);
		// Each tween's from value is cached once so every cast can snap the children back to their
		// start pose.
		arrayTweenPosition = objectTrap.GetComponentsInChildren<TweenPosition>();
		arrayFirstPosition = new Vector3[arrayTweenPosition.Length];
		for (int i = 0; i<arrayTweenPosition.Length; ++i) {
			arrayFirstPosition[i] = arrayTweenPosition[i].from;
		}

		enemyForce = GetComponent<N5EnemyForce>();
	}
	
	void OnDestroy() {
		LsEventListener.RemoveListener(this);
	}
	
	void EVENT_RECENT_SPEAR_POSITION_X(int inTileX) {
		Vector3 pos = objectTrap.transform.position;
		// Tiles are 4 units wide measured from leftTop, plus 2 to reach the centre. For example,
		// tile 3 puts the trap at leftTop.x + 14.
		pos.x = enemyForce.leftTop.position.x + (inTileX * 4f) + 2f;
		objectTrap.transform.position = pos;
		damageTileX = inTileX;
	}
	
	IEnumerator READY_STATE() {
		SetNextState (SpellState.ACTIVE);
		NextState();
		yield return null;
	}
	
	IEnumerator ACTIVE_STATE() {
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		orbitCamera.enabled = false;
		iTween.ShakeRotation( Camera.main.gameObject, Vector3.one * 0.075f, 2f );
		onActive = true;
		objectTrap.SetActive(true);
		for(int i=0;i<arrayTweenPosition.Length;++i) {
			arrayTweenPosition[i].ResetToBeginning();
			arrayTweenPosition[i].Play(true);
			// Forcing the cached start position after Play makes the spears begin each cast from
			// rest.
			arrayTweenPosition[i].transform.localPosition = arrayFirstPosition[i];
		}

		this.enemyForce.JumpBySpearTrap(damageTileX);

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_TRAP);
		yield return new WaitForSeconds(0.75f);
		int spearDamage = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
		// Damage is clamped to at least 1, so a table value of 0 or below still does one point.
		spearDamage = (spearDamage < 1) ? 1:spearDamage;
		this.enemyForce.DamageBySpearTrap( spearDamage, damageTileX);
		yield return new WaitForSeconds(1f);
		objectTrap.SetActive(false);
		orbitCamera.enabled = true;
		// ORs in the bit for the layer named level, leaving the other culling layers as they were.
		Camera.main.cullingMask = Camera.main.cullingMask | (1 << LayerMask.NameToLayer("level"));
		SetNextState (SpellState.END);
		NextState();
	}

	
	IEnumerator END_STATE() {
		Goto (SpellState.DEACTIVE);
		yield return null;
	}
}
