// Stand-in for the Unity engine (UnityEngine.SceneManagement): loaded scenes by build index, the active scene, LoadScene/LoadSceneAsync.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        public int buildIndex => SceneManager.Data(handle)?.BuildIndex ?? -1;
        public string name => SceneManager.Data(handle)?.Name;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            // No check that the scene is loaded: an unloaded scene just yields whatever root
            // objects still carry its handle, unlike Unity, which throws an ArgumentException for
            // a scene that is not loaded.
            return GameObject.LiveObjects.Where(go => go.transform.parent == null && go.scene.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public int BuildIndex;
            public string Name;
            public bool Loaded;
        }

        private const int DontDestroyHandle = -1;
        private static int nextHandle = 1;
        private static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>
        {
            [DontDestroyHandle] = new SceneData { Handle = DontDestroyHandle, BuildIndex = -1, Name = "DontDestroyOnLoad", Loaded = true },
        };
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static SceneData active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            // The player starts in the first scene of the build.
            active = NewScene(0);
        }

        private static SceneData NewScene(int buildIndex)
        {
            // Scene names are "Scene" plus the build index, unlike Unity, which names a scene
            // after its scene file.
            var data = new SceneData { Handle = nextHandle++, BuildIndex = buildIndex, Name = "Scene" + buildIndex, Loaded = true };
            scenes[data.Handle] = data;
            loaded.Add(data);
            return data;
        }

        internal static SceneData Data(int handle) => scenes.TryGetValue(handle, out SceneData data) ? data : null;

        internal static int ActiveSceneHandle => active.Handle;

        internal static Scene DontDestroyScene => new Scene(DontDestroyHandle);

        internal static Scene SceneFromHandle(int handle) => new Scene(handle);

        public static Scene GetActiveScene() => new Scene(active.Handle);

        /// <summary>The loaded scene with that build index, or an invalid scene.</summary>
        public static Scene GetSceneByBuildIndex(int buildIndex) =>
            new Scene(loaded.FirstOrDefault(s => s.BuildIndex == buildIndex)?.Handle ?? 0);

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Data(scene.handle);
            if (data == null || !data.Loaded || data.Handle == DontDestroyHandle)
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            if (data == active) return true;
            Scene previous = GetActiveScene();
            active = data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        /// <summary>Loads at once: Single unloads every loaded scene (destroying its objects not kept by DontDestroyOnLoad) and makes the new one active.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            // The load and the sceneLoaded event happen at once in this stub, and any build index
            // is accepted; Unity completes LoadScene in the next frame and logs an error for an
            // index not in the build settings.
            if (mode == LoadSceneMode.Additive)
            {
                SceneData added = NewScene(sceneBuildIndex);
                sceneLoaded?.Invoke(new Scene(added.Handle), mode);
                return;
            }
            Scene previous = GetActiveScene();
            foreach (SceneData old in loaded.ToArray())
                Unload(old);
            active = NewScene(sceneBuildIndex);
            Scene scene = new Scene(active.Handle);
            sceneLoaded?.Invoke(scene, mode);
            activeSceneChanged?.Invoke(previous, scene);
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject root in new Scene(data.Handle).GetRootGameObjects())
                Object.DestroyNow(root);
            data.Loaded = false;
            loaded.Remove(data);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        /// <summary>The load happens on a later EngineLoop.Step, once allowSceneActivation is true; then `completed` fires.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            EngineLoop.AddFrameTask(() =>
            {
                if (!operation.allowSceneActivation)
                    return false;
                LoadScene(sceneBuildIndex, mode);
                operation.Complete();
                return true;
            });
            return operation;
        }
    }
}
