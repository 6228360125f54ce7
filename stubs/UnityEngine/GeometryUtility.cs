// Stand-in for the Unity engine (not the real engine): GeometryUtility, the camera's view volume as six planes
// (normals pointing inside) and the box-against-planes test, done for real.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
            Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n)), ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
            Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
            Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f)), ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (n + f) * 0.5f));
            return new[]
            {
                Facing(new Plane(nbl, fbl, ftl), inside),
                Facing(new Plane(nbr, ftr, fbr), inside),
                Facing(new Plane(nbl, nbr, fbr), inside),
                Facing(new Plane(ntl, ftl, ftr), inside),
                Facing(new Plane(nbl, ntl, ntr), inside),
                Facing(new Plane(fbl, fbr, ftr), inside),
            };
        }

        static Plane Facing(Plane p, Vector3 inside)
        {
            return p.GetDistanceToPoint(inside) >= 0f ? p : new Plane(-p.normal, -p.distance);
        }

        // False when the box lies wholly behind any plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 nrm = p.normal;
                float r = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
                if (p.GetDistanceToPoint(c) + r < 0f) return false;
            }
            return true;
        }
    }
}
