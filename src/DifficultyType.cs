/// <summary>
/// Ranks five difficulties from Easy at 0 to Insane at 4, and Count equals 5, the number of levels.
/// </summary>
public enum DifficultyType
{
    Easy = 0,
    Normal = 1,
    Challenging = 2,
    Brutal = 3,
    Insane = 4,
    Count = 5
}
