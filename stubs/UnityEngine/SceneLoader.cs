// The engine stand-in's reader of the plain scene, prefab and ScriptableObject files (Unity keeps
// these in its own formats), with Unity's serialization rules, Instantiate's copying and the blank
// placeholders that stand for missing art.
//
// ==== File format ====
// Scene:  <dataPath>/Scenes/<Name>.scene.json        Prefab: <dataPath>/Resources/<path>.prefab.json
//   { "objects": [ OBJECT, ... ] }   (a prefab holds one root; it may also be the bare OBJECT)
//   OBJECT = {
//     "name": "Canvas",                 default "GameObject" (for a prefab root: the file's name)
//     "tag": "Player",                  default "Untagged"
//     "layer": "Obstacles",             a name of LayerMask's table, or a number; default 0
//     "active": false,                  default true
//     "position": [x, y, z],            local values; "rotation" as Euler degrees [x, y, z],
//     "rotation": [0, 90, 0],             "scale" [x, y, z]
//     "components": [ COMPONENT, ... ],
//     "children": [ OBJECT, ... ]
//   }
//   COMPONENT = "TypeName"  or  { "type": "TypeName", "enabled": false, FIELD: VALUE, ... }
//     TypeName: a full name ("ThrowIO.UICore") or a simple name that is unique among the
//     UnityEngine.Object types of the loaded assemblies ("UICore", "Rigidbody"). "RectTransform"
//     turns the object's Transform into one.
//   FIELD: a serialized field (public or [SerializeField], Unity's rules); on the engine's own
//     stand-in types also a public settable property (e.g. Text "text").
//   VALUE by the field's type:
//     numbers, strings, bools as JSON; enums by name ("BattleRoyale", or "A, B" for flags) or number;
//     Vector2/Vector3 [x, y(, z)] or {"x":..}; Quaternion as Euler [x, y, z];
//     Color [r, g, b(, a)] in 0..1; arrays and lists as JSON arrays;
//     [Serializable] classes and structs as objects of their fields; a type with an implicit
//     conversion from a number/bool/string (ObscuredInt...) from that JSON value;
//     a UnityEngine.Object reference as
//       "Canvas/Lobby/PlayButton"                 a path from a root of this file (first segment =
//                                                 root name); the component of the field's type on it
//       {"ref": "Canvas/Lobby/PlayButton", "type": "Button"}   the same with an explicit component type
//       "Prefabs/Bullet"  or  {"res": "Prefabs/Bullet"}        a Resources path (tried when no object
//                                                 of the file has that path): prefab, asset or data.
//   Example (Scenes/First.scene.json):
//     { "objects": [
//         { "name": "Core", "components": [ "ThrowIO.Core" ] },
//         { "name": "Canvas", "components": [ "RectTransform" ], "children": [
//             { "name": "Play", "active": false,
//               "components": [ "Image", { "type": "Button" }, { "type": "ThrowIO.CloseButton" } ] } ] },
//         { "name": "Spawner", "position": [0, 0, 5],
//           "components": [ { "type": "ThrowIO.BonusesSpawner", "count": 3, "mode": "BattleRoyale",
//                             "button": "Canvas/Play", "prefab": "Prefabs/Point",
//                             "corners": { "leftBottom": "Spawner", "rightTop": "Spawner" } } ] } ] }
//
// ScriptableObject asset: <dataPath>/Resources/<path>.json, the JSON object of its fields (same
// VALUE rules; an Object reference is a Resources path). Field initialisers are kept for what the
// file leaves out; Awake and OnEnable run after the fields are set.
//
// ==== Unity's rules applied after a file is read ====
// Null strings become "", null arrays and lists empty ones, null [Serializable] class fields new
// instances. A null field of a UnityEngine.Object type of the engine's stand-ins (GameObject,
// Transform, Text, Sprite, AudioClip...) gets a blank placeholder: for a component, one on a fresh
// hidden GameObject that is in no scene and that FindObjectOfType does not see; for an asset, a blank
// instance. Fields of the game's own MonoBehaviour types stay null unless the file sets them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class SceneFiles
    {
        private static readonly Assembly s_stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();
        private static bool s_appAssembliesLoaded;

        internal sealed class LoadContext
        {
            internal string file;
            internal List<GameObject> roots;
            internal bool lenient;
            internal readonly List<KeyValuePair<Component, JObject>> pending = new List<KeyValuePair<Component, JObject>>();

            internal void Warn(string message)
            {
                if (!lenient) Debug.LogWarning((file != null ? Path.GetFileName(file) + ": " : "") + message);
            }
        }

        // ================= loading files =================

        internal static List<GameObject> LoadSceneObjects(string file, Engine.SceneData scene)
        {
            JToken root = JToken.Parse(File.ReadAllText(file));
            JArray specs = root as JArray ?? root["objects"] as JArray ?? new JArray();
            var ctx = new LoadContext { file = file, roots = new List<GameObject>() };
            foreach (JToken spec in specs) ctx.roots.Add(BuildObject(spec, null, ctx));
            ApplyPending(ctx);
            foreach (GameObject go in ctx.roots) go.m_scene = scene;
            return ctx.roots;
        }

        internal static GameObject LoadPrefab(string file, string resourcePath, Action<GameObject> remember)
        {
            JToken root = JToken.Parse(File.ReadAllText(file));
            JToken spec = root;
            if (root is JArray array) spec = array.Count > 0 ? array[0] : new JObject();
            else if (root["objects"] is JArray objects) spec = objects.Count > 0 ? objects[0] : new JObject();
            var ctx = new LoadContext { file = file, roots = new List<GameObject>() };
            GameObject go = BuildObject(spec, null, ctx);
            if (spec["name"] == null) go.m_name = Path.GetFileName(resourcePath);
            go.m_isAsset = true;
            ctx.roots.Add(go);
            remember(go);
            ApplyPending(ctx);
            return go;
        }

        internal static ScriptableObject LoadScriptableObject(string file, Type type, string name)
        {
            var so = (ScriptableObject)CreateInstance(type);
            so.name = name;
            var ctx = new LoadContext { file = file };
            if (JToken.Parse(File.ReadAllText(file)) is JObject values) ApplyValues(so, values, ctx, false);
            else ctx.Warn("a ScriptableObject file must hold a JSON object");
            FillDefaults(so, type, true, 0);
            Engine.CallMessage(so, "Awake");
            Engine.CallMessage(so, "OnEnable");
            return so;
        }

        private static GameObject BuildObject(JToken token, Transform parent, LoadContext ctx)
        {
            if (!(token is JObject spec)) throw new FormatException("an object entry must be a JSON object: " + token);
            var go = new GameObject("GameObject", (Engine.SceneData)null);
            if (spec["name"] != null) go.m_name = (string)spec["name"];
            if (parent != null)
            {
                go.m_transform.m_parent = parent;
                parent.m_children.Add(go.m_transform);
            }
            if (spec["tag"] != null) go.tag = (string)spec["tag"];
            JToken layer = spec["layer"];
            if (layer != null)
            {
                if (layer.Type == JTokenType.Integer) go.layer = (int)layer;
                else
                {
                    int index = LayerMask.NameToLayer((string)layer);
                    if (index < 0) ctx.Warn("unknown layer '" + layer + "'");
                    else go.layer = index;
                }
            }
            if (spec["active"] != null) go.m_activeSelf = (bool)spec["active"];
            Transform t = go.m_transform;
            if (spec["position"] != null && TryConvert(spec["position"], typeof(Vector3), ctx, out object p)) t.m_localPosition = (Vector3)p;
            if (spec["rotation"] != null && TryConvert(spec["rotation"], typeof(Quaternion), ctx, out object r)) t.m_localRotation = (Quaternion)r;
            if (spec["scale"] != null && TryConvert(spec["scale"], typeof(Vector3), ctx, out object s)) t.m_localScale = (Vector3)s;

            if (spec["components"] is JArray components)
            {
                foreach (JToken entry in components)
                {
                    string typeName = entry.Type == JTokenType.String ? (string)entry : (string)entry["type"];
                    Type type = typeName != null ? FindType(typeName) : null;
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError(Path.GetFileName(ctx.file) + ": unknown component type '" + typeName + "' on " + go.m_name);
                        continue;
                    }
                    Component c = Engine.AddComponent(go, type, false);
                    if (c == null) continue;
                    var values = entry as JObject ?? new JObject();
                    if (values["enabled"] != null && c is Behaviour b) b.m_enabled = (bool)values["enabled"];
                    ctx.pending.Add(new KeyValuePair<Component, JObject>(c, values));
                }
            }
            t = go.m_transform; // a "RectTransform" component replaces the Transform
            if (spec["children"] is JArray children)
            {
                foreach (JToken child in children) BuildObject(child, t, ctx);
            }
            return go;
        }

        private static void ApplyPending(LoadContext ctx)
        {
            foreach (var pair in ctx.pending) ApplyValues(pair.Key, pair.Value, ctx, true);
            foreach (var pair in ctx.pending) FillDefaults(pair.Key, pair.Key.GetType(), true, 0);
        }

        // ================= setting values =================

        internal static void ApplyValues(object target, JObject values, LoadContext ctx, bool componentLevel)
        {
            Type type = target.GetType();
            foreach (var property in values)
            {
                string key = property.Key;
                if (componentLevel && (key == "type" || key == "enabled")) continue;
                PropertyInfo prop = FindStubProperty(type, key);
                FieldInfo field = prop == null ? SerializedFields(type).FirstOrDefault(f => f.Name == key) : null;
                if (prop == null && field == null)
                {
                    ctx.Warn("no serialized field '" + key + "' on " + type.FullName);
                    continue;
                }
                Type memberType = prop != null ? prop.PropertyType : field.FieldType;
                if (!TryConvert(property.Value, memberType, ctx, out object value))
                {
                    ctx.Warn("value for " + type.Name + "." + key + " does not fit " + memberType.Name + ": " + property.Value.ToString(Newtonsoft.Json.Formatting.None));
                    continue;
                }
                if (value == null && memberType.IsValueType) continue;
                try
                {
                    if (prop != null) prop.SetValue(target, value, null);
                    else field.SetValue(target, value);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static PropertyInfo FindStubProperty(Type type, string name)
        {
            PropertyInfo prop;
            try
            {
                prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            }
            catch (AmbiguousMatchException)
            {
                return null;
            }
            if (prop == null || !prop.CanWrite || prop.GetIndexParameters().Length > 0 || prop.GetSetMethod() == null) return null;
            if (prop.DeclaringType.Assembly != s_stubs || !typeof(Object).IsAssignableFrom(prop.DeclaringType)) return null;
            return prop;
        }

        internal static bool TryConvert(JToken token, Type type, LoadContext ctx, out object value)
        {
            value = null;
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                if (type.IsValueType) value = Activator.CreateInstance(type);
                return true;
            }
            try
            {
                if (type == typeof(string))
                {
                    if (token is JValue v) { value = token.Type == JTokenType.String ? (string)token : Convert.ToString(v.Value, CultureInfo.InvariantCulture); return true; }
                    return false;
                }
                if (type.IsEnum)
                {
                    if (token.Type == JTokenType.String) { value = Enum.Parse(type, ((string)token).Trim()); return true; }
                    if (token.Type == JTokenType.Integer) { value = Enum.ToObject(type, (long)token); return true; }
                    return false;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    if (!(token is JValue v)) return false;
                    if (type == typeof(bool))
                    {
                        if (token.Type == JTokenType.Boolean) { value = (bool)token; return true; }
                        if (token.Type == JTokenType.Integer) { value = (long)token != 0; return true; }
                        return false;
                    }
                    if (token.Type != JTokenType.Integer && token.Type != JTokenType.Float && token.Type != JTokenType.Boolean) return false;
                    value = Convert.ChangeType(v.Value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (ctx.lenient) return false;
                    value = ResolveReference(token, type, ctx);
                    return true;
                }
                if (type.IsArray)
                {
                    if (!(token is JArray items)) return false;
                    Type element = type.GetElementType();
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (TryConvert(items[i], element, ctx, out object item)) array.SetValue(item, i);
                        else ctx.Warn("array item " + items[i] + " does not fit " + element.Name);
                    }
                    value = array;
                    return true;
                }
                if (IsList(type))
                {
                    if (!(token is JArray items)) return false;
                    Type element = type.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (JToken itemToken in items)
                    {
                        if (TryConvert(itemToken, element, ctx, out object item)) list.Add(item);
                        else
                        {
                            ctx.Warn("list item " + itemToken + " does not fit " + element.Name);
                            list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                        }
                    }
                    value = list;
                    return true;
                }
                if (token is JArray numbers && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Quaternion) || type == typeof(Color) || type == typeof(Rect)))
                {
                    float[] f = numbers.Select(n => (float)n).ToArray();
                    float At(int i, float d) => i < f.Length ? f[i] : d;
                    if (type == typeof(Vector2)) value = new Vector2(At(0, 0), At(1, 0));
                    else if (type == typeof(Vector3)) value = new Vector3(At(0, 0), At(1, 0), At(2, 0));
                    else if (type == typeof(Quaternion)) value = Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
                    else if (type == typeof(Color)) value = new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
                    else value = new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                    return true;
                }
                if (token is JObject fields && !type.IsAbstract && !type.IsInterface)
                {
                    object instance = CreateInstance(type);
                    ApplyValues(instance, fields, ctx, false);
                    value = instance;
                    return true;
                }
                if (token is JValue primitive)
                {
                    MethodInfo conversion = FindImplicitConversion(type, token.Type);
                    if (conversion != null)
                    {
                        Type from = conversion.GetParameters()[0].ParameterType;
                        object arg = from == typeof(string) ? (string)token : Convert.ChangeType(primitive.Value, from, CultureInfo.InvariantCulture);
                        value = conversion.Invoke(null, new[] { arg });
                        return true;
                    }
                }
                if (ctx.lenient) return false;
                value = token.ToObject(type);
                return true;
            }
            catch (Exception e) when (!(e is TargetInvocationException))
            {
                if (!ctx.lenient) ctx.Warn("cannot read " + token.ToString(Newtonsoft.Json.Formatting.None) + " as " + type.Name + ": " + e.Message);
                value = null;
                return false;
            }
        }

        private static MethodInfo FindImplicitConversion(Type type, JTokenType tokenType)
        {
            Type[] preferred;
            switch (tokenType)
            {
                case JTokenType.Integer: preferred = new[] { typeof(int), typeof(long), typeof(short), typeof(float), typeof(double) }; break;
                case JTokenType.Float: preferred = new[] { typeof(float), typeof(double) }; break;
                case JTokenType.Boolean: preferred = new[] { typeof(bool) }; break;
                case JTokenType.String: preferred = new[] { typeof(string) }; break;
                default: return null;
            }
            MethodInfo[] conversions = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters().Length == 1).ToArray();
            foreach (Type from in preferred)
            {
                MethodInfo m = conversions.FirstOrDefault(x => x.GetParameters()[0].ParameterType == from);
                if (m != null) return m;
            }
            return null;
        }

        private static Object ResolveReference(JToken token, Type type, LoadContext ctx)
        {
            string path = null, componentType = null, resource = null;
            if (token.Type == JTokenType.String) path = (string)token;
            else if (token is JObject spec)
            {
                path = (string)spec["ref"];
                componentType = (string)spec["type"];
                resource = (string)spec["res"];
            }
            else
            {
                ctx.Warn("a reference must be a path string or {\"ref\"/\"res\": ...}: " + token);
                return null;
            }
            if (path != null && ctx.roots != null)
            {
                GameObject go = FindInFile(ctx, path);
                if (go != null) return PickComponent(go, type, componentType, ctx, path);
            }
            string resourcePath = resource ?? path;
            if (resourcePath != null)
            {
                bool wantsObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
                Object asset = Resources.Load(resourcePath, wantsObject ? typeof(GameObject) : type);
                if (asset is GameObject prefab) return PickComponent(prefab, type, componentType, ctx, resourcePath);
                if (asset != null && type.IsInstanceOfType(asset)) return asset;
            }
            ctx.Warn("reference '" + (resourcePath ?? path) + "' (" + type.Name + ") not found in the file nor in Resources");
            return null;
        }

        private static GameObject FindInFile(LoadContext ctx, string path)
        {
            path = path.Trim('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in ctx.roots)
            {
                if (root.m_name != first) continue;
                if (slash < 0) return root;
                Transform t = root.m_transform.Find(path.Substring(slash + 1));
                if (t != null) return t.m_gameObject;
            }
            return null;
        }

        private static Object PickComponent(GameObject go, Type fieldType, string componentType, LoadContext ctx, string path)
        {
            if (componentType == null && (fieldType == typeof(GameObject) || fieldType == typeof(Object))) return go;
            Type wanted = componentType != null ? FindType(componentType) : fieldType;
            Component c = wanted != null ? go.GetComponent(wanted) : null;
            if (c != null && fieldType.IsInstanceOfType(c)) return c;
            ctx.Warn("'" + path + "' has no " + (componentType ?? fieldType.Name));
            return null;
        }

        // ================= Unity's serialization rules =================

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform);

        private static bool IsFrameworkType(Type t)
        {
            Assembly a = t.Assembly;
            return a == typeof(object).Assembly || a == typeof(Uri).Assembly || a == typeof(JToken).Assembly
                || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || IsFrameworkType(t) || t.IsGenericType || t.IsPointer) return false;
            // Any remaining struct counts as serializable whether or not it carries
            // [Serializable]. Unity serializes a custom struct only when it has that attribute.
            if (t.IsValueType) return true;
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface;
        }

        private static bool IsSerializableElement(Type t) => !t.IsArray && !IsList(t) && IsSerializableType(t);

        internal static bool IsSerializableClass(Type t) =>
            !t.IsValueType && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t) && IsSerializableType(t);

        /// <summary>
        /// The fields Unity would serialize: public or [SerializeField], not static/readonly/const/[NonSerialized],
        /// of a serializable type, declared in the type or its bases. Fields declared in the engine's own
        /// stand-in component types are all taken (their state is what Unity serializes natively).
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool stubObject = t.Assembly == s_stubs && typeof(Object).IsAssignableFrom(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly) continue;
                    if (stubObject)
                    {
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
                    }
                    else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            FieldInfo[] result = list.ToArray();
            s_fieldCache[type] = result;
            return result;
        }

        private static bool IsStubDeclared(FieldInfo f) => f.DeclaringType.Assembly == s_stubs && typeof(Object).IsAssignableFrom(f.DeclaringType);

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(type);
            }
        }

        /// <summary>Unity's rules for what a file or a copy leaves null (see the top of this file).</summary>
        internal static void FillDefaults(object target, Type type, bool placeholders, int depth)
        {
            if (target == null || depth > 10) return;
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (IsStubDeclared(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (ft == typeof(string))
                {
                    if (v == null) f.SetValue(target, "");
                }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (placeholders && (Object)v is null && WantsPlaceholder(ft)) f.SetValue(target, CreatePlaceholder(ft));
                }
                else if (ft.IsArray)
                {
                    if (v == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else FillElements((IList)v, ft.GetElementType(), placeholders, depth);
                }
                else if (IsList(ft))
                {
                    if (v == null) f.SetValue(target, Activator.CreateInstance(ft));
                    else FillElements((IList)v, ft.GetGenericArguments()[0], placeholders, depth);
                }
                else if (IsSerializableClass(ft))
                {
                    if (v == null)
                    {
                        v = CreateInstance(ft);
                        f.SetValue(target, v);
                    }
                    FillDefaults(v, v.GetType(), placeholders, depth + 1);
                }
            }
        }

        private static void FillElements(IList list, Type element, bool placeholders, int depth)
        {
            if (!IsSerializableClass(element)) return;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null) list[i] = CreateInstance(element);
                FillDefaults(list[i], list[i].GetType(), placeholders, depth + 1);
            }
        }

        private static bool WantsPlaceholder(Type t) =>
            t.Assembly == s_stubs && !t.IsAbstract && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
            && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject);

        /// <summary>A blank object of the type: a component on a hidden GameObject, or a blank asset.</summary>
        internal static Object CreatePlaceholder(Type type)
        {
            if (type == typeof(GameObject))
            {
                return new GameObject("Placeholder", Engine.s_hiddenScene) { m_isPlaceholder = true };
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(type.Name + " (placeholder)", Engine.s_hiddenScene) { m_isPlaceholder = true };
                return go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            if (type.IsAbstract || type == typeof(Object)) return null;
            return (Object)CreateInstance(type);
        }

        // ================= Instantiate =================

        /// <summary>A copy of the hierarchy in limbo (no scene, no messages yet), with its serialized fields copied.</summary>
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var components = new List<Component>();
            GameObject clone = CloneStructure(source, null, map, components);
            foreach (Component original in components) CopyComponent(original, (Component)map[original], map);
            return clone;
        }

        private static GameObject CloneStructure(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> components)
        {
            var go = new GameObject(source.m_name, (Engine.SceneData)null)
            {
                tag = source.tag,
                layer = source.layer,
                m_activeSelf = source.m_activeSelf,
            };
            map[source] = go;
            Transform st = source.m_transform;
            if (st.GetType() != typeof(Transform)) Engine.AddComponent(go, st.GetType(), false);
            Transform t = go.m_transform;
            map[st] = t;
            components.Add(st);
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            foreach (Component c in source.m_components)
            {
                if (c == st || c.m_destroyed) continue;
                Component copy = Engine.AddComponent(go, c.GetType(), false);
                map[c] = copy;
                components.Add(c);
            }
            foreach (Transform child in st.m_children)
            {
                if (!child.m_destroyed) CloneStructure(child.m_gameObject, t, map, components);
            }
            return go;
        }

        private static void CopyComponent(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour b) ((Behaviour)target).m_enabled = b.m_enabled;
            Type type = source.GetType();
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (CopyValue(f.GetValue(source), map, 0, out object copy)) f.SetValue(target, copy);
            }
            if (type.Assembly != s_stubs) FillDefaults(target, type, false, 0);
        }

        // Arrays and lists are new, [Serializable] classes copied field by field, Object references
        // re-pointed into the copy; false = not copied (the copy keeps its own initial value).
        private static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null) return true;
            if (value is Object o)
            {
                copy = Remap(o, map);
                return true;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string) return true;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (CopyValue(array.GetValue(i), map, depth + 1, out object item)) result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            if (IsList(t))
            {
                var result = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    result.Add(CopyValue(item, map, depth + 1, out object itemCopy) ? itemCopy : null);
                }
                copy = result;
                return true;
            }
            if (IsSerializableClass(t) && depth < 10)
            {
                // The new instance takes the value's runtime type, so a derived object held in a
                // base-typed field stays derived in the copy. Unity's serialization without
                // SerializeReference copies such a field by its declared type and drops the
                // subclass.
                object instance = CreateInstance(t);
                foreach (FieldInfo f in SerializedFields(t))
                {
                    if (CopyValue(f.GetValue(value), map, depth + 1, out object fieldCopy)) f.SetValue(instance, fieldCopy);
                }
                copy = instance;
                return true;
            }
            copy = null;
            return false;
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            if (map.TryGetValue(o, out Object mapped)) return mapped;
            GameObject go = o as GameObject ?? (o as Component)?.m_gameObject;
            // In Unity, a reference to an object outside the copied hierarchy keeps pointing at
            // that same object. Here, a reference to a live placeholder outside the hierarchy is
            // given a copy of the whole placeholder hierarchy, so the original and the clone never
            // share one.
            if (go != null && go.m_isPlaceholder && !go.m_destroyed)
            {
                // A blank part stands for a real one inside the original: the copy gets its own.
                var placeholderMap = new Dictionary<Object, Object>();
                GameObject copy = CloneHierarchy(go, placeholderMap);
                copy.m_isPlaceholder = true;
                copy.m_scene = Engine.s_hiddenScene;
                foreach (var pair in placeholderMap) map[pair.Key] = pair.Value;
                Engine.HierarchyChanged(copy, false);
                return map[o];
            }
            return o;
        }

        /// <summary>Instantiate of an asset (ScriptableObject, Sprite...): a new object with the same fields.</summary>
        internal static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            var copy = (Object)CreateInstance(type);
            if (original is ScriptableObject)
            {
                var map = new Dictionary<Object, Object>();
                foreach (FieldInfo f in SerializedFields(type))
                {
                    if (CopyValue(f.GetValue(original), map, 0, out object value)) f.SetValue(copy, value);
                }
            }
            else
            {
                // Every field, private ones included, is copied as it stands, so arrays, lists and
                // other reference values end up shared by the original and the copy. A copy of an
                // asset made by Unity's Instantiate holds data of its own.
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Engine.CallMessage(copy, "Awake");
                Engine.CallMessage(copy, "OnEnable");
            }
            return copy;
        }

        // ================= type names =================

        /// <summary>A UnityEngine.Object type by full name, or by simple name when that is unique.</summary>
        internal static Type FindType(string name)
        {
            if (s_typeCache.TryGetValue(name, out Type cached)) return cached;
            Type found = SearchType(name);
            if (found == null && !s_appAssembliesLoaded)
            {
                s_appAssembliesLoaded = true;
                LoadAppAssemblies();
                found = SearchType(name);
            }
            if (found != null) s_typeCache[name] = found;
            return found;
        }

        private static Type SearchType(string name)
        {
            var bySimpleName = new List<Type>();
            string stubsName = s_stubs.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                if (assembly != s_stubs && !assembly.GetReferencedAssemblies().Any(a => a.Name == stubsName)) continue;
                Type exact = assembly.GetType(name, false);
                if (exact != null && typeof(Object).IsAssignableFrom(exact)) return exact;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if (t.Name == name && typeof(Object).IsAssignableFrom(t)) bySimpleName.Add(t);
                }
            }
            if (bySimpleName.Count == 1) return bySimpleName[0];
            if (bySimpleName.Count > 1)
            {
                Debug.LogError("Type name '" + name + "' is ambiguous: " + string.Join(", ", bySimpleName.Select(t => t.FullName)));
            }
            return null;
        }

        // The game's assembly may not be loaded yet when the first scene is read.
        private static void LoadAppAssemblies()
        {
            var folders = new HashSet<string> { AppDomain.CurrentDomain.BaseDirectory, Engine.DataPath };
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder)) continue;
                foreach (string file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(file));
                    }
                    catch (Exception)
                    {
                        // Not a loadable managed assembly: nothing of the game's there.
                    }
                }
            }
        }
    }
}
