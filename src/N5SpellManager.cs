/*
 * Collects every N5Spell component on its object into a dictionary keyed by spell type. It gates
 * casting with a single onSpell flag that the public Spell_ methods raise and EVENT_SPELL_END
 * clears. A spell's StartSpell runs only through EVENT_SPELL_EFFECT or, for fireball, directly.
 * The thunder and spear-trap methods only broadcast start and UI events here.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5SpellManager : MonoBehaviour {
	Dictionary<N5Spell.Type, N5Spell> dicSpell = new Dictionary<N5Spell.Type, N5Spell>();
	bool onSpell;

	void Awake() {
		LsEventListener.AddListener ("EVENT_SPELL_EFFECT", this);
		LsEventListener.AddListener ("EVENT_SPELL_END", this);

		N5Spell[] arraySpell = GetComponents<N5Spell>();
		foreach (N5Spell spell in arraySpell) {
			// Add throws if two components share a typeSpell, so each spell type may appear only
			// once on the object.
			dicSpell.Add (spell.typeSpell, spell);
		}
	}

	void OnDestroy() {
		LsEventListener.RemoveListener (this);
	}

	void EVENT_SPELL_EFFECT(N5Spell.Type inType) {
		if (dicSpell.ContainsKey (inType)) {
			dicSpell[inType].StartSpell();
		}
	}

	void EVENT_SPELL_END(N5Spell.Type inType) {
		onSpell = false;
	}

	public void Spell_Thunder() {
		LsEventListener.Broadcast ("EVENT_SPELL_START", N5Spell.Type.METHO);
		LsEventListener.Broadcast ("EVENT_UI_PRINCESS_SPELL", N5Spell.Type.METHO);
		onSpell = true;
	}

	public void Spell_SpearTrap() {
		LsEventListener.Broadcast ("EVENT_SPELL_START", N5Spell.Type.SPEAR_TRAP);
		LsEventListener.Broadcast ("EVENT_UI_PRINCESS_SPELL", N5Spell.Type.SPEAR_TRAP);
		onSpell = true;
	}

	public void Spell_Heal() {
		// Heal, unlike thunder and spear trap, sends its own effect event before the start event.
		LsEventListener.Broadcast ("EVENT_SPELL_EFFECT", N5Spell.Type.HEAL);
		LsEventListener.Broadcast ("EVENT_SPELL_START", N5Spell.Type.HEAL);
		onSpell = true;
	}

	public void Spell_Fireball(int startTileX) {
		if (dicSpell.ContainsKey (N5Spell.Type.FIREBALL)) {
			// Fireball skips the onSpell flag and the broadcasts, passing the tile column straight
			// to the spell.
			N5SpellFireball spell = dicSpell[N5Spell.Type.FIREBALL] as N5SpellFireball;
			spell.StartSpell(startTileX);
		}
	}

	/// <summary>
	/// Returns true only when no spell is in progress, the type is registered and that spell's
	/// onActive is false. An unregistered type returns false.
	/// </summary>
	public bool CanSpell( N5Spell.Type inType ) {
		if (onSpell)
			return false;

		if (dicSpell.ContainsKey (inType)) {
			return (dicSpell[inType].onActive == false);
		}

		return false;
	}

	public bool OnSpell() {
		return onSpell;
	}
}
