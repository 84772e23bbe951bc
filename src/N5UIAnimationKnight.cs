/*
 * Registers with LsEventListener for the knight UI animation event when it wakes, sets each
 * trigger name it receives on the Animator, and unregisters when destroyed.
 */
using UnityEngine;

public class N5UIAnimationKnight : MonoBehaviour
{
    public Animator animControl;

    //---------------------------------------------

    void Awake()
    {
        LsEventListener.AddListener(N5EventMessage.EVENT_UI_KNIGHT_ANIMATION, this);
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void EVENT_UI_KNIGHT_ANIMATION(System.String inTrigger)
    {
        animControl.SetTrigger(inTrigger);
    }
}
