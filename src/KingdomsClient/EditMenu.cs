/*
 * Declares an empty Unity component with no behaviour of its own.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class EditMenu : MonoBehaviour {

    }
}
