// Stands in for the engine's Animator: no animation is played; speed is kept, triggers and rebinds do nothing.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public void SetTrigger(string name) { }
        public void Rebind() { }
    }
}
