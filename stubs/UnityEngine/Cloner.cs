// Stand-in for the Unity engine's Object.Instantiate: copies an object with its children and
// components, the serialized field values (public or [SerializeField]) and references into the copy
// pointed at the copy's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>Copies original; beforeActivate gets the copy before its Awake runs.</summary>
        internal static Object Clone(Object original, Transform parent, Action<Object> beforeActivate = null)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CopyTree(root, map);
            clone.name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            beforeActivate?.Invoke((Object)map[original]);
            Activate(clone, parent);
            return (Object)map[original];
        }

        /// <summary>Makes a tree built as an asset live: registered, parented, then Awake/OnEnable.</summary>
        internal static void Activate(GameObject root, Transform parent)
        {
            foreach (var t in root.transform.SelfAndDescendants())
            {
                t.gameObject.IsAsset = false;
                EngineLoop.Register(t.gameObject);
                foreach (var mb in t.gameObject.Components.OfType<MonoBehaviour>())
                {
                    EngineLoop.Register(mb);
                }
            }
            root.transform.SetParentQuiet(parent);
            Lifecycle.Refresh(root);
        }

        private static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, true);
            copy.ActiveSelf = original.ActiveSelf;
            map[original] = copy;
            var from = (RectTransform)original.transform;
            var to = (RectTransform)copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            foreach (var c in original.Components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Owner = copy;
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in original.transform.Children)
            {
                CopyTree(child.gameObject, map).transform.SetParentQuiet(to);
            }
            return copy;
        }

        /// <summary>Fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEventBase e:
                    return Activator.CreateInstance(e.GetType());
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
                default:
                    // An instance of a plain [Serializable] class is set on the copy by reference
                    // here, so the original and the copy share it, whereas Unity's Instantiate
                    // gives the copy its own instance.
                    return value;
            }
        }
    }
}
