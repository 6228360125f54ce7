/*
 * An empty Unity component that adds nothing beyond MonoBehaviour itself.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientDebugSearch : MonoBehaviour
    {
    }
}
