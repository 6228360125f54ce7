/// <summary>
/// A placeholder objective: it has no goal of its own, so game actions never change its state.
/// </summary>
public class QuestObjectiveDummy : QuestObjective
{
    public QuestObjectiveDummy(string instructionLabel) : base(instructionLabel)
    {
    }
}
