/// <summary>
/// Names eight experience sources, from victories graded by difficulty to facing a human opponent,
/// and Count is 8.
/// </summary>
public enum ExperienceType
{
    EasyVictory = 0,
    MediumVictory = 1,
    HardVictory = 2,
    Defeat = 3,
    EnemyUnitKilled = 4,
    NoUnitsLost = 5,
    EnemyFled = 6,
    HumanOpponent = 7,
    Count = 8
}
