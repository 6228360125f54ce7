/*
 * Holds named path sections with prefab sets, in a connected array and a disconnected array that
 * each start with 14 entries.
 */
using UnityEngine;

/// <summary>
/// Serializable, so the section arrays can be edited in the inspector.
/// </summary>
[System.Serializable]
public class PathSection
{
    public string Name;
    public GameObject[] Prefabs;
}

namespace KingdomsClient
{
    public class ClientPathSetup : MonoBehaviour
    {
        public PathSection[] ConnectedPathSections = new PathSection[14];
        public PathSection[] DisconnectedPathSections = new PathSection[14];
    }
}
