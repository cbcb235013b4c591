// Stand-in for Unity's serialization as Instantiate uses it: copies an object tree with its serialized fields,
// and fills a placeholder's unset references with blank objects, as a scene with blank art would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation;
            }
            RestoreActive(source.transform, t);
            if (root.activeInHierarchy)
            {
                Engine.Activated(root);
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = false;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && Object.Alive(c))
                {
                    Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.go = copy;
                    copy.components.Add(nc);
                    map[c] = nc;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        static void RestoreActive(Transform source, Transform copy)
        {
            copy.gameObject.active = source.gameObject.active;
            for (int i = 0; i < source.children.Count; i++)
            {
                RestoreActive(source.children[i], copy.children[i]);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = all || t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly && !engine || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    {
                        yield return f;
                    }
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), false))
            {
                if (Copy(f.GetValue(from), f.FieldType, map, 0, out object value))
                {
                    f.SetValue(to, value);
                }
            }
        }

        static bool Copy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            switch (value)
            {
                case null:
                case string _:
                // A struct is copied whole, so an Object reference held inside a serializable
                // struct still points at the original tree; Unity's Instantiate would point it at
                // the matching copy.
                case ValueType _:
                    return true;
                case Object o:
                    result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                    return true;
                // Arrays and lists are copied whatever their element type; Unity serializes them
                // only when it can serialize the element type, and otherwise leaves the clone's
                // field at its default.
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        Copy(array.GetValue(i), array.GetType().GetElementType(), map, depth, out object item);
                        copy.SetValue(item, i);
                    }
                    result = copy;
                    return true;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    Copy(item, vt.GetGenericArguments()[0], map, depth, out object c);
                    list.Add(c);
                }
                result = list;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute)) && depth < 8 && vt.Assembly != EngineAssembly)
            {
                object copy = Activator.CreateInstance(vt, true);
                foreach (FieldInfo f in Fields(vt, false))
                {
                    if (Copy(f.GetValue(value), f.FieldType, map, depth + 1, out object c))
                    {
                        f.SetValue(copy, c);
                    }
                }
                result = copy;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unity leaves an unassigned object reference null; this stub fills each null serialized
        /// field of the component, and Blank goes on into the game's own components only while
        /// depth stays above zero.
        /// </summary>
        internal static void Fill(Component component, int depth)
        {
            foreach (FieldInfo f in Fields(component.GetType(), false))
            {
                if (f.GetValue(component) == null && Blank(f.FieldType, f.Name, component.transform, depth) is object blank)
                {
                    f.SetValue(component, blank);
                }
            }
        }

        static object Blank(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(parent);
                return go;
            }
            if (!typeof(Object).IsAssignableFrom(type))
            {
                // as Unity's serializer does, a field of a [Serializable] class of the game's gets a default instance
                bool serializable = type.IsClass && !type.IsArray && !type.IsGenericType && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
                return serializable && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : null;
            }
            // An abstract field type gets the first concrete type found in its own assembly, a
            // choice Unity's serializer never makes.
            Type concrete = type.IsAbstract ? type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType) : type;
            if (concrete == null || concrete.IsGenericType || concrete == typeof(Transform) || concrete == typeof(RectTransform))
            {
                if (concrete == typeof(Transform) || concrete == typeof(RectTransform))
                {
                    GameObject holder = new GameObject(name);
                    holder.transform.SetParent(parent);
                    return holder.transform;
                }
                return null;
            }
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                if (depth <= 0 && concrete.Assembly != EngineAssembly)
                {
                    return null;
                }
                GameObject go = new GameObject(name);
                go.transform.SetParent(parent);
                Component c = go.AddComponent(concrete);
                if (concrete.Assembly != EngineAssembly)
                {
                    Fill(c, depth - 1);
                }
                return c;
            }
            Object art = (Object)Activator.CreateInstance(concrete, true);
            art.name = name;
            return art;
        }
    }
}
