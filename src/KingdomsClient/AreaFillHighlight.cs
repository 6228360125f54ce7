/*
 * Groups grid cells with their highlight visuals. A fill highlight collects one CellHighlight per
 * cell, and an outline highlight pairs the cells with a single generated outline object.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class AreaFillHighlight
    {
        /// <summary>
        /// Filled by HighlightRenderer.CreateAreaFillHighlight and emptied by
        /// RemoveAreaFillHighlight.
        /// </summary>
        public readonly List<CellHighlight> CellHighlights = new List<CellHighlight>();

        public AreaFillHighlight(List<GridCell> cells)
        {
            Cells = cells;
        }

        public List<GridCell> Cells { get; private set; }
    }

    public class AreaOutlineHighlight
    {
        public AreaOutlineHighlight(List<GridCell> cells, GameObject gameObject)
        {
            Cells = cells;
            GameObject = gameObject;
        }

        public List<GridCell> Cells { get; private set; }
        public GameObject GameObject { get; private set; }
    }
}
