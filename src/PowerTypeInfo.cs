/// <summary>
/// Holds lookup tables for the nine battle powers: sprite names, localized name and description
/// string IDs, per-rank description IDs and the artifact tied to each power. GetPowerSpriteName
/// holds the shared base name, and the battle and realm variants prefix it with "BA_" or "RE_"
/// while passing null through for an unknown power. The localization lookups return
/// LocalizedStringID.None for any unlisted power.
/// </summary>
public static class PowerTypeInfo
{
    /// <summary>
    /// WarCry gives "power_warcry" and so "BA_power_warcry". The null test keeps an unmapped power
    /// as null rather than producing a bare "BA_".
    /// </summary>
    public static string GetBattlePowerSpriteName(PowerType powerType)
    {
        string name = GetPowerSpriteName(powerType);
        return name != null ? ("BA_" + name) : null;
    }

    /// <summary>
    /// Same as the battle variant with the "RE_" prefix, e.g. Scout gives "RE_power_scout".
    /// </summary>
    public static string GetRealmPowerSpriteName(PowerType powerType)
    {
        string name = GetPowerSpriteName(powerType);
        return name != null ? ("RE_" + name) : null;
    }

    /// <summary>
    /// Returns the header string for a power from the Church_Header_BattleOrder group.
    /// </summary>
    public static LocalizedStringID GetNameLocalizedStringID(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.LastStand: { return LocalizedStringID.Church_Header_BattleOrder_LastStand; }
            case PowerType.Overwhelm: { return LocalizedStringID.Church_Header_BattleOrder_Overwhelm; }
            case PowerType.Reinforce: { return LocalizedStringID.Church_Header_BattleOrder_Reinforce; }
            case PowerType.ShieldWall: { return LocalizedStringID.Church_Header_BattleOrder_ShieldWall; }
            case PowerType.Scout: { return LocalizedStringID.Church_Header_BattleOrder_Scout; }
            case PowerType.SlayThemAll: { return LocalizedStringID.Church_Header_BattleOrder_SlayThemAll; }
            case PowerType.Swarm: { return LocalizedStringID.Church_Header_BattleOrder_Swarm; }
            case PowerType.TakeAim: { return LocalizedStringID.Church_Header_BattleOrder_TakeAim; }
            case PowerType.WarCry: { return LocalizedStringID.Church_Header_BattleOrder_WarCry; }
        }

