// Stand-in for Unity: the engine's step loop, time, input, quitting, the console, resources and
// scene loading. It builds no scene itself: the host registers a builder and the prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static string activeScene, sceneToLoad;
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>The host's code that builds the named scene.</summary>
        public static Action<string> sceneBuilder;

        public static bool quitRequested;

        /// <summary>Clears the scene and has the builder build the named one.</summary>
        public static void Load(string name)
        {
            scene.Clear();
            destroyed.Clear();
            touching.Clear();
            activeScene = name;
            sceneBuilder(name);
        }

        /// <summary>One step of Time.deltaTime: FixedUpdate on all, physics, Update on all, then the
        /// queued destroys and a requested scene load.</summary>
        public static void Step()
        {
            Send(Object.FindObjectsOfType<MonoBehaviour>(), "FixedUpdate");
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.transform.position = body.transform.position + (Vector3)body.velocity * Time.deltaTime;
            }
            var colliders = Object.FindObjectsOfType<BoxCollider2D>();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    BoxCollider2D a = colliders[i], b = colliders[j];
                    Vector3 gap = a.transform.position - b.transform.position;
                    bool overlap = Math.Abs(gap.x) * 2f < a.size.x + b.size.x && Math.Abs(gap.y) * 2f < a.size.y + b.size.y;
                    if (overlap && now.Add((a, b)) && !touching.Contains((a, b))
                        && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null))
                    {
                        Send(a.gameObject.components.OfType<MonoBehaviour>(), "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Send(b.gameObject.components.OfType<MonoBehaviour>(), "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
            touching = now;
            Send(Object.FindObjectsOfType<MonoBehaviour>(), "Update");
            foreach (var gameObject in destroyed)
            {
                gameObject.transform.parent = null;
                Remove(gameObject);
            }
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                Load(name);
            }
        }

        internal static void Remove(GameObject gameObject)
        {
            scene.Remove(gameObject);
            foreach (var child in gameObject.transform.children)
            {
                Remove(child.gameObject);
            }
        }

        /// <summary>Calls the method on each script, Start first where it has not run; an exception
        /// goes to standard error, as to Unity's console, and the game goes on.</summary>
        private static void Send(IEnumerable<MonoBehaviour> scripts, string method, object argument = null)
        {
            foreach (var script in scripts.ToArray())
            {
                if (!script.started)
                {
                    script.started = true;
                    Invoke(script, "Start", null);
                }
                Invoke(script, method, argument);
            }
        }

        private static void Invoke(MonoBehaviour script, string method, object argument)
        {
            var info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke(script, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        Escape,
        Return,
    }

    public static class Input
    {
        /// <summary>The names of the keys held, set by the host.</summary>
        public static readonly HashSet<string> heldKeys = new HashSet<string>();

        /// <summary>Device tilt, set by the host.</summary>
        public static Vector3 acceleration;

        public static bool GetKey(string name) => heldKeys.Contains(name);
        public static bool GetKey(KeyCode key) => heldKeys.Contains(key.ToString().ToLowerInvariant());
    }

    public static class Application
    {
        public static void Quit() => Engine.quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>Registers a prefab under its path and takes it and its children out of the scene.</summary>
        public static void Add(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
            Engine.Remove(prefab);
        }

        public static T Load<T>(string path) where T : Object => (T)prefabs[path];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the step, through the host's builder.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
