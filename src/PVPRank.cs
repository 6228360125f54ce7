/// <summary>
/// A player's duel standing: Rank counts down from LowestRank toward 1 (lower is better) and
/// MedalIndex (0 bronze, 1 silver, 2 gold) climbs within a rank. The server line is
/// "rank medalIndex".
/// </summary>
public class PVPRank
{
    public const int LowestRank = 20;
    public const int TopMedalIndex = 2;

    public int  Rank        { get; private set; }
    public int  MedalIndex  { get; private set; }
    /// <summary>
    /// True when the last Modify moved the rank or the medal.
    /// </summary>
    public bool Changed     { get; private set; }

    public PVPRank(int rank, int medalIndex)
    {
        Rank = rank;
        MedalIndex = medalIndex;
    }

    public PVPRank(PVPRank other) : this(other.Rank, other.MedalIndex)
    {
    }

    public static PVPRank Deserialize(string line)
    {
        string[] words = line.Trim().Split(' ');
        return new PVPRank(int.Parse(words[0]), int.Parse(words[1]));
    }

    /// <summary>
    /// A win earns the next medal, and a win on the gold medal promotes to the next rank with a
    /// fresh bronze; a loss drops a medal, and a loss on bronze demotes to the gold medal of the
    /// rank below. Friendly duels leave the rank alone.
    /// </summary>
    public void Modify(bool won, bool friendly)
    {
        int rank = Rank;
        int medalIndex = MedalIndex;
        if (!friendly)
        {
            if (won)
            {
                if (medalIndex < TopMedalIndex)
                    ++medalIndex;
                else if (rank > 1)
                {
                    --rank;
                    medalIndex = 0;
                }
            }
            else
            {
                if (medalIndex > 0)
                    --medalIndex;
                else if (rank < LowestRank)
                {
                    ++rank;
                    medalIndex = TopMedalIndex;
                }
            }
        }

        Changed = rank != Rank || medalIndex != MedalIndex;
        Rank = rank;
        MedalIndex = medalIndex;
    }
}
