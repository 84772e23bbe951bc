// Stands in for the Unity engine's scene management: the scenes are the ones the host registers
// with PlayerLoop.RegisterScene; loading one destroys every object not kept by DontDestroyOnLoad
// and runs its build action.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = -1 };
        internal static void Reset() => active = new Scene { name = "", buildIndex = -1 };
        public static Scene GetActiveScene() => active;

        static int Index(string name)
        {
            int i = PlayerLoop.scenes.FindIndex(s => s.name == name);
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered.");
            return i;
        }

        public static void LoadScene(string name) => LoadScene(Index(name));
        public static void LoadScene(int index) => PlayerLoop.LoadScene(() => Load(index));
        static void Load(int index)
        {
            PlayerLoop.ClearScene();
            active = new Scene { name = PlayerLoop.scenes[index].name, buildIndex = index };
            PlayerLoop.scenes[index].build();
        }

        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(Index(name));
        // Loads at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(int index)
        {
            var op = new AsyncOperation { doneFrame = int.MaxValue };
            PlayerLoop.Post(() => { Load(index); op.doneFrame = Time.frameCount; });
            return op;
        }
    }
}
