/*
 * Region that owns a GameObject named after its coordinates under the given parent, grouping its
 * rendering sections. PrevOpen starts at the open state given to the constructor, and Destroy
 * removes the GameObject.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientRegion : Region
    {
        public readonly GameObject GameObject;
        public readonly List<RealmRenderingSection> RenderSections = new List<RealmRenderingSection>();
        public bool PrevOpen { get; set; }

        public ClientRegion(int x, int y, Vector2 worldPosition, Transform parent, bool isOpen)
            : base(x, y, isOpen)
        {
            this.PrevOpen = isOpen;
            this.GameObject = new GameObject("Region " + x + ":" + y);
            this.GameObject.transform.parent = parent;
        }

        public void Destroy()
        {
            Object.Destroy(GameObject);
        }
    }
}
