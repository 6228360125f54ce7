using KingdomsClient;

/// <summary>
/// The on-demand town model names of each season and quality set, as the asset build lists
/// them for Resources.Load under Realm/OnDemand/. The lists belong to the engine assets; a set the
/// build did not fill holds no names, and its models are then not loaded.
/// </summary>
public static class OnDemandClientTownSetup
{
    public static OnDemandClientTownSetupSlots SpringHQ;
    public static OnDemandClientTownSetupSlots SummerHQ;
    public static OnDemandClientTownSetupSlots AutumnHQ;
    public static OnDemandClientTownSetupSlots WinterHQ;
    public static OnDemandClientTownSetupSlots SpringLQ;
    public static OnDemandClientTownSetupSlots SummerLQ;
    public static OnDemandClientTownSetupSlots AutumnLQ;
    public static OnDemandClientTownSetupSlots WinterLQ;
    public static OnDemandClientTownSetupSlots Ruined;
}
