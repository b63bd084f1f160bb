// Stand-in for the Unity engine (written for this project, not Unity's code): objects, components and the scene tree,
// with only the members that the game's scripts and the start program call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// A copy of a GameObject with its components and children, named with "(Clone)", placed under the parent at
        /// the given world position. Its scripts get Awake at once.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject clone = Copy(original as GameObject, parent);
            clone.name += "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Awake(clone);
            return clone as T;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            copy.SetActive(original.activeSelf);
            foreach (Component component in original.components.Skip(1)) {
                copy.Attach(component.Copy());
            }
            foreach (Transform child in original.transform) {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Removes the object from the scene at the end of the frame, or once the seconds given have passed.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy((GameObject)obj, t);

        /// <summary>
        /// The components of that type on active objects, in scene order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.roots.ToList().SelectMany(root => root.gameObject.GetComponentsInChildren<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string name;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.roots.Add(transform);
            foreach (Type type in components) {
                Attach((Component)Activator.CreateInstance(type));
            }
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// The object's own components of that type, then its children's; only active ones unless asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) {
                return new T[0];
            }
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        /// <summary>
        /// The first active object of that exact name.
        /// </summary>
        public static GameObject Find(string name) =>
            FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    /// <summary>
    /// Position is the parent's position plus localPosition; rotation and scale are the object's own.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Transform parent
        {
            get => _parent;
            set {
                siblings.Remove(this);
                _parent = value;
                siblings.Add(this);
            }
        }

        internal List<Transform> siblings => _parent == null ? Engine.roots : _parent.children;

        public Vector3 position
        {
            get => origin + localPosition;
            set => localPosition = value - origin;
        }

        Vector3 origin => _parent == null ? Vector3.zero : _parent.position;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
