/// <summary>
/// The tutorial data casts ints to this and ClientRealmTutorial hides modes 0 to 4, so the
/// five values keep this order.
/// </summary>
public enum AdvisorPanelMode
{
	None = 0,
	Instruction,
	Story,
	Quest,
	Registration,
}
