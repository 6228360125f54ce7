/*
 * Data object holding a camera instruction's type, a time value and a target grid cell.
 */
using UnityEngine;

using KingdomsRealm;


namespace KingdomsClient
{
    public class CameraInstruction
    {
        public CameraInstruction()
        {
            
        }

        public CameraInstructionType Type { get; set; }

        public float Time { get; set; }

        public GridCell Cell { get; set; }
    }
}
