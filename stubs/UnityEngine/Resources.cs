// Stand-in for the Unity engine (not the real engine): Resources. Load looks in the "Resources" folder beside
// the program (or the folder the host sets): a text file under the path gives a TextAsset; a shipped prefab
// `<path>.prefab` gives a prefab asset GameObject; a shipped material `<path>.mat` (one line, its shader's name)
// gives a new Material of that shader; anything else (textures, models are engine assets) gives null. Every
// path asked for is recorded in Player.ResourceRequests.
// The prefab form is plain text, one line each (`#` starts a comment):
//   <child path or .>: <Component>[, <Component>...]       components on the root (.) or on a child ("a/b", made as needed)
//   <child path or .>: <Component>.<field> = <value>       an int / float / bool / string / enum field (or property) of that component,
//                                                          a colour / vector field (its numbers, space-separated), an array
//                                                          of these (items separated by ';'), or a GameObject field (the path
//                                                          of another shipped prefab), or a Material (a new one of the shader named)
// Components are found by type name across the loaded assemblies; a script's public array, list and string fields
// that the file leaves out are empty (not null), as the engine's serializer gives them. The asset is not part of the
// scene (GameObject.Find does not see it, no Awake/Start runs on it); Instantiate copies it into the scene as a live,
// active object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Player.ResourceRequests.Add(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) && File.Exists(Path.Combine(Folder, path + ".prefab")))
                return LoadPrefab(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(Material)) && File.Exists(Path.Combine(Folder, path + ".mat")))
                return new Material(Shader.Find(File.ReadAllText(Path.Combine(Folder, path + ".mat")).Trim())) { name = Path.GetFileName(path) };
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in s_textExtensions)
            {
                string file = Path.Combine(Folder, path + ext);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // Loaded once per path, as the engine keeps one asset.
        static GameObject LoadPrefab(string path)
        {
            GameObject root;
            if (s_prefabs.TryGetValue(path, out root) && root) return root;
            root = AssetNode(Path.GetFileName(path), null);
            foreach (string raw in File.ReadAllLines(Path.Combine(Folder, path + ".prefab")))
            {
                int hash = raw.IndexOf('#');
                string line = (hash < 0 ? raw : raw.Substring(0, hash)).Trim();
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                GameObject node = Node(root, line.Substring(0, colon).Trim());
                string rest = line.Substring(colon + 1).Trim();
                int equals = rest.IndexOf('=');
                if (equals < 0)
                {
                    foreach (string typeName in rest.Split(','))
                        if (typeName.Trim().Length > 0) node.AttachClone(NewComponent(FindType(typeName.Trim())));
                    continue;
                }
                string member = rest.Substring(0, equals).Trim();
                int dot = member.LastIndexOf('.');
                Component component = node.GetComponent(member.Substring(0, dot));
                string value = rest.Substring(equals + 1).Trim();
                var field = component.GetType().GetField(member.Substring(dot + 1));
                if (field != null) field.SetValue(component, Value(field.FieldType, value));
                else
                {
                    var property = component.GetType().GetProperty(member.Substring(dot + 1));
                    property.SetValue(component, Value(property.PropertyType, value));
                }
            }
            s_prefabs[path] = root;
            return root;
        }

        // As the engine's serializer gives it: a script's public array, list or string field left out is empty, not null, and a serializable class field holds its defaults.
        static Component NewComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            if (!(component is MonoBehaviour)) return component;
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (field.GetValue(component) != null || field.IsInitOnly) continue;
                if (field.FieldType.IsArray) field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (field.FieldType == typeof(string)) field.SetValue(component, "");
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Activator.CreateInstance(field.FieldType));
                else if (field.FieldType.IsClass && field.FieldType.IsSerializable && !typeof(Object).IsAssignableFrom(field.FieldType)) field.SetValue(component, Activator.CreateInstance(field.FieldType, true));
            }
            return component;
        }

        static object Value(Type type, string value)
        {
            if (type == typeof(GameObject)) return Load(value);
            if (type == typeof(Material)) return new Material(Shader.Find(value));
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type.IsArray)
            {
                string[] items = value.Split(';');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Value(type.GetElementType(), items[i].Trim()), i);
                return array;
            }
            if (type.IsPrimitive || type == typeof(string)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            // A colour or vector: its float components, space-separated.
            return Activator.CreateInstance(type, Array.ConvertAll(value.Split(' ', StringSplitOptions.RemoveEmptyEntries), v => (object)float.Parse(v, CultureInfo.InvariantCulture)));
        }

        static GameObject Node(GameObject root, string childPath)
        {
            GameObject node = root;
            if (childPath == ".") return node;
            foreach (string name in childPath.Split('/'))
            {
                Transform child = node.transform.Find(name);
                node = child != null ? child.gameObject : AssetNode(name, node);
            }
            return node;
        }

        // A GameObject outside the scene's list.
        static GameObject AssetNode(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            GameObject.s_all.Remove(go);
            if (parent != null) go.transform.SetParentInternal(parent.transform);
            return go;
        }

        static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type type in assembly.GetTypes())
                    if ((type.Name == name || type.FullName == name) && typeof(Component).IsAssignableFrom(type)) return type;
            throw new TypeLoadException("No component type " + name);
        }
    }
}
