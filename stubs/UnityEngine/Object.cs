// Stand-in for the Unity engine (UnityEngine.Object, Component, Behaviour, MonoBehaviour, GameObject):
// objects, components and their lifecycle, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool Destroyed;
        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a))
            {
                return IsNull(b);
            }
            return !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other == null ? IsNull(this) : other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroys the object at the end of the current frame (a GameObject with its children).</summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.QueueDestroy(obj);
        }

        /// <summary>Keeps the object's root when SceneManager.LoadScene clears the scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A child object or its component marks its root as kept here; Unity instead logs
                // a warning that DontDestroyOnLoad only works for root objects.
                go.transform.root.gameObject.KeptOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            // instantiateInWorldSpace is ignored in this stub; in Unity, false places the clone
            // relative to its new parent instead of keeping its world position.
            return (T)Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent);
            var go = clone as GameObject ?? (clone as Component)?.gameObject;
            // Only the position is applied and the rotation argument is ignored, whereas Unity
            // sets both on the clone.
            go.transform.position = position;
            return clone;
        }
    }

    /// <summary>A named node of the scene: holds components, a transform, children and an active flag.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        /// <summary>A prefab asset: its components get no lifecycle calls.</summary>
        internal bool IsAsset;
        internal bool KeptOnLoad;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            IsAsset = isAsset;
            // Every object gets a RectTransform here, even without UI components, while Unity
            // gives a plain Transform.
            var t = new RectTransform();
            t.Owner = this;
            transform = t;
            Components.Add(t);
            if (!isAsset)
            {
                EngineLoop.Register(this);
            }
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return !Destroyed && ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
            {
                return;
            }
            ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Owner = this;
            Components.Add(c);
            if (!IsAsset && c is MonoBehaviour mb)
            {
                EngineLoop.Register(mb);
            }
            Lifecycle.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return Components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy || (IsAsset && t.gameObject.ActiveSelf))
                .SelectMany(t => t.gameObject.Components.OfType<T>())
                .ToArray();
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject Owner;

        public GameObject gameObject
        {
            get { return Owner; }
        }

        public Transform transform
        {
            get { return Owner.transform; }
        }

        public override string name
        {
            get { return Owner.name; }
            set { Owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return Owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return Owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Lifecycle.Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && Owner.activeInHierarchy; }
        }
    }

    /// <summary>
    /// Base of the project's scripts. EngineLoop calls Awake, OnEnable, Start, Update, OnGUI, OnDisable
    /// and OnDestroy when a script declares them, and runs its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnabledCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop.Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Done = true;
            }
        }
    }

    /// <summary>Calls the script messages (Awake, OnEnable, ...) by reflection.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string method)
        {
            if (Methods.TryGetValue((type, method), out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == 0);
                if (found != null)
                {
                    break;
                }
            }
            Methods[(type, method)] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string method)
        {
            return Find(mb.GetType(), method) != null;
        }

        /// <summary>Calls a script message if the script declares it; an exception is logged, as Unity does.</summary>
        internal static void Call(MonoBehaviour mb, string method)
        {
            var m = Find(mb.GetType(), method);
            if (m == null)
            {
                return;
            }
            try
            {
                var result = m.Invoke(mb, null);
                // Any message that returns an enumerator is started as a coroutine in this stub;
                // Unity allows this for Start but not for Awake, OnEnable or Update.
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                foreach (var c in t.gameObject.Components.ToList())
                {
                    Refresh(c);
                }
            }
        }

        /// <summary>Brings one component in line with its object's state: Awake once active, OnEnable/OnDisable.</summary>
        internal static void Refresh(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.Destroyed || c.Owner.transform.root.gameObject.IsAsset)
            {
                return;
            }
            var active = c.Owner.activeInHierarchy;
            if (active && !mb.Awoken)
            {
                mb.Awoken = true;
                Call(mb, "Awake");
            }
            var shouldBeEnabled = active && mb.enabled && !mb.Destroyed;
            if (shouldBeEnabled && !mb.EnabledCalled)
            {
                mb.EnabledCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!shouldBeEnabled && mb.EnabledCalled)
            {
                mb.EnabledCalled = false;
                Call(mb, "OnDisable");
            }
            if (!active)
            {
                foreach (var co in EngineLoop.Coroutines.Where(co => co.Owner == (object)mb))
                {
                    co.Done = true;
                }
            }
        }
    }
}
