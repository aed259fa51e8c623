// Stand-in for Unity 5's UI (UnityEngine.UI) and scene loading (UnityEngine.SceneManagement):
// only the members that the project calls, plus SceneManager.Register, where the start hands over
// the scenes that Unity would load from the build.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public RectTransform rectTransform { get; } = new RectTransform();
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Func<GameObject>> scenes = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        // The scene is built inactive and woken on load, as Unity wakes a scene once it is read.
        public static void Register(string sceneName, Func<GameObject> build) { scenes[sceneName] = build; }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            GameObject root = scenes[sceneName]();
            loaded[sceneName] = root;
            root.SetActive(true);
        }

        public static bool UnloadScene(string sceneName)
        {
            if (!loaded.Remove(sceneName, out GameObject root)) return false;
            Object.Destroy(root);
            return true;
        }
    }
}
