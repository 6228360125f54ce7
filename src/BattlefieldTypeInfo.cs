/// <summary>
/// Maps a battlefield type to a scene name by using its integer value as an index into SceneNames.
/// </summary>
public static class BattlefieldTypeInfo
{
	public static readonly string[] SceneNames = new string[]{ "woodland", "grassland", "village", "beach", "<none>" };

	public static string SceneName(BattlefieldType type)
	{
		return SceneNames[(int)type];
	}
}
