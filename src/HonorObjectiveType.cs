/// <summary>
/// Lists honor objectives for building, collecting, upgrading, opening and conquering regions, with
/// None at 0 and no Count entry. Region numbers run on differently in the two groups: OpenRegion2
/// to 5 sit at values 3 to 6, while ConquerRegion2 to 6 sit at 12 to 16, so there is no
/// OpenRegion6.
/// </summary>
public enum HonorObjectiveType
{
    None = 0,
    ConstructBuilding = 1,
    CollectResource = 2,
    OpenRegion2 = 3,
    OpenRegion3 = 4,
    OpenRegion4 = 5,
    OpenRegion5 = 6,
    UpgradeBuildingToTier2 = 7,
    UpgradeBuildingToTier3 = 8,
    CollectPeasant = 9,
    CollectCraftsman = 10,
    CollectGold = 11,
    ConquerRegion2 = 12,
    ConquerRegion3 = 13,
    ConquerRegion4 = 14,
    ConquerRegion5 = 15,
    ConquerRegion6 = 16
}
