using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The battlefield's far-off impostors (flat cut-outs of trees, tents and crowds, the children
    /// of one scene node): each is turned about the vertical to face the camera and lifted by the
    /// view's extra height whenever the camera view changes.
    /// </summary>
    public class BatchingFake
    {
        private readonly List<Transform> m_fakes = new List<Transform>();
        private readonly List<Vector3> m_basePositions = new List<Vector3>();

        public void AddFake(GameObject go)
        {
            if (go != null)
            {
                foreach (Transform fake in go.transform)
                {
                    m_fakes.Add(fake);
                    m_basePositions.Add(fake.position);
                }
            }
        }

        public void CreateFakeMesh(Camera camera, Vector3 extraUp)
        {
            for (int i = 0; i < m_fakes.Count; ++i)
            {
                Transform fake = m_fakes[i];
                fake.position = m_basePositions[i] + extraUp;
                Vector3 toCamera = camera.transform.position - fake.position;
                toCamera.y = 0.0f;
                if (toCamera.sqrMagnitude > 0.0f)
                {
                    fake.rotation = Quaternion.LookRotation(-toCamera);
                }
            }
        }
    }
}
