using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdoms.Tests
{
    /// <summary>
    /// Makes the scene nodes a job looks up, as the engine would from a scene: empty GameObjects
    /// with the named components. The roots are kept for the test's clean-up.
    /// </summary>
    public abstract class SceneNodes
    {
        protected readonly List<GameObject> m_roots = new List<GameObject>();

        protected Transform Node(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            if (parent == null)
            {
                m_roots.Add(go);
            }
            foreach (Type component in components)
            {
                go.AddComponent(component);
            }
            return go.transform;
        }

        protected Transform[] Nodes(Transform parent, string[] names, params Type[] components)
        {
            return Array.ConvertAll(names, name => Node(parent, name, components));
        }
    }
}
