using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The project's grid: like NGUI's grid it lays its active children out in cells, and in
/// addition it can sort them with a custom comparison, lay them out in reverse, and stack items
/// of different heights.
/// </summary>
public class UIGridExtended : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
        /// <summary>
        /// One column, each item taking the height of its widget.
        /// </summary>
        VerticalVariableSizedItems,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    /// <summary>
    /// Items spring to their places in the engine; without drawing they are placed at once
    /// either way.
    /// </summary>
    public bool animateSmoothly = true;
    public bool invertOrder;

    /// <summary>
    /// Orders the items; without it they are ordered by name, so buttons named "0".."7" keep
    /// their places.
    /// </summary>
    public Comparison<Transform> CustomSort { get; set; }

    /// <summary>
    /// The children in layout order (inactive ones left out when hideInactive is set).
    /// </summary>
    public List<Transform> OrderedItems
    {
        get
        {
            var items = new List<Transform>();
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                if (!hideInactive || NGUITools.GetActive(child.gameObject))
                {
                    items.Add(child);
                }
            }

            items.Sort(CustomSort ?? ((a, b) => string.CompareOrdinal(a.name, b.name)));
            if (invertOrder)
            {
                items.Reverse();
            }
            return items;
        }
    }

    public void Reposition()
    {
        int x = 0;
        int y = 0;
        float offsetY = 0f;
        foreach (Transform item in OrderedItems)
        {
            float depth = item.localPosition.z;
            if (arrangement == Arrangement.VerticalVariableSizedItems)
            {
                item.localPosition = new Vector3(0f, -offsetY, depth);
                UIWidget widget = item.GetComponent<UIWidget>();
                offsetY += widget != null ? widget.height : cellHeight;
                continue;
            }

            item.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
