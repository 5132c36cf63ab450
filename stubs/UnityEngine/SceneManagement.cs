// Part of the plain stand-in of the Unity engine: UnityEngine.SceneManagement (a scene is a root prefab of Assets/Resources).
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return !string.IsNullOrEmpty(name); } }
        public int buildIndex { get { return -1; } }
        public bool IsValid() { return isLoaded; }
    }

    public static class SceneManager
    {
        static Scene _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return _active; }

        /// <summary>
        /// Destroys every root object not kept with DontDestroyOnLoad and instantiates the root prefab
        /// of that name (Resources.Load&lt;GameObject&gt;(sceneName)); inside a frame this happens at its end.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame) Engine.PendingScene = sceneName;
            else LoadNow(sceneName);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

        internal static void LoadNow(string sceneName)
        {
            GameObject prefab = Resources.Load<GameObject>(sceneName);
            if (prefab == null) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: no root prefab at Assets/Resources/" + sceneName);
            foreach (GameObject root in Engine.Roots.ToArray())
                if (!root._dontDestroyOnLoad) Engine.DestroyNow(root);
            Engine.LevelLoadTime = Engine.ScaledTime;
            _active = new Scene { name = sceneName };
            GameObject instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null) handler(_active, LoadSceneMode.Single);
        }

        internal static void Reset() { _active = default(Scene); sceneLoaded = null; }
    }
}