        return LocalizedStringID.None;
    }

    /// <summary>
    /// Returns the long text from the OrderSetup description group, while the short text below
    /// comes from the Church_Info_BattleOrder group.
    /// </summary>
    public static LocalizedStringID GetDescriptionLocalizedStringID(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.LastStand: { return LocalizedStringID.OrderSetup_LastStand_Description; }
            case PowerType.Overwhelm: { return LocalizedStringID.OrderSetup_Overwhelm_Description; }
            case PowerType.Reinforce: { return LocalizedStringID.OrderSetup_Reinforce_Description; }
            case PowerType.ShieldWall: { return LocalizedStringID.OrderSetup_ShieldWall_Description; }
            case PowerType.Scout: { return LocalizedStringID.OrderSetup_Scout_Description; }
            case PowerType.SlayThemAll: { return LocalizedStringID.OrderSetup_SlayThemAll_Description; }
            case PowerType.Swarm: { return LocalizedStringID.OrderSetup_Swarm_Description; }
            case PowerType.TakeAim: { return LocalizedStringID.OrderSetup_TakeAim_Description; }
            case PowerType.WarCry: { return LocalizedStringID.OrderSetup_WarCry_Description; }
        }

        return LocalizedStringID.None;
    }

    public static LocalizedStringID GetShortDescriptionLocalizedStringID(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.LastStand: { return LocalizedStringID.Church_Info_BattleOrder_LastStand; }
            case PowerType.Overwhelm: { return LocalizedStringID.Church_Info_BattleOrder_Overwhelm; }
            case PowerType.Reinforce: { return LocalizedStringID.Church_Info_BattleOrder_Reinforce; }
            case PowerType.ShieldWall: { return LocalizedStringID.Church_Info_BattleOrder_ShieldWall; }
            case PowerType.Scout: { return LocalizedStringID.Church_Info_BattleOrder_Scout; }
            case PowerType.SlayThemAll: { return LocalizedStringID.Church_Info_BattleOrder_SlayThemAll; }
            case PowerType.Swarm: { return LocalizedStringID.Church_Info_BattleOrder_Swarm; }
            case PowerType.TakeAim: { return LocalizedStringID.Church_Info_BattleOrder_TakeAim; }
            case PowerType.WarCry: { return LocalizedStringID.Church_Info_BattleOrder_WarCry; }
        }

        return LocalizedStringID.None;
    }

    /// <summary>
    /// Adds rankIndex to the power's Rank1 member, so each power's rank strings must sit
    /// consecutively in LocalizedStringID starting at Rank1. rankIndex is zero-based: 0 gives Rank1
    /// and 2 gives the member two after it. The caller must keep the index within the power's
    /// ranks, because nothing here checks it and a larger index yields whatever ID follows in the
    /// enum.
    /// </summary>
    public static LocalizedStringID GetPowerRankDescriptionLocalizedStringID(PowerType powerType, int rankIndex)
    {
        switch (powerType)
        {
            case PowerType.LastStand:
                return LocalizedStringID.OrderSetup_LastStand_Rank1 + rankIndex;
            case PowerType.Overwhelm:
                return LocalizedStringID.OrderSetup_Overwhelm_Rank1 + rankIndex;
            case PowerType.Reinforce:
                return LocalizedStringID.OrderSetup_Reinforce_Rank1 + rankIndex;
            case PowerType.ShieldWall:
                return LocalizedStringID.OrderSetup_ShieldWall_Rank1 + rankIndex;
            case PowerType.Scout:
                return LocalizedStringID.OrderSetup_Scout_Rank1 + rankIndex;
            case PowerType.SlayThemAll:
                return LocalizedStringID.OrderSetup_SlayThemAll_Rank1 + rankIndex;
            case PowerType.Swarm:
                return LocalizedStringID.OrderSetup_Swarm_Rank1 + rankIndex;
            case PowerType.TakeAim:
                return LocalizedStringID.OrderSetup_TakeAim_Rank1 + rankIndex;
            case PowerType.WarCry:
                return LocalizedStringID.OrderSetup_WarCry_Rank1 + rankIndex;
        }

        return LocalizedStringID.None;
    }

    /// <summary>
    /// Each of the nine powers maps to its own artifact, and no two share one. Any other value
    /// gives ArtifactType.None.
    /// </summary>
    public static ArtifactType GetArtifactType(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.Swarm: { return ArtifactType.ThornCrown; }
            case PowerType.ShieldWall: { return ArtifactType.Robe; }
            case PowerType.Overwhelm: { return ArtifactType.IronCrown; }
            case PowerType.TakeAim: { return ArtifactType.Lance; }
            case PowerType.SlayThemAll: { return ArtifactType.Nail; }
            case PowerType.Reinforce: { return ArtifactType.Chalice; }
            case PowerType.Scout: { return ArtifactType.Veil; }
            case PowerType.LastStand: { return ArtifactType.Blood; }
            case PowerType.WarCry: { return ArtifactType.Cross; }
        }

        return ArtifactType.None;
    }

    /// <summary>
    /// Holds the prefix-free base names. Returns null for an unlisted power, which is the value the
    /// two public sprite methods test for.
    /// </summary>
    private static string GetPowerSpriteName(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.LastStand: { return "power_last_stand"; }
            case PowerType.Overwhelm: { return "power_overwhelm"; }
            case PowerType.Reinforce: { return "power_reinforce"; }
            case PowerType.Scout: { return "power_scout"; }
            case PowerType.ShieldWall: { return "power_shield_wall"; }
            case PowerType.SlayThemAll: { return "power_slay_them_all"; }
            case PowerType.Swarm: { return "power_swarm"; }
            case PowerType.TakeAim: { return "power_take_aim"; }
            case PowerType.WarCry: { return "power_warcry"; }
        }

        return null;
    }
}
