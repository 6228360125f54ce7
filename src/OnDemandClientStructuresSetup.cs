/*
 * Nine static slot sets, one per season at high and low quality plus a ruined set, each filled at
 * type initialisation by its own call to Placeholders. Each call builds a new slots object and a
 * new one-entry array, so no two sets share objects, though within one set every model list is the
 * same array.
 */
using KingdomsClient;

/// <summary>
/// The on-demand structures model names of each season and quality set, for Resources.Load under
/// Realm/OnDemand/. The art is not shipped: every name is the blank placeholder that ships in each
/// set's folder.
/// </summary>
public static class OnDemandClientStructuresSetup
{
    /// <summary>
    /// Static initialisers run in the order written when the class is first used; replacing or
    /// editing one set's slots leaves the other eight untouched.
    /// </summary>
    public static OnDemandClientStructuresSetupSlots SpringHQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots SummerHQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots AutumnHQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots WinterHQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots SpringLQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots SummerLQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots AutumnLQ = Placeholders();
    public static OnDemandClientStructuresSetupSlots WinterLQ = Placeholders();
    /// <summary>
    /// Ruined sits outside the season and quality scheme but gets the same contents as the eight
    /// sets above.
    /// </summary>
    public static OnDemandClientStructuresSetupSlots Ruined = Placeholders();

    private static OnDemandClientStructuresSetupSlots Placeholders()
    {
        const string model = "Placeholder";
        // This one array goes to every list slot below, so writing an element through any one list
        // in this set changes all of them.
        string[] models = { model };
        // Only the members named in the initializer are assigned; any other member keeps the value
        // its class gives it.
        return new OnDemandClientStructuresSetupSlots
        {
            ClearingModel = model, RocksModels = models, GoldDepositModels = models, SilverDepositModels = models, CoalDepositModels = models,
            TombModel = model, DepotModel = model, BlacksmithModels = models, MarketModel = model, MansionsModels = models, SlumsModels = models,
            HousesModels = models, FishModel = model, DamModels = models, DamModelsTall = models, DamCornerModels = models, DamCornerModelsTall = models,
            CastleScaffolding = model, PathScaffolding = model, BridgeScaffolding = model, GenericRandomScaffolding = models, RaiseLowerScaffolding = model,
            GeneralScaffoldingHigh = model, GeneralScaffoldingLow = model, EnemyTowerModel = model, IncompleteEnemyTowerModel = model,
            BanditCampModel = model, InvaderCampModel = model, RaiderCampModel = model, WorkshopModel = model, FishingHutModel = model,
            TavernModelTiers = models, CastleModelTiers = models, FarmModelTiers = models, SheepFarmModelTiers = models, CattleFarmModelTiers = models,
            WoodCutterModelTiers = models, QuarryModelTiers = models, HarbourModelTiers = models, BarrackModelTiers = models,
            ArcheryRangeModelTiers = models, StablesModelTiers = models, KnightsQuarterModelTiers = models, ChurchModelTiers = models,
            AbbeyModelPledgeLevels = models, CathedralModel = model, NaturalSilver = model, NaturalStone = model, NaturalWood = models,
        };
    }
}
