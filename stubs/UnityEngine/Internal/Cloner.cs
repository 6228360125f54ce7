// Stand-in for the Unity engine (not the real engine): what Object.Instantiate does.
// A GameObject is copied with its children and components; a component's fields are copied as the engine
// serialises them (public, not [NonSerialized]; the engine's own components: every field not marked [NonSerialized]),
// with references to objects inside the copied hierarchy pointed at their copies. Assets (materials, meshes...) are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, null);
            if (original is Component c)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneHierarchy(c.gameObject, map);
                return map[c];
            }
            return original.CloneAsset();
        }

        static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CreateShell(original, map);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            Player.HierarchyCreated(root);
            return root;
        }

        // The copy's objects and components, with no field copied yet.
        static GameObject CreateShell(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActiveSilently(original.activeSelf);
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachClone(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform)
            {
                GameObject childCopy = CreateShell(child.gameObject, map);
                childCopy.transform.SetParentInternal(copy.transform);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform t)
            {
                Transform tt = (Transform)to;
                tt.localPosition = t.localPosition;
                tt.localRotation = t.localRotation;
                tt.localScale = t.localScale;
                return;
            }
            if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
            CopyObjectFields(from, to, typeof(Behaviour), map, 0);
            to.OnCloned();
        }

        // Copies the fields declared below the given base type.
        internal static void CopyObjectFields(object from, object to, Type stopAt, Dictionary<Object, Object> map, int depth)
        {
            for (Type type = from.GetType(); type != null && type != stopAt && type != typeof(MonoBehaviour) && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(Fields))
                {
                    if (engineType ? NotSerialized(f) : !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        static bool IsSerialized(FieldInfo f)
        {
            if (NotSerialized(f) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // For project types only public fields count, so a private [SerializeField] field is
            // not copied, unlike Unity, which serialises it.
            return f.IsPublic;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null here. Unity's serialiser gives a null array, list or
            // [Serializable] class field a new empty one.
            if (value == null) return null;
            if (value is Object o)
            {
                Object copy;
                return map != null && map.TryGetValue(o, out copy) ? copy : o;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            // A [Serializable] class of the project is copied too (as the engine does, a few levels deep).
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(string).Assembly && depth < 7 && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                CopyObjectFields(value, copy, typeof(object), map, depth + 1);
                return copy;
            }
            // Anything else, such as a public Dictionary, is shared with the original by
            // reference. Unity does not serialise it, so Unity's copy keeps the field's initial
            // value.
            return value;
        }
    }
}
