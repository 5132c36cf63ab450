// Part of the plain stand-in of the Unity engine: UnityEngine.SceneManagement (a scene is a root prefab of Assets/Resources).
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys every root object but the EventSystem and instantiates the root prefab of that
        /// name (Resources.Load&lt;GameObject&gt;(sceneName)); inside a frame this happens at its end.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame) Engine.PendingScene = sceneName;
            else LoadNow(sceneName);
        }

        internal static void LoadNow(string sceneName)
        {
            GameObject prefab = Resources.Load<GameObject>(sceneName);
            if (prefab == null) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: no root prefab at Assets/Resources/" + sceneName);
            foreach (GameObject root in Engine.Roots.ToArray())
                if (!root._dontDestroyOnLoad) Engine.DestroyNow(root);
            GameObject instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
        }
    }
}
