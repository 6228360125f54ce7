/*
 * Per-season wind vectors read by Wind.Initialize: x maximum magnitude, y angle swing, z and w
 * period bounds.
 */
using UnityEngine;

public class ClientBattleWindSetup : MonoBehaviour 
{
	public Vector4 Autumn = new Vector4(1f, 45f, 0.5f, 2f);
	public Vector4 Spring = new Vector4(0.7f, 35f, 0.5f, 3f);
	public Vector4 Summer = new Vector4(0.5f, 25f, 0.5f, 2f);
	public Vector4 Winter = new Vector4(1.5f, 45f, 0.5f, 3f);
}
