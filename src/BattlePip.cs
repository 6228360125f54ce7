/*
 * Unity component tagging a game object with a terrain kind, inland by default, and a mission
 * type.
 */
using UnityEngine;

public class BattlePip : MonoBehaviour
{
    public enum Type
    {
        InLand,
        Beach,
    }
    public Type PipType = Type.InLand;

    public MissionType MissionType;
}
