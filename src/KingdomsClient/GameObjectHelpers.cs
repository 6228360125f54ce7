/*
 * Helpers for Unity GameObjects: applying a layer to a whole hierarchy, building a slash-separated
 * path from the root, and copying a component's public fields by reflection.
 */
using System.Reflection;
using UnityEngine;

namespace KingdomsClient
{
    public static class GameObjectHelpers
    {
        public static void SetLayerRecursively(this GameObject go, int newLayer)
        {
            go.layer = newLayer;
            // Recurses depth-first through every child, so the whole subtree ends up on newLayer.
            for(int i = 0; i < go.transform.childCount; ++i)
            {
                SetLayerRecursively(go.transform.GetChild(i).gameObject, newLayer);
            }
        }

        public static string FullHierarchyName(this GameObject go)
        {
            string result = go.name;
            // Walks up through the parents, prepending each name; a hand two levels below Root
            // gives Root/Arm/Hand.
            while(go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
                result = go.name + "/" + result;
            }
            return result;
        }

        public static Component CopyComponent(Component original, GameObject destination)
        {
            System.Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            // GetFields with no arguments returns only public fields, so properties and non-public
            // fields are not copied.
            FieldInfo[] fields = type.GetFields();
            foreach(FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy;
        }

        /// <summary>
        /// Copies the same public fields into an existing component, so copy has to be of a type
        /// that has those fields.
        /// </summary>
        public static Component CopyComponent(Component original, Component copy)
        {
            System.Type type = original.GetType();
            FieldInfo[] fields = type.GetFields();
            foreach(FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy;
        }
    }
}
