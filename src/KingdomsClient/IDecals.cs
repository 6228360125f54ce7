/*
 * Places decals on ground meshes. The constructor instantiates the prefab and takes its decal and
 * projector components. Add creates a projector at the given pose and casts a ray straight down
 * from one unit above the position. When the ray hits a mesh collider on the projector's affected
 * layers, Add adds that mesh, cuts it to the projectors, offsets the vertices and rebuilds the
 * decal meshes. Each placed decal advances the UV rectangle index, so successive decals cycle
 * through the atlas rectangles.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

namespace KingdomsClient
{
	public class IDecals
	{
	    public IDecals(GameObject prefab)
	    {
	        var go = Object.Instantiate(prefab);

	        m_Decals = go.GetComponentInChildren<DS_Decals>();
            m_DecalProjector = go.GetComponentInChildren<DS_DecalProjector>();

            m_DecalsMesh = new DecalsMesh(m_Decals);
            m_DecalsMeshCutter = new DecalsMeshCutter();
	    }

	    public void Add(Vector3 position, Quaternion rotation, Vector3 scale)
	    {
	        // The current UV rectangle index is passed for both rectangle arguments, and the
	        // configured mesh offset is raised by 0.1.
	        var projector = new DecalProjector(position, rotation, scale, m_DecalProjector.cullingAngle, m_DecalProjector.meshOffset + 0.1f, m_UVRectangleIndex, m_UVRectangleIndex);
	        m_DecalProjectors.Add(projector);

	        // The projector is registered before the raycast, so it stays in the mesh and the list
	        // even when the ray finds no mesh.
	        m_DecalsMesh.AddProjector(projector);

	        var ray = new Ray(position + new Vector3(0, 1, 0), new Vector3(0, -1, 0));
	        RaycastHit hitInfo;
	        if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, m_DecalProjector.affectedLayers))
	        {
	            MeshCollider meshCollider = hitInfo.collider as MeshCollider;
	            if (meshCollider != null)
	            {
	                var worldToLocalMatrix = hitInfo.collider.GetComponent<Renderer>().transform.worldToLocalMatrix;
	                var transformedMatrix = hitInfo.collider.GetComponent<Renderer>().transform.localToWorldMatrix;
	                var mesh = meshCollider.GetComponent<MeshFilter>();

	                m_DecalsMesh.Add(mesh.sharedMesh, worldToLocalMatrix, transformedMatrix);
	                m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
	                m_DecalsMesh.OffsetActiveProjectorVertices();
	                m_Decals.UpdateDecalsMeshes(m_DecalsMesh);

	                // Advanced only after a successful placement, so misses do not use up a
	                // rectangle.
	                NextUVRectangleIndex();
	            }
	        }
	    }

	    void NextUVRectangleIndex()
	    {
	        ++m_UVRectangleIndex;
	        // Wraps around: with 4 rectangles the index runs 0, 1, 2, 3, 0.
	        if (m_UVRectangleIndex >= m_Decals.uvRectangles.Length)
	        {
	            m_UVRectangleIndex = 0;
	        }
	    }

	    private DS_Decals m_Decals;
	    private DS_DecalProjector m_DecalProjector;
	    private DecalsMesh m_DecalsMesh;
	    private DecalsMeshCutter m_DecalsMeshCutter;

	    private int m_UVRectangleIndex = 0;
	    private List<DecalProjector> m_DecalProjectors = new List<DecalProjector>();
    }
}
