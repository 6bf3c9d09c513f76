// Stand-in for Unity's prefab assets (not the engine): reads the prefab text format of stubs/README.md into a template GameObject outside the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class PrefabLoader
    {
        static readonly Dictionary<string, GameObject> s_Cache = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The template for an asset path such as "Assets/Game/UI/UIForms/GameForm.prefab" (under Host.AssetsRoot), cached; a missing file gives a blank object named after it.</summary>
        public static GameObject Load(string assetPath)
        {
            if (s_Cache.TryGetValue(assetPath, out var cached) && cached) return cached;
            string file = Path.Combine(Host.AssetsRoot, assetPath);
            var root = File.Exists(file) ? Parse(File.ReadAllLines(file), assetPath) : null;
            root = root ?? new GameObject(Path.GetFileNameWithoutExtension(assetPath), false);
            return s_Cache[assetPath] = root;
        }

        internal static void ClearCache() => s_Cache.Clear();

        sealed class Node { public int Depth; public GameObject Go; public Component Comp; public bool Skip; }

        static GameObject Parse(string[] lines, string where)
        {
            GameObject root = null;
            var stack = new Stack<Node>();
            var sets = new List<(Component comp, string name, string value, int line)>();
            for (int i = 0; i < lines.Length; i++)
            {
                string raw = Regex.Replace(lines[i].Replace("\t", "  ").TrimEnd('\r'), @"\s+#(\s.*)?$", "");
                string text = raw.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                while (stack.Count > 0 && stack.Peek().Depth >= depth) stack.Pop();
                if (stack.Count == 0)
                {
                    if (root != null) { Warn(where, i, "a second root is ignored"); continue; }
                    root = new GameObject(ObjectName(text, out bool rootOn), false) { m_ActiveSelf = rootOn };
                    stack.Push(new Node { Depth = depth, Go = root });
                    continue;
                }
                var parent = stack.Peek();
                if (parent.Skip) { stack.Push(new Node { Depth = depth, Skip = true }); continue; }
                if (parent.Comp != null)
                {
                    int eq = text.IndexOf('=');
                    if (eq < 0) Warn(where, i, "expected 'field = value'");
                    else sets.Add((parent.Comp, text.Substring(0, eq).Trim(), text.Substring(eq + 1).Trim(), i));
                    stack.Push(new Node { Depth = depth, Skip = true });
                }
                else if (text.StartsWith("+"))
                {
                    var type = FindType(text.Substring(1).Trim(), typeof(Component));
                    if (type == null || type.IsAbstract) { Warn(where, i, "no component type " + text); stack.Push(new Node { Depth = depth, Skip = true }); continue; }
                    stack.Push(new Node { Depth = depth, Go = parent.Go, Comp = parent.Go.AddComponent(type) });
                }
                else
                {
                    var go = new GameObject(ObjectName(text, out bool on), false) { m_ActiveSelf = on };
                    go.m_Transform.m_Parent = parent.Go.m_Transform;
                    parent.Go.m_Transform.m_Children.Add(go.m_Transform);
                    stack.Push(new Node { Depth = depth, Go = go });
                }
            }
            if (root == null) return null;
            var done = new HashSet<(Component, string)>();
            foreach (var s in sets)
            {
                try { if (Set(s.comp, s.name, s.value, root)) done.Add((s.comp, s.name)); else Warn(where, s.line, "no field " + s.name + " on " + s.comp.GetType().Name); }
                catch (Exception e) { Warn(where, s.line, "cannot set " + s.name + " = " + s.value + ": " + e.Message); }
            }
            FillBlanks(root, done);
            return root;
        }

        static string ObjectName(string text, out bool active)
        {
            active = !text.EndsWith("!inactive");
            return active ? text : text.Substring(0, text.Length - "!inactive".Length).TrimEnd();
        }

        static void Warn(string where, int line, string what) => Debug.LogWarning(where + ":" + (line + 1) + ": " + what);

        /// <summary>A type by full or simple name across the loaded assemblies; on a tie, one outside the stand-ins wins.</summary>
        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.FullName + ":" + name;
            if (s_Types.TryGetValue(key, out var found)) return found;
            var matches = new List<Type>();
            foreach (var asm in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies)
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if ((t.FullName == name || t.Name == name) && baseType.IsAssignableFrom(t)) matches.Add(t);
            }
            found = matches.FirstOrDefault(t => t.FullName == name)
                ?? matches.FirstOrDefault(t => t.Assembly != typeof(Object).Assembly)
                ?? matches.FirstOrDefault();
            if (found != null) s_Types[key] = found;
            return found;
        }

        static bool Set(Component comp, string name, string value, GameObject root)
        {
            for (var t = comp.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null) { f.SetValue(comp, Value(value, f.FieldType, root, f.GetValue(comp))); return true; }
                // Unlike Unity's serializer, which fills only serialized fields, this sets any
                // instance field, public or not, or any writable property, searching from the
                // component's own type up through its base types.
                var p = t.GetProperty(name, All);
                if (p != null && p.CanWrite) { p.SetValue(comp, Value(value, p.PropertyType, root, p.CanRead ? p.GetValue(comp) : null)); return true; }
            }
            return false;
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"") : s;

        static float[] Floats(string s) => s.Trim('(', ')', ' ').Split(',').Select(x => float.Parse(x.Trim(), Inv)).ToArray();

        /// <summary>Parses a value of the prefab format for a member of type t.</summary>
        static object Value(string s, Type t, GameObject root, object current)
        {
            if (s == "null" && !t.IsValueType) return null;
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (UnityEventBase)(current ?? Activator.CreateInstance(t, true));
                foreach (var call in Split(s, ';')) ev.AddPersistentCall(Call(call.Trim(), root));
                return ev;
            }
            if (t == typeof(string)) return Unquote(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t == typeof(Vector2)) { var v = Floats(s); return new Vector2(v[0], v[1]); }
            if (t == typeof(Vector3)) { var v = Floats(s); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); }
            if (t == typeof(Quaternion)) { var v = Floats(s); return Quaternion.Euler(v[0], v[1], v.Length > 2 ? v[2] : 0); }
            if (t == typeof(Rect)) { var v = Floats(s); return new Rect(v[0], v[1], v[2], v[3]); }
            if (t == typeof(Color))
            {
                if (ColorUtility.TryParseHtmlString(s, out var c)) return c;
                var v = Floats(s); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var inner = s.Trim();
                if (inner.StartsWith("[") && inner.EndsWith("]")) inner = inner.Substring(1, inner.Length - 2);
                var items = inner.Trim().Length == 0 ? new List<string>() : Split(inner, ',');
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var it in items) list.Add(Value(it.Trim(), et, root, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count); list.CopyTo(arr, 0); return arr;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (s.StartsWith("@"))
                {
                    var go = Resolve(root, s.Substring(1).Trim());
                    if (go == null) throw new Exception("no object at path " + s);
                    if (t == typeof(GameObject) || t == typeof(Object)) return go;
                    var c = go.GetComponent(t);
                    if (c == null) throw new Exception("no " + t.Name + " on " + s);
                    return c;
                }
                var blank = (Object)Activator.CreateInstance(t, true);
                blank.name = Unquote(s);
                return blank;
            }
            return Convert.ChangeType(s, Nullable.GetUnderlyingType(t) ?? t, Inv);
        }

        /// <summary>Splits at separators outside brackets, parentheses and quotes.</summary>
        static List<string> Split(string s, char sep)
        {
            var parts = new List<string>();
            int level = 0, start = 0; bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') quoted = !quoted;
                else if (!quoted && (c == '(' || c == '[')) level++;
                else if (!quoted && (c == ')' || c == ']')) level--;
                else if (!quoted && level == 0 && c == sep) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        static GameObject Resolve(GameObject root, string path)
        {
            path = path.Trim().Trim('/');
            if (path.Length == 0 || path == ".") return root;
            return root.m_Transform.Find(path)?.m_GameObject;
        }

        /// <summary>"@path Type.Method(arg)": a persistent call on the object at path (Type "GameObject" for the object itself).</summary>
        static PersistentCall Call(string s, GameObject root)
        {
            int open = s.LastIndexOf('(');
            if (!s.StartsWith("@") || open < 0 || !s.EndsWith(")")) throw new Exception("expected '@path Type.Method(arg)'");
            string head = s.Substring(1, open - 1).TrimEnd(), arg = s.Substring(open + 1, s.Length - open - 2).Trim();
            int sp = head.LastIndexOf(' ');
            string path = sp < 0 ? "" : head.Substring(0, sp), typeAndMethod = head.Substring(sp + 1);
            int dot = typeAndMethod.LastIndexOf('.');
            string typeName = typeAndMethod.Substring(0, dot), method = typeAndMethod.Substring(dot + 1);
            var go = Resolve(root, path) ?? throw new Exception("no object at path @" + path);
            Object target = go;
            if (typeName != "GameObject")
            {
                var type = FindType(typeName, typeof(Component)) ?? throw new Exception("no component type " + typeName);
                target = go.GetComponent(type) ?? throw new Exception("no " + typeName + " on @" + path);
            }
            return new PersistentCall { target = target, methodName = method, argument = arg.Length == 0 ? null : Unquote(arg) };
        }

        /// <summary>Fills each unset [SerializeField] (or public) reference of the game's own components with a blank object of its type.</summary>
        static void FillBlanks(GameObject root, HashSet<(Component, string)> done)
        {
            foreach (var go in root.Tree(true).ToList())
                foreach (var comp in go.m_Components.ToArray())
                    for (var t = comp.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                        foreach (var f in t.GetFields(All))
                        {
                            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || done.Contains((comp, f.Name))) continue;
                            var ft = f.FieldType;
                            if (typeof(Object).IsAssignableFrom(ft))
                            {
                                // Unity leaves an unassigned serialized reference null, but here
                                // the field is given a blank of its type whenever Blank can make
                                // one.
                                if (f.GetValue(comp) is Object o && !ReferenceEquals(o, null)) continue;
                                var blank = Blank(go, f.Name, ft);
                                if (blank != null) f.SetValue(comp, blank);
                            }
                            else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && f.GetValue(comp) == null)
                                f.SetValue(comp, Array.CreateInstance(ft.GetElementType(), 0));
                            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]) && f.GetValue(comp) == null)
                                f.SetValue(comp, Activator.CreateInstance(ft));
                        }
        }

        /// <summary>A blank of type t: art types are new empty objects; a GameObject or component lives on a hidden object kept by owner (cloned with it, never in the hierarchy or the scene).</summary>
        static Object Blank(GameObject owner, string name, Type t)
        {
            if (t.IsAbstract) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = new GameObject(name, false);
                (owner.m_Hidden ??= new List<GameObject>()).Add(go);
                if (t == typeof(GameObject)) return go;
                return go.AddComponent(t);
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }
}
