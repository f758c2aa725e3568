// Stand-in for the Unity engine: scene objects, components and transforms, as far as the game's
// scripts use them. Not the engine; it lets the scripts run on .NET. SetActive prints a line when
// an object is shown or hidden, so the overlay can be read.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// Destruction happens at once in this stub; Unity's Destroy waits until the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                go.DestroyNow();
            else if (!(obj is null))
                obj.destroyed = true;
        }

        /// <summary>
        /// This does nothing in this stub; in Unity it keeps the object alive when a new scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other is null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            EngineLoop.scene.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Unlike Unity, Awake and OnEnable are sent here even when the object is inactive;
            // Unity waits until the object becomes active in the hierarchy.
            EngineLoop.Send(component, "Awake");
            EngineLoop.Send(component, "OnEnable");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            bool before = activeInHierarchy;
            if (active != value)
                System.Console.WriteLine("[GameObject] " + name + (value ? " shown" : " hidden"));
            active = value;
            // Only this object's own behaviours get the message here; Unity also sends OnEnable or
            // OnDisable to the behaviours of every child whose active-in-hierarchy state changes.
            if (before != activeInHierarchy)
                SendToEnabled(value ? "OnEnable" : "OnDisable");
        }

        void SendToEnabled(string message)
        {
            foreach (Behaviour b in components.OfType<Behaviour>().Where(b => b.enabled).ToList())
                EngineLoop.Send(b, message);
        }

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            foreach (GameObject child in EngineLoop.scene.Where(g => g.transform.parent == transform).ToList())
                child.DestroyNow();
            if (activeInHierarchy)
                SendToEnabled("OnDisable");
            EngineLoop.StopCoroutines(this);
            destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
            EngineLoop.scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (gameObject.activeInHierarchy)
                    EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // World position from the parents' positions and scales (rotation is not used here).
        public Vector3 position
        {
            get
            {
                if (parent is null)
                    return localPosition;
                Vector3 origin = parent.position;
                Vector3 scale = parent.lossyScale;
                return new Vector3(origin.x + scale.x * localPosition.x, origin.y + scale.y * localPosition.y,
                    origin.z + scale.z * localPosition.z);
            }
        }

        Vector3 lossyScale
        {
            get
            {
                if (parent is null)
                    return localScale;
                Vector3 s = parent.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }
    }
}
