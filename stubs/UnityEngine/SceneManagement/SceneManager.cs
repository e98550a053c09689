// Stand-in for Unity's SceneManager: the host registers each scene by name with the code that builds it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();

        public static void Register(string sceneName, Action build)
        {
            _scenes[sceneName] = build;
        }

        // Loads at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Host.SceneToLoad = sceneName;
        }

        internal static void Build(string sceneName)
        {
            _scenes[sceneName]();
        }
    }
}
