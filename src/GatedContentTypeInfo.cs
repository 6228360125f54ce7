/// <summary>
/// Classifies gated content types: whether a type can be unlocked at all, and whether it belongs to
/// the renown group or the master group.
/// </summary>
public static class GatedContentTypeInfo
{
    /// <summary>
    /// Only GoldReward and Cathedral return false; every other value, including any not listed
    /// anywhere here, counts as unlockable.
    /// </summary>
    public static bool CanBeUnlocked(GatedContentType type)
    {
        switch (type)
        {
            case GatedContentType.GoldReward:
            case GatedContentType.Cathedral:
                return false;
        }
        return true;
    }

	public static bool IsRenown(GatedContentType type)
	{
		// Only the renown values for regions 2 through 6 are checked; any other value returns
		// false.
		return type == GatedContentType.Region2Renown || type == GatedContentType.Region3Renown || type == GatedContentType.Region4Renown || type == GatedContentType.Region5Renown || type == GatedContentType.Region6Renown;
	}

	public static bool IsMaster(GatedContentType type)
	{
		// Fifteen master types are listed, and a new master type has to be added to this chain to
		// count.
		return type == GatedContentType.MasterOverseer || type == GatedContentType.MasterPriest || type == GatedContentType.MasterSeaCaptain || 
			type == GatedContentType.MasterRecruitingSergeant || type == GatedContentType.MasterSurveyor || type == GatedContentType.MasterFrenchCarpenter ||
			type == GatedContentType.MasterFerryman || type == GatedContentType.MasterBrewer || type == GatedContentType.MasterPictWarchief || type == GatedContentType.MasterGambler ||
			type == GatedContentType.MasterKnightInstructor || type == GatedContentType.MasterIrrigator || type == GatedContentType.MasterBishop || type == GatedContentType.MasterHunter ||
			type == GatedContentType.MasterShepherd;
	}
}
