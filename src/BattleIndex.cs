/*
 * Unity component that attaches one public integer index to a game object.
 */
using UnityEngine;

public class BattleIndex : MonoBehaviour
{
    public int Index;
}
