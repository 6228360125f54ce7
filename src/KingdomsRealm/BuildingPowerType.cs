namespace KingdomsRealm
{
    /// <summary>
    /// What a military town building is doing: holding one of the battle powers (PowerType's
    /// values), nothing (None), or, when newly built and not yet given a power, Buildable. Saved
    /// and read by name.
    /// </summary>
    public enum BuildingPowerType
    {
        None = 0,
        LastStand,
        Overwhelm,
        Reinforce,
        Scout,
        ShieldWall,
        SlayThemAll,
        Swarm,
        TakeAim,
        WarCry,
        Buildable,
    }
}
