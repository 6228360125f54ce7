/*
 * Component holding Unity object references set in the Inspector, also active in edit mode.
 */
using System;
using UnityEngine;

[AddComponentMenu( "ClientSettings" ),ExecuteInEditMode]
public class ClientPackage : MonoBehaviour
{
    public UnityEngine.Object[] Objects;
}
