/// <summary>
/// Objective set flow: None is 0, Ordered is 1 and Unordered is 2.
/// </summary>
public enum QuestObjectivesSetFlowType
{
	None = 0,
	Ordered,
	Unordered,
}
