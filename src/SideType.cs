/// <summary>
/// Side choice: None is the zero default, Left is 1 and Right is 2.
/// </summary>
public enum SideType
{
	None = 0,
	Left,
	Right,
}
