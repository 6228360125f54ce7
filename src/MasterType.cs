/// <summary>
/// Fifteen masters numbered 0 to 14; None and Count both equal 15.
/// </summary>
public enum MasterType
{
	Priest,
	Overseer,
	OldSeaCaptain,
	RecruitingSergeant,
	Surveyor,
	FrenchCarpenter,
	Ferryman,
	MasterBrewer,
	PictWarchief,
	Gambler,
	KnightInstructor,
	IrrigationMaster,
	Bishop,
	Hunter,
	Shepherd,
	None,
	Count = 15,
}
