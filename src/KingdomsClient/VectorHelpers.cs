namespace KingdomsClient
{
    using UnityEngine;

    /// <summary>
    /// Helper extensions for Unity vectors; ground-plane maths uses X and Z, with Y treated as
    /// height.
    /// </summary>
    public static class VectorHelpers
    {
        /// <summary>
        /// Calculate the Barycentric coordinates
        /// </summary>
        /// <param name="p">This vector</param>
        /// <param name="v1">The first point</param>
        /// <param name="v2">The second point</param>
        /// <param name="v3">The third point</param>
        /// <returns>The output vector</returns>
        public static Vector3 Barycentric(this Vector3 p, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            Vector3 barycentric = new Vector3();

            // Weights are computed on the XZ plane only, so Y of all four points is ignored; a
            // triangle that is degenerate in XZ makes the denominator zero and yields infinity or
            // NaN.
            barycentric.x = (((v2.z - v3.z) * (p.x - v3.x)) + ((v3.x - v2.x) * (p.z - v3.z))) / (((v2.z - v3.z) * (v1.x - v3.x)) + ((v3.x - v2.x) * (v1.z - v3.z)));
            barycentric.y = (((v3.z - v1.z) * (p.x - v3.x)) + ((v1.x - v3.x) * (p.z - v3.z))) / (((v3.z - v1.z) * (v2.x - v3.x)) + ((v1.x - v3.x) * (v2.z - v3.z)));
            // The three weights always sum to one, so the third needs no division; for a point
            // equal to v3 the result is (0, 0, 1).
            barycentric.z = 1f - barycentric.x - barycentric.y;

            return barycentric;
        }

        /// <summary>
        /// Convert to a XZ vector
        /// </summary>
        /// <param name="p">This vector</param>
        /// <returns>The output vector</returns>
        public static Vector2 XZ(this Vector3 p)
        {
            return new Vector2(p.x, p.z);
        }

        /// <summary>
        /// Perform non-scaler multiplcation
        /// </summary>
        /// <param name="left">The left vector</param>
        /// <param name="right">The right vector</param>
        /// <returns>The output vector</returns>
        public static Vector3 Mul(this Vector3 left, Vector3 right)
        {
            return new Vector3(left.x * right.x, left.y * right.y, left.z * right.z);
        }

        /// <summary>
        /// Rotate a vector around the y axis
        /// </summary>
        /// <param name="v">This vector</param>
        /// <param name="antiClockwiseAngleInDegrees">The angle in degrees</param>
        /// <returns>The output vector</returns>
        public static Vector3 RotateY(this Vector3 v, float antiClockwiseAngleInDegrees)
        {
            // Degrees to radians, e.g. 90 becomes about 1.5708, giving cos 0 and sin 1.
            float angleRadians = (Mathf.PI / 180f) * antiClockwiseAngleInDegrees;
            float cosAngle = Mathf.Cos(angleRadians);
            float sinAngle = Mathf.Sin(angleRadians);
            // Standard 2D rotation applied to (x, z) with Y kept; rotating (1, 0, 0) by 90 gives
            // about (0, 0, 1).
            Vector3 ret = new Vector3((v.x) * cosAngle - (v.z) * sinAngle, v.y, (v.x) * sinAngle + (v.z) * cosAngle);

            return ret;
        }
        
        /// <summary>
        /// Rotate by around the origin
        /// </summary>
        /// <param name="v">This vector</param>
        /// <param name="antiClockwiseAngleInDegrees">The angle in degrees</param>
        /// <returns>The output vector</returns>
        public static Vector2 Rotate(this Vector2 v, float antiClockwiseAngleInDegrees)
        {
            float angleRadians = (Mathf.PI / 180f) * antiClockwiseAngleInDegrees;
            float cosAngle = Mathf.Cos(angleRadians);
            float sinAngle = Mathf.Sin(angleRadians);

            // Rotates about (0, 0); (1, 0) by 90 gives about (0, 1).
            Vector2 ret = new Vector2((v.x) * cosAngle - (v.y) * sinAngle,
                                      (v.x) * sinAngle + (v.y) * cosAngle);

            return ret;
        }

        /// <summary>
        /// Rotate around a point
        /// </summary>
        /// <param name="v">This vector</param>
        /// <param name="origin">The rotation origin</param>
        /// <param name="antiClockwiseAngleInDegrees">The angle in anit-clockwise degrees</param>
        /// <returns>The output vector</returns>
        public static Vector2 Rotate(this Vector2 v, Vector2 origin, float antiClockwiseAngleInDegrees)
        {
            float angleRadians = (Mathf.PI / 180f) * antiClockwiseAngleInDegrees;
            float cosAngle = Mathf.Cos(angleRadians);
            float sinAngle = Mathf.Sin(angleRadians);

            // Shift to make origin the pivot, rotate, then shift back; (2, 1) about (1, 1) by 90
            // gives about (1, 2).
            v -= origin;

            Vector2 ret = origin + new Vector2((v.x) * cosAngle - (v.y) * sinAngle,
                                               (v.x) * sinAngle + (v.y) * cosAngle);

            return ret;
        }

        /// <summary>
        /// Create a Vector3 from the internal Vector2D type
        /// </summary>
        /// <param name="v">The input vector</param>
        /// <returns>The output vector</returns>
        public static Vector3 ToVector3(this Vector2D v)
        {
            // The 2D y component maps to world Z and height is set to zero.
            return new Vector3((float)v.x, 0f, (float)v.y);
        }

        /// <summary>
        /// Creates a vector from an anticlockwide angle in degrees
        /// </summary>
        /// <param name="antiClockwiseAngleInDegrees">The angle in anit-clockwise degrees</param>
        /// <returns>The output vector</returns>
        public static Vector3 ToVector3(Fixed32 antiClockwiseAngleInDegrees)
        {
            float angleRadians = (Mathf.PI / 180f) * (float)antiClockwiseAngleInDegrees;

            // Unit direction on the ground plane; 0 degrees points along +X and 90 along +Z.
            return new Vector3(Mathf.Cos(angleRadians), 0f, Mathf.Sin(angleRadians));
        }
    }
}
