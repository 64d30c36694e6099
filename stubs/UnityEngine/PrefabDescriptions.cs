// Stand-in for the Unity engine's prefab assets: PrefabDescriptions is not a Unity class; it builds
// prefabs from plain JSON descriptions under the output's Resources/ folder (copied from src/Resources/).
//
// Description format: Resources/<path>.json, for example Resources/Screens/Popup/Screen.json:
// {
//   "name": "Screen",                 optional; the last part of the path when left out
//   "active": true,                   optional
//   "components": ["SellaRo.Assets.Scripts.Client.UI.Screens.Popup", "CanvasGroup"],
//                                     classes by full name (or a unique short name), project or engine
//   "fields": {                       serialized values; each goes to the first component having that field
//     "Title": "Hello",               a plain value, converted to the field's type (enums by name)
//     "ButtonClose": "Footer/Close",  a Unity-object field: the path of an object in this prefab
//     "RewardGoldPrefab": { "prefab": "Controls/ClientRewardGold" },   another description (an asset)
//     "Panel": { "components": ["ConcretePanel"], "fields": {}, "children": [] },
//                                     a child named after the field, described inline (a concrete class)
//     "Anchors": 3,                   a list of Unity objects: 3 blank children named Anchors0..Anchors2
//     "Items": ["A", {"components": ["X"]}, null]   list items, each as above (null: a blank child Items<i>)
//   },
//   "children": [ { "name": "Footer", "components": [], "fields": {}, "children": [] } ],
//   "sprites": ["Gold", "Diamond"]   a sprite sheet instead: Resources.LoadAll<Sprite> gives these sprites
// }
// Every Unity-object field still unset afterwards (public or [SerializeField], not [HideInInspector]) is
// filled with a blank child named after the field carrying a component of the field's type (a
// GameObject field gets the child itself; a Sprite or Material field a blank one), and so on down
// for the child's own fields, a few levels deep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PrefabDescriptions
    {
        private const int MaxFillDepth = 4;
        private static readonly Dictionary<string, GameObject> Assets = new Dictionary<string, GameObject>();

        /// <summary>The folder holding the descriptions: Resources/ beside the program.</summary>
        private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The prefab asset of a description (built once; not live), or null when there is none.</summary>
        public static GameObject Load(string path)
        {
            if (Assets.TryGetValue(path, out var asset))
            {
                return asset;
            }
            var json = ReadDescription(path);
            if (json == null || json["sprites"] != null)
            {
                return null;
            }
            asset = Build(json, DefaultName(path), null);
            Assets[path] = asset;
            return asset;
        }

        /// <summary>A live copy of the described prefab (Awake runs), or null when there is none.</summary>
        public static GameObject Instantiate(string path)
        {
            var asset = Load(path);
            return asset == null ? null : Object.Instantiate(asset, null);
        }

        /// <summary>
        /// A new live object carrying that component, as a scene holding the script would have it:
        /// a copy of the first description whose root lists the class when there is one, otherwise a
        /// blank object named after the class with its unset Unity-object fields filled. The field
        /// values given (as text, like the player's "open ClassName Field=Value") are set before Awake.
        /// </summary>
        public static Component Create(Type componentType, IDictionary<string, string> fieldValues = null)
        {
            Action<Object> setFields = o =>
            {
                foreach (var pair in fieldValues ?? new Dictionary<string, string>())
                {
                    var f = Cloner.SerializedFields(componentType).FirstOrDefault(x => x.Name == pair.Key)
                        ?? throw new ArgumentException(componentType.Name + " has no serialized field " + pair.Key);
                    f.SetValue(o, ConvertText(pair.Value, f.FieldType));
                }
            };
            var path = PathOf(componentType);
            if (path != null)
            {
                return (Component)Cloner.Clone(Load(path).GetComponent(componentType), null, setFields);
            }
            var go = new GameObject(componentType.Name, true);
            var c = AddComponentQuiet(go, componentType);
            setFields(c);
            Fill(go, 0, new HashSet<Type>());
            Cloner.Activate(go, null);
            return c;
        }

        /// <summary>The path of the first description (in path order) whose root lists the class, or null.</summary>
        private static string PathOf(Type componentType)
        {
            if (!Directory.Exists(Folder))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(Folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var components = (JToken.Parse(File.ReadAllText(file)) as JObject)?["components"] as JArray;
                if (components != null && components.Any(n => (string)n == componentType.FullName || (string)n == componentType.Name))
                {
                    return Path.GetRelativePath(Folder, file).Replace('\\', '/').Replace(".json", "");
                }
            }
            return null;
        }

        public static T Create<T>(IDictionary<string, string> fieldValues = null) where T : Component
        {
            return (T)Create(typeof(T), fieldValues);
        }

        /// <summary>
        /// A component class by full name, else by its short name (the part after the last dot) when
        /// only one class has it.
        /// </summary>
        public static Type FindType(string name)
        {
            try
            {
                Assembly.Load("Game");
            }
            catch (IOException)
            {
            }
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => typeof(Component).IsAssignableFrom(t))
                .ToList();
            var found = types.FirstOrDefault(t => t.FullName == name);
            if (found != null)
            {
                return found;
            }
            var shortName = name.Split('.').Last();
            var byName = types.Where(t => t.Name == shortName).ToList();
            if (byName.Count != 1)
            {
                throw new ArgumentException(byName.Count == 0 ? "No component class " + name : "Several classes are named " + name + "; give the full name");
            }
            return byName[0];
        }

        internal static Sprite[] LoadSprites(string path)
        {
            var json = ReadDescription(path);
            var names = json?["sprites"] as JArray;
            return names == null ? new Sprite[0] : names.Select(n => new Sprite { name = (string)n }).ToArray();
        }

        private static string FileOf(string path)
        {
            return Path.Combine(Folder, path + ".json");
        }

        private static JObject ReadDescription(string path)
        {
            var file = FileOf(path);
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
        }

        private static string DefaultName(string path)
        {
            return path.Split('/').Last();
        }

        private static GameObject Build(JObject json, string name, Transform parent)
        {
            var root = BuildTree(json, name, parent);
            ApplyFieldsTree(root, json, root);
            Fill(root, 0, new HashSet<Type>());
            return root;
        }

        private static GameObject BuildTree(JObject json, string name, Transform parent)
        {
            var go = new GameObject((string)json["name"] ?? name, true);
            go.ActiveSelf = (bool?)json["active"] ?? true;
            go.transform.SetParentQuiet(parent);
            foreach (var typeName in json["components"] ?? new JArray())
            {
                AddComponentQuiet(go, FindType((string)typeName));
            }
            foreach (JObject child in json["children"] ?? new JArray())
            {
                BuildTree(child, "GameObject", go.transform);
            }
            return go;
        }

        private static void ApplyFieldsTree(GameObject go, JObject json, GameObject prefabRoot)
        {
            var children = (json["children"] as JArray)?.Cast<JObject>().ToList() ?? new List<JObject>();
            for (var i = 0; i < children.Count; i++)
            {
                ApplyFieldsTree(go.transform.Children[i].gameObject, children[i], prefabRoot);
            }
            var fields = json["fields"] as JObject;
            if (fields == null)
            {
                return;
            }
            foreach (var property in fields.Properties())
            {
                var target = go.Components.Select(c => (c, f: Cloner.SerializedFields(c.GetType()).FirstOrDefault(f => f.Name == property.Name)))
                    .FirstOrDefault(x => x.f != null);
                if (target.f == null)
                {
                    throw new ArgumentException("No component of " + go.name + " has a serialized field " + property.Name);
                }
                target.f.SetValue(target.c, FieldValue(property.Value, target.f.FieldType, property.Name, go, prefabRoot));
            }
        }

        private static object FieldValue(JToken value, Type type, string fieldName, GameObject owner, GameObject prefabRoot)
        {
            var itemType = ListItemType(type);
            if (itemType != null && typeof(Object).IsAssignableFrom(itemType) && (value.Type == JTokenType.Integer || value.Type == JTokenType.Array))
            {
                var items = value.Type == JTokenType.Integer
                    ? Enumerable.Range(0, (int)value).Select(_ => (JToken)JValue.CreateNull()).ToList()
                    : value.ToList();
                var list = new List<object>();
                for (var i = 0; i < items.Count; i++)
                {
                    list.Add(ObjectValue(items[i], itemType, fieldName + i, owner, prefabRoot));
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(itemType, list.Count);
                    for (var i = 0; i < list.Count; i++)
                    {
                        array.SetValue(list[i], i);
                    }
                    return array;
                }
                var typed = (IList)Activator.CreateInstance(type);
                list.ForEach(x => typed.Add(x));
                return typed;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ObjectValue(value, type, fieldName, owner, prefabRoot);
            }
            return value.ToObject(type);
        }

        private static object ObjectValue(JToken value, Type type, string childName, GameObject owner, GameObject prefabRoot)
        {
            GameObject go;
            if (value.Type == JTokenType.String)
            {
                go = FindPath(prefabRoot, (string)value) ?? throw new ArgumentException("No object " + value + " in prefab " + prefabRoot.name);
            }
            else if (value is JObject o && o["prefab"] != null)
            {
                go = Load((string)o["prefab"]) ?? throw new ArgumentException("No prefab description " + o["prefab"]);
            }
            else if (value is JObject inline)
            {
                go = BuildTree(inline, childName, owner.transform);
                ApplyFieldsTree(go, inline, prefabRoot);
            }
            else
            {
                return BlankValue(type, childName, owner, 0, new HashSet<Type>());
            }
            return ObjectOf(go, type);
        }

        private static GameObject FindPath(GameObject root, string path)
        {
            var t = root.transform;
            foreach (var part in path.Split('/'))
            {
                t = t.Children.FirstOrDefault(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t.gameObject;
        }

        private static object ObjectOf(GameObject go, Type type)
        {
            if (type == typeof(GameObject))
            {
                return go;
            }
            return go.GetComponent(type) ?? throw new ArgumentException(go.name + " has no " + type.Name);
        }

        private static Type ListItemType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        /// <summary>Fills every unset Unity-object field of every component in the tree.</summary>
        private static void Fill(GameObject root, int depth, HashSet<Type> path)
        {
            foreach (var t in root.transform.SelfAndDescendants().ToList())
            {
                foreach (var c in t.gameObject.Components.Skip(1).ToList())
                {
                    FillComponent(c, depth, path);
                }
            }
        }

        private static void FillComponent(Component c, int depth, HashSet<Type> path)
        {
            foreach (var f in Cloner.SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly || !ReferenceEquals(f.GetValue(c), null))
                {
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(c, SerializedDefault(f.FieldType));
                    continue;
                }
                if (f.IsDefined(typeof(HideInInspector), false))
                {
                    continue;
                }
                var value = BlankValue(f.FieldType, f.Name, c.gameObject, depth, path);
                if (value != null)
                {
                    f.SetValue(c, value);
                }
            }
        }

        /// <summary>What Unity's serializer leaves in an unset plain field: "", an empty list, a new event or object.</summary>
        private static object SerializedDefault(Type type)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            var serializable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                || typeof(Events.UnityEventBase).IsAssignableFrom(type)
                || type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly;
            return serializable && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        /// <summary>A blank child (or a blank sprite or material) standing for an unset field.</summary>
        private static object BlankValue(Type type, string name, GameObject owner, int depth, HashSet<Type> path)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                {
                    return null;
                }
                var blank = (Object)Activator.CreateInstance(type);
                blank.name = name;
                return blank;
            }
            if (type.IsAbstract || depth >= MaxFillDepth || path.Contains(type) || type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(Behaviour))
            {
                return null;
            }
            var child = new GameObject(name, true);
            child.transform.SetParentQuiet(owner.transform);
            if (type == typeof(GameObject))
            {
                return child;
            }
            var component = AddComponentQuiet(child, type);
            path.Add(type);
            FillComponent(component, depth + 1, path);
            path.Remove(type);
            return component;
        }

        /// <summary>Adds a component (and the ones it requires) to an object under construction, without lifecycle calls.</summary>
        private static Component AddComponentQuiet(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(req.m_Type0) == null)
                {
                    AddComponentQuiet(go, req.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Owner = go;
            go.Components.Add(c);
            return c;
        }

        /// <summary>A value given as text, converted to the type: a string as it is, an enum by name, a number or bool.</summary>
        public static object ConvertText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
