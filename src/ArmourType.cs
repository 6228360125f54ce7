/// <summary>
/// Six armour kinds numbered 0 to 5, stored in UnitSetup.Armour by name.
/// </summary>
public enum ArmourType
{
	Cloth,
	SoftLeather,
	HardLeather,
	ChainMail,
	ScaleArmour,
	SemiPlate,
}
