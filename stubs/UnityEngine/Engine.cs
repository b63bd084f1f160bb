// Stand-in for the Unity engine (written for this project, not Unity's code): the frame loop and the engine services that
// the game's scripts call. Engine is the stand-in's own driver: the start program builds the scene, then calls Begin,
// Frame, Collide and Trigger.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Seconds a frame, and a physics step.
        /// </summary>
        public const float Step = 0.02f;
        static readonly Vector3 Gravity = new Vector3(0, -9.81f);
        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<(GameObject gameObject, float time)> _doomed = new List<(GameObject, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Empties the scene and starts time, input and Random again, before a scene is built.
        /// </summary>
        public static void Reset()
        {
            roots.Clear();
            _doomed.Clear();
            Time.time = 0;
            Input.Reset();
            Random.Reset();
            Application.quitRequested = false;
        }

        /// <summary>
        /// Awake on every active script of the built scene.
        /// </summary>
        public static void Begin()
        {
            foreach (Transform root in roots.ToList()) {
                Awake(root.gameObject);
            }
        }

        internal static void Awake(GameObject gameObject)
        {
            foreach (MonoBehaviour script in gameObject.GetComponentsInChildren<MonoBehaviour>()) {
                Call(script, "Awake");
            }
        }

        /// <summary>
        /// Start where it is due, FixedUpdate of every active script, one physics step, Update, then the destroys due.
        /// </summary>
        public static void Frame()
        {
            Time.time += Step;
            Input.NextFrame();
            Run(null);
            Run("FixedUpdate");
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(body => !body.isKinematic)) {
                if (body.useGravity) {
                    body.velocity += Gravity * Step;
                }
                body.transform.position += body.velocity * Step;
            }
            Run("Update");
            Flush();
        }

        static void Run(string method)
        {
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>()) {
                if (!script.gameObject.activeInHierarchy) {
                    continue;
                }
                if (!script.started) {
                    script.started = true;
                    Call(script, "Start");
                }
                if (method != null && script.gameObject.activeInHierarchy) {
                    Call(script, method);
                }
            }
        }

        /// <summary>
        /// A collision between a and b: each one's scripts get OnCollisionEnter with the other's collider and one
        /// contact between them. The normal is as seen from a.
        /// </summary>
        public static void Collide(GameObject a, GameObject b, Vector3 normal)
        {
            Vector3 point = (a.transform.position + b.transform.position) / 2;
            Send(a, "OnCollisionEnter", new Collision(b.GetComponent<Collider>(), new ContactPoint { point = point, normal = normal }));
            Send(b, "OnCollisionEnter", new Collision(a.GetComponent<Collider>(), new ContactPoint { point = point, normal = -normal }));
            Flush();
        }

        /// <summary>
        /// b enters a's trigger: each one's scripts get OnTriggerEnter with the other's collider.
        /// </summary>
        public static void Trigger(GameObject a, GameObject b)
        {
            Send(a, "OnTriggerEnter", b.GetComponent<Collider>());
            Send(b, "OnTriggerEnter", a.GetComponent<Collider>());
            Flush();
        }

        static void Send(GameObject target, string method, object argument)
        {
            if (!target.activeInHierarchy) {
                return;
            }
            foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList()) {
                Call(script, method, argument);
            }
        }

        internal static void Destroy(GameObject gameObject, float delay) => _doomed.Add((gameObject, Time.time + delay));

        static void Flush()
        {
            foreach (var doomed in _doomed.Where(d => d.time <= Time.time).ToList()) {
                _doomed.Remove(doomed);
                doomed.gameObject.destroyed = true;
                doomed.gameObject.transform.siblings.Remove(doomed.gameObject.transform);
            }
        }

        /// <summary>
        /// Lifecycle and message methods are the scripts' own, often private, found by name as the engine does.
        /// </summary>
        static void Call(MonoBehaviour script, string name, params object[] arguments)
        {
            var key = (script.GetType(), name);
            if (!_methods.TryGetValue(key, out MethodInfo method)) {
                _methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public enum KeyCode { A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Backspace, Return, Escape, F12 }

    public static class Input
    {
        static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float value) ? value : 0f;

        /// <summary>
        /// Stand-in only: the key is down during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => _pressed.Add(key);

        /// <summary>
        /// Stand-in only: the axis gives this value until it is set again.
        /// </summary>
        public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

        internal static void NextFrame()
        {
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void Reset()
        {
            _pressed.Clear();
            _down.Clear();
            _axes.Clear();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible;
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        /// <summary>
        /// Stand-in only: set by Quit, and the start program ends.
        /// </summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public bool isPlaying;
        /// <summary>
        /// Stand-in only: how often Play was called, for the start program to show.
        /// </summary>
        public int playCount;

        public void Play()
        {
            playCount++;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
    }
}
