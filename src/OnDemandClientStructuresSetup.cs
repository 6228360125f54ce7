using KingdomsClient;

/// <summary>
/// The on-demand structures model names of each season and quality set, as the asset build lists
/// them for Resources.Load under Realm/OnDemand/. The lists belong to the engine assets; a set the
/// build did not fill holds no names, and its models are then not loaded.
/// </summary>
public static class OnDemandClientStructuresSetup
{
    public static OnDemandClientStructuresSetupSlots SpringHQ;
    public static OnDemandClientStructuresSetupSlots SummerHQ;
    public static OnDemandClientStructuresSetupSlots AutumnHQ;
    public static OnDemandClientStructuresSetupSlots WinterHQ;
    public static OnDemandClientStructuresSetupSlots SpringLQ;
    public static OnDemandClientStructuresSetupSlots SummerLQ;
    public static OnDemandClientStructuresSetupSlots AutumnLQ;
    public static OnDemandClientStructuresSetupSlots WinterLQ;
    public static OnDemandClientStructuresSetupSlots Ruined;
}
