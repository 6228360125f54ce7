/*
 * Extension methods for walking a Unity Transform hierarchy: ancestry tests by reference or by
 * name, depth-first name searches that also reach inactive children, collection of descendants
 * carrying a component, a visit with an early-stop callback, and scaling of material colours. Most
 * public methods hand off to a private recursive helper and keep no state between calls. The
 * colour walk stops below depth 99 and the name searches below depth 999.
 */
using UnityEngine;
using System.Collections.Generic;

namespace KingdomsClient
{
    public static class TransformHelpers
    {
        /// <summary>
        /// Walks up the parent chain until it meets parent or passes the root. Any ancestor counts,
        /// not only the direct parent. Passing null climbs to the root, whose parent is null, so it
        /// returns true.
        /// </summary>
        public static bool HasParent(this Transform transform, Transform parent)
        {
            while (transform.parent != null && transform.parent != parent)
            {
                transform = transform.parent;
            }

            return transform.parent == parent;
        }


        /// <summary>
        /// Same climb as above, but it matches by name, so the first ancestor with that name ends
        /// the walk. Reaching the root without a match returns false.
        /// </summary>
        public static bool HasParent(this Transform transform, string parentName)
        {
            while ((transform.parent != null) && (transform.parent.name != parentName))
            {
                transform = transform.parent;
            }

            return (transform.parent != null) && (transform.parent.name == parentName);
        }


        /// <summary>
        /// Matches include the starting transform itself and inactive children, since foreach over
        /// a Transform enumerates every child. Results come in post-order, with children listed
        /// before their parent.
        /// </summary>
        public static List<Transform> FindAllChildrenWithComponent<T>(this Transform parent) where T : Component
        {
            List<Transform> list = new List<Transform>();
            FindAllActiveWithComponent<T>(parent, list);
            return list;
        }


        /// <summary>
        /// Returns the first match in depth-first pre-order. The starting transform itself is never
        /// tested, and null comes back when nothing matches.
        /// </summary>
        public static Transform FindIncludingInactive(this Transform transform, string name)
        {
            return FindIncludingInactiveRecurse(transform, name, 0);
        }


        /// <summary>
        /// Collects every descendant with the given name in depth-first pre-order. The starting
        /// transform itself is not tested.
        /// </summary>
        public static List<Transform> FindAllIncludingInactive(this Transform transform, string name)
        {
            List<Transform> list = new List<Transform>();
            return FindAllIncludingInactiveRecurse(transform, list, name, 0);
        }


        /// <summary>
        /// Return false from the callback to stop the whole traversal.
        /// </summary>
        public delegate bool VisitCallback(Transform transform);

        /// <summary>
        /// Visits the transform itself and then its descendants depth-first. Returns false as soon
        /// as any callback returns false, and no further nodes are visited after that. A null
        /// callback visits everything and returns true.
        /// </summary>
        public static bool Visit(this Transform transform, VisitCallback callback)
        {
            return VisitRecurse(transform, callback);
        }

        /// <summary>
        /// Multiplies _Color on every material of every mesh in the subtree, the root included.
        /// Colour times float scales alpha too, so a factor of 0.5 halves RGB and A.
        /// </summary>
        public static void MultiplyMeshMaterialMainColour(this Transform transform, float factor)
        {
            MultiplyMeshMaterialMainColourRecurse(transform, factor, 0);
        }

        #region Private Methods

        #region FindAllActiveWithComponent

        private static void FindAllActiveWithComponent<T>(this Transform transform, List<Transform> list) where T : Component
        {
            foreach( Transform child in transform )
            {
                FindAllActiveWithComponent<T>( child, list );
            }

            if( transform.gameObject.GetComponent<T>() != null )
            {
                list.Add( transform );
            }
        }
        #endregion

        #region MultiplyMeshMaterialMainColour

        private static void MultiplyMeshMaterialMainColourRecurse(this Transform transform, float factor, int depth)
        {
            // Nodes more than 99 levels below the start are skipped, together with their subtrees.
            if (depth > 99)
                return; // something wrong - stop here!

            // Only objects with a MeshFilter are touched. The renderer is looked up separately and
            // may still be absent. Reading materials yields per-renderer instances, so shared
            // materials elsewhere keep their colour.
            if (transform.GetComponent<MeshFilter>() != null)
            {
                // retrieve material
                MeshRenderer meshRenderer = transform.GetComponent<MeshRenderer>(); // via meshFilter works too

                if (meshRenderer != null)
                {
                    // run through all materials
                    foreach(Material material in meshRenderer.materials)
                    {
                        // has _Color?
                        if (material.HasProperty("_Color"))
                            material.color *= factor;
                    }
                }
            }

            // also for all children
            foreach (Transform child in transform)
            {
                child.MultiplyMeshMaterialMainColourRecurse(factor, depth + 1);
            }
        }

        #endregion


        #region FindIncludingInactiveRecurse

        private static Transform FindIncludingInactiveRecurse(this Transform transform, string name, int depth)
        {
            // Levels deeper than 999 below the start are not searched.
            if (depth > 999) return null;
            if (transform == null) return null;
            // Each child is tested before its own subtree. So if child A has a descendant named
            // "X" and a later sibling B is itself "X", the descendant under A is returned.
            foreach (Transform t in transform)
            {
                if (t.name == name)
                    return t;
                Transform tReturned = FindIncludingInactiveRecurse(t, name, depth + 1);
                if (tReturned != null)
                    return tReturned;
            }
            return null;
        }
        #endregion

        #region FindAllIncludingInactiveRecurse

        private static List<Transform> FindAllIncludingInactiveRecurse(this Transform transform, List<Transform> list, string name, int depth)
        {
            if (depth > 999) return null;

            foreach (Transform t in transform)
            {
                if (t.name == name)
                {
                    list.Add(t);
                }

                // The same list instance is passed down, so the child call appends its own matches
                // directly. childResults is that list, so the Contains check below finds every
                // entry already present.
                List<Transform> childResults = FindAllIncludingInactiveRecurse(t, list, name, depth + 1);
                foreach(Transform child in childResults)
                {
                    if(!list.Contains(child))
                    {
                        list.Add(child);
                    }
                }
            }

            return list;
        }
        #endregion

        #region VisitRecurse
        private static bool VisitRecurse(this Transform transform, VisitCallback callback)
        {
            // A node is seen before its children. A false return ends this branch and, through the
            // return values, every caller up the chain.
            if ((callback != null) && (!callback(transform)))
                return false;

            foreach (Transform t in transform)
                if (!VisitRecurse(t, callback))
                    return false;

            return true;
        }
        #endregion
        #endregion
    }
}
