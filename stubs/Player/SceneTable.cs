/*
 * Stand-in for the scenes and prefabs of the Unity project: builds them from the player's table.
 * Scenes/<Scene>.txt holds scene <Scene> (further files Scenes/<Scene>.<part>.txt add to it); every
 * Prefabs/<group>.txt holds prefabs, each a root object named by its Resources path or by the name a
 * field gives it. Objects and values of the same name in several files are merged. Lines ('#' starts
 * a comment; indentation makes children):
 *   Name : Comp, Comp, @Prefab   an object with components (type names) and the contents of a prefab
 *   key = value                  a value on the object above: on its first component with that field
 *                                or property (Comp.key names the component), or tag, layer, active
 * Values: numbers, true/false, enum and layer names, text, (x, y[, z[, w]]) for vectors, colours and
 * rotations (Euler angles), [a, b] for arrays and lists, null; for an object or component: a path from
 * the object (Child/Grandchild, ., ..) or from a root (/Root/Child), Name[1] for the second of a name,
 * or @Prefab, and Path:Type for that component of the object; for sprites, clips and other assets: a
 * Resources path.
 * Example: "  btnFlag : Button, Image" under "UI : Canvas, SplashUIController".
 * An object or component field left empty takes the object below of the field's name, or else a new
 * child of that name carrying the field's type (a new Button with a child "Text", a Toggle with a
 * "Label", both with a Text); empty asset fields get blank assets. Objects under a Canvas are
 * RectTransforms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class SceneTable
{
    class Node
    {
        public string name, file, where;
        public readonly List<string> comps = new List<string>();
        public readonly List<Node> fields = new List<Node>();
        public readonly List<Node> children = new List<Node>();
        public string value;
    }

    class Build
    {
        public readonly List<GameObject> roots = new List<GameObject>();
        public readonly List<Action> sets = new List<Action>();
        public readonly List<Component> comps = new List<Component>();
        public readonly HashSet<Tuple<Component, string>> given = new HashSet<Tuple<Component, string>>();
        public bool prefab;
    }

    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Dictionary<string, List<Node>> s_Scenes = new Dictionary<string, List<Node>>();
    static readonly List<Node> s_PrefabNodes = new List<Node>();
    static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
    static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

    public static void Load(string folder)
    {
        foreach (var t in new[] { typeof(Object), typeof(GlobalManager), typeof(Tanks.UI.TankRotator) }.SelectMany(t => t.Assembly.GetTypes()))
        {
            if (typeof(Component).IsAssignableFrom(t))
            {
                s_Types[t.FullName] = t;
                if (!s_Types.ContainsKey(t.Name))
                {
                    s_Types[t.Name] = t;
                }
            }
        }
        foreach (var file in Files(folder, "Scenes"))
        {
            var scene = Path.GetFileName(file).Split('.')[0];
            if (!s_Scenes.ContainsKey(scene))
            {
                s_Scenes[scene] = new List<Node>();
            }
            Merge(s_Scenes[scene], Parse(file));
        }
        foreach (var file in Files(folder, "Prefabs"))
        {
            Merge(s_PrefabNodes, Parse(file));
        }
        Runtime.sceneBuilder = BuildScene;
        Runtime.prefabLoader = Prefab;
    }

    static IEnumerable<string> Files(string folder, string kind)
    {
        return Directory.GetFiles(Path.Combine(folder, kind), "*.txt").OrderBy(Path.GetFileNameWithoutExtension, StringComparer.Ordinal);
    }

    static List<Node> Parse(string file)
    {
        var roots = new List<Node>();
        var open = new List<KeyValuePair<int, Node>>();
        var lines = File.ReadAllLines(file);
        for (int i = 0; i < lines.Length; i++)
        {
            var text = lines[i].Trim();
            if (text.Length == 0 || text.StartsWith("#"))
            {
                continue;
            }
            int indent = lines[i].Length - lines[i].TrimStart().Length;
            open.RemoveAll(o => o.Key >= indent);
            var parent = open.Count > 0 ? open[open.Count - 1].Value : null;
            var node = new Node { file = file, where = Path.GetFileName(file) + ":" + (i + 1) };
            int eq = text.IndexOf('='), colon = text.IndexOf(':');
            if (eq >= 0)
            {
                if (parent == null)
                {
                    throw new FormatException(node.where + ": a value outside an object");
                }
                node.name = text.Substring(0, eq).Trim();
                node.value = text.Substring(eq + 1).Trim();
                parent.fields.Add(node);
                continue;
            }
            node.name = (colon < 0 ? text : text.Substring(0, colon)).Trim();
            if (colon >= 0)
            {
                node.comps.AddRange(text.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            }
            (parent == null ? roots : parent.children).Add(node);
            open.Add(new KeyValuePair<int, Node>(indent, node));
        }
        return roots;
    }

    // An object of another file with the same name and parent takes this one's contents.
    static void Merge(List<Node> into, List<Node> nodes)
    {
        foreach (var n in nodes)
        {
            var same = into.FirstOrDefault(x => x.name == n.name && x.file != n.file);
            if (same == null)
            {
                into.Add(n);
                continue;
            }
            same.comps.AddRange(n.comps);
            same.fields.AddRange(n.fields);
            Merge(same.children, n.children);
        }
    }

    static void BuildScene(string name)
    {
        List<Node> roots;
        bool found = s_Scenes.TryGetValue(name, out roots);
        Console.WriteLine("-- scene " + name + (found ? "" : ": not in the table"));
        if (found)
        {
            Make(roots, false);
        }
    }

    static GameObject Prefab(string path)
    {
        GameObject go;
        if (!s_Prefabs.TryGetValue(path, out go) || go == null)
        {
            var node = s_PrefabNodes.FirstOrDefault(n => n.name == path);
            if (node == null)
            {
                Console.WriteLine("-- prefab " + path + ": not in the table");
                return null;
            }
            s_Prefabs[path] = go = Make(new List<Node> { node }, true)[0];
        }
        return go;
    }

    // Objects and components first, then the values (they may name any object), then the empty fields.
    static List<GameObject> Make(List<Node> nodes, bool prefab)
    {
        var b = new Build { prefab = prefab };
        foreach (var n in nodes)
        {
            b.roots.Add(Make(n, null, b));
        }
        foreach (var set in b.sets)
        {
            set();
        }
        for (int i = 0; i < b.comps.Count; i++)
        {
            Fill(b.comps[i], b);
        }
        return b.roots;
    }

    static GameObject Make(Node n, Transform parent, Build b)
    {
        var go = parent == null && b.prefab ? Runtime.Prefab(n.name) : new GameObject(n.name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        Apply(n, go, b);
        return go;
    }

    static void Apply(Node n, GameObject go, Build b)
    {
        foreach (var c in n.comps)
        {
            if (c.StartsWith("@"))
            {
                var node = s_PrefabNodes.FirstOrDefault(x => x.name == c.Substring(1));
                if (node == null)
                {
                    throw new FormatException(n.where + ": no prefab " + c);
                }
                Apply(node, go, b);
                continue;
            }
            Type type;
            if (!s_Types.TryGetValue(c, out type))
            {
                throw new FormatException(n.where + ": no component type " + c);
            }
            Need(go, type, b);
        }
        if (go.GetComponent<Canvas>() != null || go.transform.parent is RectTransform)
        {
            go.AddComponent(typeof(RectTransform));
        }
        foreach (var child in n.children)
        {
            Make(child, go.transform, b);
        }
        foreach (var f in n.fields)
        {
            b.sets.Add(() => Set(go, f, b));
        }
    }

    static Component Need(GameObject go, Type type, Build b)
    {
        var c = go.GetComponent(type);
        if (c == null)
        {
            b.comps.Add(c = go.AddComponent(type));
        }
        return c;
    }

    static void Set(GameObject go, Node f, Build b)
    {
        var key = f.name;
        var comp = key.Contains('.') ? key.Substring(0, key.LastIndexOf('.')) : null;
        key = key.Substring(key.LastIndexOf('.') + 1);
        if (comp == null && key == "active")
        {
            go.SetActive(bool.Parse(f.value));
            return;
        }
        foreach (var target in go.GetComponents<Component>().Cast<object>().Concat(new[] { go }))
        {
            var m = comp == null || target.GetType().Name == comp ? Member(target.GetType(), key) : null;
            if (m != null)
            {
                var field = m as FieldInfo;
                var prop = m as PropertyInfo;
                object value;
                try
                {
                    value = Value(f.value, field != null ? field.FieldType : prop.PropertyType, go, b);
                }
                catch (Exception e)
                {
                    throw new FormatException(f.where + ": " + e.Message);
                }
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    prop.SetValue(target, value, null);
                }
                if (target is Component)
                {
                    b.given.Add(Tuple.Create((Component)target, key));
                }
                return;
            }
        }
        throw new FormatException(f.where + ": no field " + f.name + " on " + go.name);
    }

    static MemberInfo Member(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var field = t.GetField(name, Members);
            if (field != null)
            {
                return field;
            }
            var prop = t.GetProperty(name, Members);
            if (prop != null && prop.CanWrite)
            {
                return prop;
            }
        }
        return null;
    }

    // A value of the table (or a typed command's argument) as the given type.
    public static object Value(string s, Type type, GameObject at)
    {
        return Value(s, type, at, null);
    }

    static object Value(string s, Type type, GameObject at, Build b)
    {
        if (s == "null")
        {
            return null;
        }
        if (type == typeof(string))
        {
            return s.Length > 1 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }
        var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        if (element != null)
        {
            var items = Split(s.Trim().TrimStart('[').TrimEnd(']')).Select(x => Value(x, element, at, b)).ToArray();
            var list = type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(type);
            for (int i = 0; i < items.Length; i++)
            {
                if (type.IsArray)
                {
                    list[i] = items[i];
                }
                else
                {
                    list.Add(items[i]);
                }
            }
            return list;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, s);
        }
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            if (s.Contains(":"))
            {
                type = s_Types[s.Substring(s.IndexOf(':') + 1)];
                s = s.Remove(s.IndexOf(':'));
            }
            var go = s.StartsWith("@") ? Prefab(s.Substring(1)) : Find(s, at, b);
            if (go == null)
            {
                throw new ArgumentException("no object " + s);
            }
            return type == typeof(GameObject) ? (object)go : Need(go, type, b ?? new Build());
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            return Resources.Load(s, type);
        }
        if (s.StartsWith("("))
        {
            var n = Split(s.Trim('(', ')')).Select(x => (object)float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return type == typeof(Quaternion) ? Quaternion.Euler((float)n[0], (float)n[1], (float)n[2]) : Activator.CreateInstance(type, n);
        }
        if (type == typeof(int) && LayerMask.NameToLayer(s) >= 0)
        {
            return LayerMask.NameToLayer(s);
        }
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    // Splits at the commas outside brackets.
    static IEnumerable<string> Split(string s)
    {
        int depth = 0, start = 0;
        for (int i = 0; i <= s.Length; i++)
        {
            if (i == s.Length || (s[i] == ',' && depth == 0))
            {
                var item = s.Substring(start, i - start).Trim();
                if (item.Length > 0)
                {
                    yield return item;
                }
                start = i + 1;
            }
            else if (s[i] == '(' || s[i] == '[')
            {
                depth++;
            }
            else if (s[i] == ')' || s[i] == ']')
            {
                depth--;
            }
        }
    }

    // A path from a root of the running scene.
    public static GameObject Find(string path)
    {
        return Find(path, null, null);
    }

    // A path from the object or, after '/', from a root of the objects being built. Names may hold a
    // '/' (a prefab's clone is named by its Resources path): the longest name that fits is taken.
    static GameObject Find(string path, GameObject at, Build b)
    {
        var parts = path.Split('/');
        var t = at == null || parts[0].Length == 0 ? null : at.transform;
        var level = t != null ? null : (b != null ? b.roots : Runtime.Roots()).Select(r => r.transform);
        for (int i = parts[0].Length == 0 ? 1 : 0; i < parts.Length; i++)
        {
            if (t != null && (parts[i] == "." || parts[i] == ".."))
            {
                t = parts[i] == "." ? t : t.parent;
                continue;
            }
            level = level ?? t.Cast<Transform>();
            int n = parts.Length - i;
            for (t = null; t == null && n > 0; n--)
            {
                t = Pick(level, string.Join("/", parts, i, n));
            }
            if (t == null)
            {
                return null;
            }
            i += n;
            level = null;
        }
        return t == null ? null : t.gameObject;
    }

    // "Name" is the first object of that name, "Name[n]" the one at index n among them.
    static Transform Pick(IEnumerable<Transform> list, string name)
    {
        int index = 0, open = name.LastIndexOf('[');
        if (name.EndsWith("]") && open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index))
        {
            name = name.Substring(0, open);
        }
        return list.Where(t => t.name == name).Skip(index).FirstOrDefault();
    }

    static void Fill(Component c, Build b)
    {
        for (var type = c.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
        {
            foreach (var f in type.GetFields(Members))
            {
                if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    && typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null && !b.given.Contains(Tuple.Create(c, f.Name)))
                {
                    f.SetValue(c, Default(c, f.Name, f.FieldType, b));
                }
            }
        }
    }

    static object Default(Component c, string name, Type type, Build b)
    {
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        Transform child = null;
        var queue = new Queue<Transform>(c.transform.Cast<Transform>());
        while (child == null && queue.Count > 0)
        {
            var t = queue.Dequeue();
            child = t.name == name ? t : null;
            foreach (Transform x in t)
            {
                queue.Enqueue(x);
            }
        }
        if (child != null)
        {
            return type == typeof(GameObject) ? (object)child.gameObject : Need(child.gameObject, type, b);
        }
        var go = Make(new Node { name = name }, c.transform, b);
        if (type == typeof(Button) || type == typeof(Toggle))
        {
            Need(Make(new Node { name = type == typeof(Button) ? "Text" : "Label" }, go.transform, b), typeof(Text), b);
        }
        return type == typeof(GameObject) ? (object)go : Need(go, type, b);
    }
}
