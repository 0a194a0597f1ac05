// Stand-in for UnityEngine.SceneManagement: scenes are names in Engine.Scenes whose objects the host builds (Engine.BuildScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        /// <summary>
        /// Only single loading exists here; Unity also has Additive, which keeps the open scenes.
        /// </summary>
        Single
    }

    public struct Scene
    {
        internal Scene(string name) => this.name = name;

        public string name { get; }
        public int buildIndex => name == null ? -1 : Engine.Scenes.IndexOf(name);
    }

    public static class SceneManager
    {
        internal static readonly Scene persistent = new Scene("DontDestroyOnLoad");
        static Scene active = new Scene("");
        static readonly List<(AsyncOperation op, string scene)> pending = new List<(AsyncOperation, string)>();

        /// <summary>
        /// This is the only scene event raised here, whereas Unity also raises sceneLoaded and
        /// sceneUnloaded.
        /// </summary>
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(Engine.Scenes[sceneBuildIndex], mode);

        // The switch happens at the start of a later frame, once allowSceneActivation is true; until then progress stays at 0.9.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.Scenes.Contains(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((op, sceneName));
            return op;
        }

        internal static void LoadPending()
        {
            foreach (var (op, scene) in pending.ToArray())
            {
                if (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    return;
                }
                pending.RemoveAt(0);
                Load(scene);
                op.progress = 1;
                op.isDone = true;
            }
        }

        static void Load(string sceneName)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.transform.parent is null && !go.destroyed && go.ownScene.name != persistent.name)
                {
                    Engine.DestroyNow(go);
                }
            }
            var old = active;
            active = new Scene(sceneName);
            int first = Engine.objects.Count;
            Engine.buildingScene = true;
            try
            {
                Engine.BuildScene?.Invoke(sceneName);
            }
            finally
            {
                Engine.buildingScene = false;
            }
            Engine.WakeUp(Engine.objects.GetRange(first, Engine.objects.Count - first));
            Engine.Safely(() => activeSceneChanged?.Invoke(old, active));
        }

        internal static void Reset()
        {
            active = new Scene("");
            pending.Clear();
            activeSceneChanged = null;
        }
    }
}
