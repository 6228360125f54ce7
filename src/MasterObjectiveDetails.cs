using System;

/// <summary>
/// The progress of the master objective under way, sent by the realm server as one comma line:
/// "x" for none, else "v,masterType,isComplete,objectiveCount,progressCount1,progressCount2,
/// hasSecondaryObjective".
/// </summary>
public class MasterObjectiveDetails
{
    public MasterType MasterType;
    public bool       IsComplete;
    public int        ObjectiveCount;
    public int        ProgressCount1;
    public int        ProgressCount2;
    public bool       HasSecondaryObjective;

    /// <summary>
    /// Packs the fields (type from bit 49, complete flag at 48, count from 32, progress counts
    /// from 16 and 0) so that any change of progress gives a different value.
    /// </summary>
    public ulong StateValue
    {
        get
        {
            return ((ulong)MasterType << 49) | ((ulong)(IsComplete ? 1 : 0) << 48) | ((ulong)ObjectiveCount << 32) |
                   ((ulong)ProgressCount1 << 16) | (uint)ProgressCount2;
        }
    }

    public static MasterObjectiveDetails Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        if (words[0] == "x")
            return null;

        MasterObjectiveDetails o = new MasterObjectiveDetails();
        o.MasterType = (MasterType)Enum.Parse(typeof(MasterType), words[1]);
        o.IsComplete = bool.Parse(words[2]);
        o.ObjectiveCount = int.Parse(words[3]);
        o.ProgressCount1 = int.Parse(words[4]);
        o.ProgressCount2 = int.Parse(words[5]);
        o.HasSecondaryObjective = bool.Parse(words[6]);
        return o;
    }
}
