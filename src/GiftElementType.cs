/// <summary>
/// Names eleven kinds of gift content: two crest emblems, resources, crafting material, bracelets
/// and two prizes. There is no None entry, so the default value 0 is DragonCrestEmblem.
/// </summary>
public enum GiftElementType
{
    DragonCrestEmblem = 0,
    WolfhoundCrestEmblem = 1,
    Food = 2,
    Gold = 3,
    Silver = 4,
    Stone = 5,
    Wood = 6,
    CraftingMaterial = 7,
    SilverBracelets = 8,
    HOTDPledgePrize = 9,
    HOTDDuelPrize = 10
}
