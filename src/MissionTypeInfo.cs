/// <summary>
/// Maps MissionType to DifficultyType one to one for Normal, Challenging and Brutal. Any other
/// mission type falls back to Normal difficulty.
/// </summary>
public static class MissionTypeInfo
{
    public static DifficultyType GetDifficulty(MissionType missionType)
    {
        switch (missionType)
        {
            case MissionType.Normal: { return DifficultyType.Normal; }
            case MissionType.Challenging: { return DifficultyType.Challenging; }
            case MissionType.Brutal: { return DifficultyType.Brutal; }
        }

        return DifficultyType.Normal;
    }
}
