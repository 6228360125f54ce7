/// <summary>
/// Tutorial step outcome: Continue is the zero default and End is 1.
/// </summary>
public enum TutorialState
{
	Continue = 0,
	End,
}
