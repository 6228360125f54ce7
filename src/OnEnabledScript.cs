/*
 * MonoBehaviour whose OnEnable handler is empty, so enabling it does nothing.
 */
using UnityEngine;

public class OnEnabledScript : MonoBehaviour {

	void OnEnable () {
    }
}
