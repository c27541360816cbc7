// Stand-in for the Unity engine: scenes built by builders the host registers, loaded and unloaded by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<string, List<GameObject>> roots = new Dictionary<string, List<GameObject>>();
        internal static List<GameObject> recording;

        // host side
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        // Builds the scene; Awake runs for its behaviours once the whole scene is built.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out var build)) { Debug.Log($"Scene '{sceneName}' couldn't be loaded."); return; }
            var outer = recording;
            var made = recording = new List<GameObject>();
            PlayerLoop.deferAwake++;
            try { build(); }
            finally { PlayerLoop.deferAwake--; recording = outer; }
            if (!roots.TryGetValue(sceneName, out var list)) roots[sceneName] = list = new List<GameObject>();
            list.AddRange(made.FindAll(g => g.transform.parent == null));
            outer?.AddRange(made);
            PlayerLoop.AwakePending();
        }

        public static void UnloadSceneAsync(string sceneName)
        {
            if (!roots.Remove(sceneName, out var list)) return;
            foreach (var g in list) Object.Destroy(g);
        }
    }
}
