// Stand-in for Unity's Resources, TextAsset and prefabs. Resources/ lies beside the running
// assembly; a prefab is a text file that names, one line an object, the components to add (see
// README.md, "Prefab files").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>
        /// A prefab by its path without extension, else the file of that name as a TextAsset, else null.
        /// </summary>
        public static Object Load(string path)
        {
            string prefab = Path.Combine(Root, path + ".prefab");
            if (File.Exists(prefab))
            {
                return new GameObject(Path.GetFileName(path), File.ReadAllLines(prefab));
            }
            string folder = Path.Combine(Root, Path.GetDirectoryName(path));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(candidate => Path.GetFileNameWithoutExtension(candidate) == Path.GetFileName(path))
                : null;
            return file == null ? null : Text(file);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }
            return Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal).Select(Text).OfType<T>().ToArray();
        }

        static TextAsset Text(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) };
        }
    }

    /// <summary>
    /// Builds a prefab's objects in the scene. The first line is the root, a line "name: ..." a child
    /// of it. Each word names a component to add; "field=value" sets that field of the component
    /// before it, where a component type as the value adds that component and assigns it.
    /// </summary>
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Build(string name, string[] lines)
        {
            GameObject root = null;
            foreach (var line in lines.Where(line => line.Trim().Length > 0).DefaultIfEmpty(""))
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                GameObject target;
                if (root == null)
                {
                    target = root = new GameObject(name);
                }
                else
                {
                    target = new GameObject(words[0].TrimEnd(':'));
                    target.transform.SetParent(root.transform, false);
                    words.RemoveAt(0);
                }
                Component current = null;
                foreach (var word in words)
                {
                    int equals = word.IndexOf('=');
                    if (equals < 0)
                    {
                        current = target.AddComponent(TypeNamed(word));
                        continue;
                    }
                    FieldInfo field = current.GetType().GetField(word.Substring(0, equals));
                    field.SetValue(current, Value(target, field.FieldType, word.Substring(equals + 1)));
                }
            }
            return root;
        }

        static object Value(GameObject target, Type type, string text)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                return target.AddComponent(TypeNamed(text));
            }
            if (type != typeof(Vector2) && type != typeof(Vector3))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            float[] numbers = text.Split(',').Select(number => float.Parse(number, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Vector2))
            {
                return new Vector2(numbers[0], numbers[1]);
            }
            return new Vector3(numbers[0], numbers[1], numbers[2]);
        }

        static Type TypeNamed(string typeName)
        {
            Type type;
            if (!types.TryGetValue(typeName, out type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                    .First(candidate => candidate.Name == typeName && typeof(Component).IsAssignableFrom(candidate));
                types[typeName] = type;
            }
            return type;
        }
    }
}
