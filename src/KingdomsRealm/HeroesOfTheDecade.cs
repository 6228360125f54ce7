/*
 * Maps a zero-based ladder rank to pledge and duel prizes: gated content chosen by whether the
 * rank is among the top ones, and gold read per rank from the battle settings.
 */
namespace KingdomsRealm
{
public static class HeroesOfTheDecade
{
    /// <summary>
    /// Rank indices 0 to 4 count as top; from rank 5 on the lower pledge prize or no duel prize
    /// applies.
    /// </summary>
    private const int TopLadderRankCount = 5;

    public static GatedContentType GetPledgeGatedContentPrize( int rankIndex )
    {
        return rankIndex < TopLadderRankCount
            ? GatedContentType.HotdGeneralPledgeTop
            : GatedContentType.HotdGeneralPledgeLevel;
    }

    public static int GetPledgeGoldPrize( BattleSystemSetup battleSystemSettings, int rankIndex )
    {
        return GetGoldPrize( battleSystemSettings, rankIndex );
    }
    
    public static GatedContentType GetDuelGatedContentPrize( GenderType avatarGender, int rankIndex )
    {
        if( rankIndex < TopLadderRankCount )
        {
            return avatarGender == GenderType.Female
                ? GatedContentType.HotdGeneralDuelTopFemale
                : GatedContentType.HotdGeneralDuelTopMale;
        }

        // Count stands for no duel content prize below the top ranks.
        return GatedContentType.Count;
    }

    public static int GetDuelGoldPrize( BattleSystemSetup battleSystemSettings, int rankIndex )
    {
        return GetGoldPrize( battleSystemSettings, rankIndex );
    }

    private static int GetGoldPrize( BattleSystemSetup battleSystemSettings, int rankIndex )
    {
        // Ranks past the end of the reward list earn 0 gold: with three entries, rank 3 gets 0.
        return rankIndex < battleSystemSettings.HOTDGoldRewards.Length
            ? battleSystemSettings.HOTDGoldRewards[ rankIndex ]
            : 0;
    }
}
}
