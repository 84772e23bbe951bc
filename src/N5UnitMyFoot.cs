/*
 * A player knight whose Awake and OnEnable only forward to N5UnitMyBase.
 */
using UnityEngine;

public class N5UnitMyFoot : N5UnitMyBase {
    void Awake() {
        base.Awake();
    }

    void OnEnable() {
        base.OnEnable();
    }
}
