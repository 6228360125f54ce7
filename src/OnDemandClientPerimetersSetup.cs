using KingdomsClient;

/// <summary>
/// The on-demand perimeters model names of each season and quality set, for Resources.Load under
/// Realm/OnDemand/. The art is not shipped: every name is the blank placeholder that ships in each
/// set's folder (twice in the variation lists, whose alternates start at index 1).
/// </summary>
public static class OnDemandClientPerimetersSetup
{
    public static OnDemandClientPerimetersSetupSlots SpringHQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots SummerHQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots AutumnHQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots WinterHQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots SpringLQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots SummerLQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots AutumnLQ = Placeholders();
    public static OnDemandClientPerimetersSetupSlots WinterLQ = Placeholders();

    private static OnDemandClientPerimetersSetupSlots Placeholders()
    {
        const string model = "Placeholder";
        string[] models = { model, model };
        return new OnDemandClientPerimetersSetupSlots
        {
            SlopeVariationsE = models, SlopeJoinTier1NW = model, SlopeJoinTier1NWInverted = model, InnerWallVariationsE = models,
            InnerWallJoinTier1NW = model, OuterWallVariationsE = models, OuterWallJoinTier1NW = model, GatehouseWallVariations = model,
            BridgeWallElevation = model, BarricadeVariationsE = models, BarricadeJoins = models,
        };
    }
}
