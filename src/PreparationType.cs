/// <summary>
/// Two preparation steps: Preparation_Load is 0 and Preparation_Unload is 1.
/// </summary>
public enum PreparationType
{
	Preparation_Load = 0,
	Preparation_Unload,
}
