// Stand-in for the Unity engine (SceneManager, Resources, attributes): not Unity, only what the project's
// scripts call. Scenes hold what the host registered for them; Resources gives one shared instance per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Tracks registered scene names and the active scene, hands load requests to the host, and
    /// keeps Resources assets per path, creating data objects and text assets on first load.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<string> buildScenes = new List<string>();
        internal static string activeSceneName = "";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Always 1 here, and GetSceneAt ignores its index; Unity counts every loaded scene.
        /// </summary>
        public static int sceneCount { get { return 1; } }

        internal static void AddBuildScene(string name) { if (!buildScenes.Contains(name)) buildScenes.Add(name); }

        internal static void SetActive(string name) { activeSceneName = name; }

        internal static void RaiseSceneLoaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }

        internal static void ResetState()
        {
            buildScenes.Clear();
            activeSceneName = "";
            sceneLoaded = null;
        }

        public static Scene GetSceneByName(string name) { return new Scene { name = name, buildIndex = buildScenes.IndexOf(name) }; }

        public static Scene GetActiveScene() { return GetSceneByName(activeSceneName); }

        public static Scene GetSceneAt(int index) { return GetActiveScene(); }

        /// <summary>The scene loads at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Host.RequestScene(sceneName, op);
            return op;
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Host side: what a path holds (a prefab, a text asset...). A GameObject becomes an asset:
        /// it leaves the scene (no updates, not found, kept across loads) and is only cloned.</summary>
        public static void Register(string path, Object asset)
        {
            loaded[path] = asset;
            if (asset is GameObject go) Host.MakeAsset(go);
        }

        /// <summary>Every live GameObject (or component of a type), active or not.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Host.Objects())
            {
                if (go is T t) found.Add(t);
                foreach (var c in go.components) if (!c.destroyed && c is T ct) found.Add(ct);
            }
            return found.ToArray();
        }

        public static Object Load(string path) { return loaded.TryGetValue(path, out var o) ? o : null; }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Data objects (ScriptableObject) are made once per path and shared; art (sprites,
        /// textures, audio, materials) is a blank placeholder; prefabs are what the host registered.</summary>
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue(path, out var o) && type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            Object made = null;
            // Where Unity returns null for a path with no asset, this stub makes a new object for
            // data and other plain types and caches it.
            if (typeof(ScriptableObject).IsAssignableFrom(type)) made = ScriptableObject.CreateInstance(type);
            else if (type == typeof(TextAsset))
            {
                var file = Directory.Exists(Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? ""))
                    ? Directory.GetFiles(Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? ""), Path.GetFileName(path) + ".*").FirstOrDefault()
                    : null;
                if (file != null) made = new TextAsset(File.ReadAllText(file));
            }
            else if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type != typeof(Object) && !type.IsAbstract)
                made = (Object)Activator.CreateInstance(type, true);
            if (made != null)
            {
                made.name = Path.GetFileName(path);
                loaded[path] = made;
            }
            return made;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            // Finished at once, unlike Unity, which completes the unload over later frames.
            op.Finish();
            return op;
        }

        internal static void ResetState() { loaded.Clear(); }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }

        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These attribute constructors discard their arguments; Unity's versions keep them in public
    /// fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; public int order; }
}
