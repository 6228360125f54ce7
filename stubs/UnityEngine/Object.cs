// Stand-in for the Unity engine (not the real engine): Object, the base of every engine object.
// Real bookkeeping: names, instance ids, the engine's null rule (a destroyed object compares equal to null),
// Instantiate (copies a hierarchy and its components' fields) and Destroy (done at the end of the frame).
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextInstanceId = 1;

        int m_instanceId;
        string m_name = "";
        internal bool m_destroyed;

        public Object()
        {
            m_instanceId = s_nextInstanceId++;
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID() { return m_instanceId; }

        #region Instantiate / Destroy

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Cloner.Clone(original);
            Transform t = clone is GameObject go ? go.transform : (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        // Destroyed at the end of the current frame (after LateUpdate), as the engine does.
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj)) return;
            Player.QueueDestroy(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Player.QueueDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            obj.DestroyNow();
        }

        // Levels are only recorded here, never unloaded, so every object already outlives a level load.
        public static void DontDestroyOnLoad(Object target) { }

        // Every live object of the type in the scene (GameObjects and their components).
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.s_all)
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        // Instantiate of an asset (material, mesh, texture...): a field-by-field copy under a new id.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_instanceId = s_nextInstanceId++;
            copy.m_name = m_name + "(Clone)";
            return copy;
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
        }

        #endregion

        #region The engine's null rule

        static bool IsAlive(Object o) { return (object)o != null && !o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive || !bAlive) return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override int GetHashCode() { return m_instanceId; }

        #endregion

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }
}
