// Stand-in for the Unity engine, which is not rebuilt here: the scene, its objects and components,
// and the engine's own loop that sends the scripts their messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.scene.Add(this);
        }

        public Component AddComponent(Type type)
        {
            // Awake waits for Engine.Step here; Unity calls it from AddComponent.
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name);

        public void SendMessage(string methodName, object value)
        {
            // A script without the method is skipped silently; Unity's default SendMessage logs an
            // error when nothing receives it.
            foreach (var s in components.OfType<MonoBehaviour>().ToList()) Engine.Send(s, methodName, value);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
        public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class MonoBehaviour : Component
    {
        internal bool woken, started;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position; Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p; rotation = r;
            }
        }

        public Vector3 position
        {
            // Parent scale is ignored here; Unity's world position includes it.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformDirection(Vector3 v) => rotation * v;
        public Vector3 InverseTransformDirection(Vector3 v) => Quaternion.Inverse(rotation) * v;
        public Vector3 InverseTransformPoint(Vector3 p) => InverseTransformDirection(p - position);
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public Component[] GetComponentsInChildren(Type type)
        {
            var found = new List<Component>();
            var c = GetComponent(type);
            if (c != null) found.Add(c);
            foreach (var child in children) found.AddRange(child.GetComponentsInChildren(type));
            return found.ToArray();
        }
    }

    // The engine's own loop (stand-in only): whoever plays the engine steps it.
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        public static void Clear() => scene.Clear();

        /// <summary>
        /// Exactly one FixedUpdate per frame here; Unity runs as many as the fixed timestep needs,
        /// zero or more.
        /// </summary>
        public static void Step(int frames)
        {
            foreach (var s in Scripts().Where(s => !s.woken)) { s.woken = true; Send(s, "Main", null); Send(s, "Awake", null); }
            foreach (var s in Scripts().Where(s => !s.started)) { s.started = true; Send(s, "Start", null); }
            for (int i = 0; i < frames; i++)
                foreach (var message in new[] { "FixedUpdate", "Update", "OnGUI" })
                    foreach (var s in Scripts()) Send(s, message, null);
        }

        static List<MonoBehaviour> Scripts() => scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Send(MonoBehaviour script, string name, object value)
        {
            var m = script.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            m?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }
}
