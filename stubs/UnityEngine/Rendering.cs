// Stands in for the engine's rendering (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, Material, Light):
// nothing is drawn, they keep their state.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public enum LightShadows { None, Hard }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        public bool useLightProbes = true;
        Material instance;

        // As in the engine, each renderer gets its own material.
        public Material material
        {
            get => instance ?? (instance = new Material());
            set { instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex") mainTexture = value;
        }
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }
}
