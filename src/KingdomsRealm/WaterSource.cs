/*
 * Ties a grid cell to a region index and reads or writes that index as one space-terminated word.
 */
using System.IO;

namespace KingdomsRealm
{
    public class WaterSource
    {
        public WaterSource(GridCell cell)
        {
            this.GridCell = cell;
            DeactivatingRegionIndex = 0;
        }

        public GridCell GridCell { get; set; }

        public int DeactivatingRegionIndex { get; set; }

        public void Initialise(TextReader reader)
        {
            // A null reader resets the index to 0, and a non-numeric word makes int.Parse throw.
            DeactivatingRegionIndex = reader != null ? int.Parse(ParsingHelpers.ReadWord(reader)) : 0;
        }

        public string SerializeState()
        {
            return string.Format("{0} ", DeactivatingRegionIndex);
        }
    }
}
