// Stands in for the engine's particles (ParticleSystem, the legacy ParticleEmitter): nothing is emitted or drawn,
// they keep their state.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren) => isPlaying = true;
        public void Clear(bool withChildren = true) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
    }

    public class ParticleEmitter : Component
    {
        public void ClearParticles() { }
        public void Emit() { }
    }
}
