/*
 * Spins the object about its vertical axis so that it turns Angle degrees during one length of its
 * first animation clip, which Start sets to loop.
 */
using UnityEngine;

public class RotationTest : MonoBehaviour
{
	public float Angle;
	private float m_animationLength;

	private void Start()
	{
		foreach (UnityEngine.AnimationState animationState in base.GetComponent<UnityEngine.Animation>())
		{
			animationState.wrapMode = WrapMode.Loop;
			this.m_animationLength = animationState.clip.length;
			break;
		}
	}

	private void Update()
	{
		float d = this.Angle / this.m_animationLength;
		base.transform.Rotate(0f, Time.deltaTime * d, 0f);
	}
}
