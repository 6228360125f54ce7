/// <summary>
/// Indexes BattlefieldTypeInfo.SceneNames, so the order matches that array.
/// </summary>
public enum BattlefieldType
{
	Woodland = 0,
	Grassland,
	Village,
	Beach,
	None,
}
