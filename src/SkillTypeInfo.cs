/// <summary>
/// Provides extension methods that give each combat skill a battle sprite ("BA_skill_…") and a
/// realm sprite ("RE_skill_…"). The two tables are separate switches, so a new skill needs a case
/// in both. Saviors uses the singular "savior" in each name.
/// </summary>
public static class SkillTypeInfo
{
    /// <summary>
    /// Any unlisted skill, None included, returns null, so None has no battle sprite.
    /// </summary>
    public static string BattleSpriteName(this SkillType skillType)
    {
        switch (skillType)
        {
            case SkillType.BattleCry: { return "BA_skill_battle_cry"; }
            case SkillType.CriticalStrike: { return "BA_skill_critical_strike"; }
            case SkillType.Enrage: { return "BA_skill_enrage"; }
            case SkillType.FeatherBrotherhood: { return "BA_skill_feather_brotherhood"; }
            case SkillType.Flurry: { return "BA_skill_flurry"; }
            case SkillType.Invictus: { return "BA_skill_invictus"; }
            case SkillType.Precision: { return "BA_skill_precision"; }
            case SkillType.Rally: { return "BA_skill_rally"; }
            case SkillType.RiderBrotherhood: { return "BA_skill_rider_brotherhood"; }
            case SkillType.Saviors: { return "BA_skill_savior"; }
            case SkillType.SpearWall: { return "BA_skill_spear_wall"; }
            case SkillType.WildShot: { return "BA_skill_wild_shot"; }
        }

        return null;
    }

    /// <summary>
    /// Unlike the battle table, None has a realm sprite, "RE_skill_none", and an unlisted skill
    /// leaves name null.
    /// </summary>
    public static string RealmSpriteName(this SkillType skillType, bool armySetupVersion = false)
    {
        string name = null;

        switch (skillType)
        {
            case SkillType.None:                name = "RE_skill_none"; break;
            case SkillType.Rally:               name = "RE_skill_rally"; break;
            case SkillType.RiderBrotherhood:    name = "RE_skill_rider_brotherhood"; break;
            case SkillType.FeatherBrotherhood:  name = "RE_skill_feather_brotherhood"; break;
            case SkillType.Precision:           name = "RE_skill_precision"; break;
            case SkillType.Flurry:              name = "RE_skill_flurry"; break;
            case SkillType.WildShot:            name = "RE_skill_wild_shot"; break;
            case SkillType.Enrage:              name = "RE_skill_enrage"; break;
            case SkillType.CriticalStrike:      name = "RE_skill_critical_strike"; break;
            case SkillType.BattleCry:           name = "RE_skill_battle_cry"; break;
            case SkillType.Invictus:            name = "RE_skill_invictus"; break;
            case SkillType.SpearWall:           name = "RE_skill_spear_wall"; break;
            case SkillType.Saviors:             name = "RE_skill_savior"; break;
        }

        // The suffix is added only for a real skill with a name, and only when asked. For example,
        // Rally with armySetupVersion true gives "RE_skill_rally_army_setup", while None stays
        // "RE_skill_none" and an unlisted skill stays null.
        if (skillType != SkillType.None && !string.IsNullOrEmpty(name) && armySetupVersion)
        {
            name += "_army_setup";
        }

        return name;
    }
}
