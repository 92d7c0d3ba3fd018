// Stand-in for the Unity engine (library): scenes. LoadSceneAsync(name) makes a scene whose one root object, named
// name, carries a RectTransform and the MonoBehaviour class called name; sceneLoaded is raised before that root wakes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Scene
    {
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal Scene(string name) { this.name = name; }
        public string name { get; private set; }
        public bool isLoaded { get { return Engine.scenes.Contains(this); } }
        public GameObject[] GetRootGameObjects() { return roots.ToArray(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset() { sceneLoaded = null; }

        /// <summary>
        /// The mode is only passed on to sceneLoaded: Single does not unload the scenes already
        /// loaded, as it would in Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.pendingLoads.Add(() =>
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .FirstOrDefault(t => t.Name == sceneName && typeof(MonoBehaviour).IsAssignableFrom(t));
                var scene = new Scene(sceneName);
                Engine.scenes.Add(scene);
                var root = new GameObject(sceneName, scene);
                root.activeSelfValue = false;
                if (type != null) root.AddComponent(type);
                else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
                sceneLoaded?.Invoke(scene, mode);
                root.SetActive(true);
                op.isDone = true;
            });
            return op;
        }

        public static Scene GetSceneByName(string name)
        {
            // A name with no loaded scene gives a new Scene whose isLoaded is false, where Unity
            // returns an invalid Scene.
            return Engine.scenes.FirstOrDefault(s => s.name == name) ?? new Scene(name);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            foreach (var r in scene.roots) Object.Destroy(r);
            Engine.scenes.Remove(scene);
            return new AsyncOperation { isDone = true };
        }
    }
}
