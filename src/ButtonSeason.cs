/*
 * Unity component whose only content is a public SeasonType value, set per button.
 */
using UnityEngine;

public class ButtonSeason : MonoBehaviour {

	public SeasonType Season;
}
