using KingdomsClient;

/// <summary>
/// The on-demand perimeters model names of each season and quality set, as the asset build lists
/// them for Resources.Load under Realm/OnDemand/. The lists belong to the engine assets; a set the
/// build did not fill holds no names, and its models are then not loaded.
/// </summary>
public static class OnDemandClientPerimetersSetup
{
    public static OnDemandClientPerimetersSetupSlots SpringHQ;
    public static OnDemandClientPerimetersSetupSlots SummerHQ;
    public static OnDemandClientPerimetersSetupSlots AutumnHQ;
    public static OnDemandClientPerimetersSetupSlots WinterHQ;
    public static OnDemandClientPerimetersSetupSlots SpringLQ;
    public static OnDemandClientPerimetersSetupSlots SummerLQ;
    public static OnDemandClientPerimetersSetupSlots AutumnLQ;
    public static OnDemandClientPerimetersSetupSlots WinterLQ;}
