// Stand-in for the Unity engine (not the real engine): Component, a part attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        /// <summary>
        /// This walks the parents through GameObject.GetComponentInParent, which also finds
        /// components on inactive objects. Unity's form without an argument skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        // After Instantiate copied the fields: a component gives up what only the original may share.
        internal virtual void OnCloned() { }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            Internal.Player.ComponentDestroyed(this);
            m_gameObject.RemoveComponent(this);
            base.DestroyNow();
        }
    }
}
