using System;
using System.Collections.Generic;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

/// <summary>
/// Loads and caches structure, scaffolding and dam models by name from the season and quality
/// folder or from the ruined set.
/// </summary>
public class ClientStructuresLoad
{
    /// <summary>
    /// The church's progress index that asks for the cathedral.
    /// </summary>
    private const int CathedralIndex = 999;

    private readonly string m_path;
    private readonly OnDemandClientStructuresSetupSlots m_structuresSetupOnDemand;

    private readonly Dictionary<string, GameObject> m_models = new Dictionary<string, GameObject>();

    public ClientStructuresLoad(SeasonType season, string qualityPostfix)
    {
        bool hq = qualityPostfix == "HQ";
        switch (season)
        {
            case SeasonType.Autumn:
                m_structuresSetupOnDemand = hq ? OnDemandClientStructuresSetup.AutumnHQ : OnDemandClientStructuresSetup.AutumnLQ;
                break;
            case SeasonType.Spring:
                m_structuresSetupOnDemand = hq ? OnDemandClientStructuresSetup.SpringHQ : OnDemandClientStructuresSetup.SpringLQ;
                break;
            case SeasonType.Summer:
                m_structuresSetupOnDemand = hq ? OnDemandClientStructuresSetup.SummerHQ : OnDemandClientStructuresSetup.SummerLQ;
                break;
            case SeasonType.Winter:
                m_structuresSetupOnDemand = hq ? OnDemandClientStructuresSetup.WinterHQ : OnDemandClientStructuresSetup.WinterLQ;
                break;
        }

        m_path = "Realm/OnDemand/" + qualityPostfix + "/" + season + "/";
    }

    /// <summary>
    /// The ruined set, e.g. "Ruined" loads from "Realm/OnDemand/Ruined/".
    /// </summary>
    public ClientStructuresLoad(string set)
    {
        m_structuresSetupOnDemand = OnDemandClientStructuresSetup.Ruined;
        m_path = "Realm/OnDemand/" + set + "/";
    }

    /// <summary>
    /// The model of a structure. index is the structure's progress (a church's pledges, or the
    /// cathedral at 999); tiered structures pick by tier, and those with variations pick by the
    /// cell's key, so a cell always shows the same one. The season is that of this loader's set.
    /// </summary>
    public GameObject GetStructureModel(int index, GridCellType type, int tier, SeasonType season, uint key, bool isHut)
    {
        OnDemandClientStructuresSetupSlots slots = m_structuresSetupOnDemand;
        switch (type)
        {
            case GridCellType.Clearing: return EnsureModel(slots.ClearingModel);
            case GridCellType.StoneDeposit: return EnsureModel(Pick(slots.RocksModels, (int)key));
            case GridCellType.GoldDeposit: return EnsureModel(Pick(slots.GoldDepositModels, (int)key));
            case GridCellType.SilverDeposit: return EnsureModel(Pick(slots.SilverDepositModels, (int)key));
            case GridCellType.CoalDeposit: return EnsureModel(Pick(slots.CoalDepositModels, (int)key));
            case GridCellType.Tomb: return EnsureModel(slots.TombModel);
            case GridCellType.Digsite: return EnsureModel(slots.DepotModel);
            case GridCellType.Blacksmith: return EnsureModel(Pick(slots.BlacksmithModels, tier));
            case GridCellType.Market: return EnsureModel(slots.MarketModel);
            case GridCellType.Mansions: return EnsureModel(Pick(slots.MansionsModels, (int)key));
            case GridCellType.Slums: return EnsureModel(Pick(slots.SlumsModels, (int)key));
            case GridCellType.Houses: return EnsureModel(Pick(slots.HousesModels, (int)key));
            case GridCellType.Fish: return EnsureModel(isHut ? slots.FishingHutModel : slots.FishModel);
            case GridCellType.Dam: return EnsureModel(Pick(slots.DamModels, 0));
            case GridCellType.EnemyTower: return EnsureModel(slots.EnemyTowerModel);
            case GridCellType.EnemyTowerBase: return EnsureModel(slots.IncompleteEnemyTowerModel);
            case GridCellType.BanditCamp: return EnsureModel(slots.BanditCampModel);
            case GridCellType.InvaderCamp: return EnsureModel(slots.InvaderCampModel);
            case GridCellType.RaiderCamp: return EnsureModel(slots.RaiderCampModel);
            case GridCellType.Workshop: return EnsureModel(slots.WorkshopModel);
            case GridCellType.Tavern: return EnsureModel(Pick(slots.TavernModelTiers, tier));
            case GridCellType.Base: return EnsureModel(Pick(slots.CastleModelTiers, tier));
            case GridCellType.Farm: return EnsureModel(Pick(slots.FarmModelTiers, tier));
            case GridCellType.SheepFarm: return EnsureModel(Pick(slots.SheepFarmModelTiers, tier));
            case GridCellType.CattleFarm: return EnsureModel(Pick(slots.CattleFarmModelTiers, tier));
            case GridCellType.WoodCutter: return EnsureModel(Pick(slots.WoodCutterModelTiers, tier));
            case GridCellType.Quarry: return EnsureModel(Pick(slots.QuarryModelTiers, tier));
            case GridCellType.Harbour: return EnsureModel(Pick(slots.HarbourModelTiers, tier));
            case GridCellType.Barracks: return EnsureModel(Pick(slots.BarrackModelTiers, tier));
            case GridCellType.ArcheryRange: return EnsureModel(Pick(slots.ArcheryRangeModelTiers, tier));
            case GridCellType.Stables: return EnsureModel(Pick(slots.StablesModelTiers, tier));
            case GridCellType.KnightsQuarters: return EnsureModel(Pick(slots.KnightsQuarterModelTiers, tier));
            case GridCellType.Church:
                if (index >= CathedralIndex)
                    return EnsureModel(slots.CathedralModel);
                if (index > 0)
                    return EnsureModel(Pick(slots.AbbeyModelPledgeLevels, Math.Min(index, Length(slots.AbbeyModelPledgeLevels)) - 1));
                return EnsureModel(Pick(slots.ChurchModelTiers, tier));
            case GridCellType.NaturalSilver: return EnsureModel(slots.NaturalSilver);
            case GridCellType.NaturalStone: return EnsureModel(slots.NaturalStone);
            case GridCellType.NaturalWood: return EnsureModel(Pick(slots.NaturalWood, (int)key));
            default: return null;
        }
    }

    /// <summary>
    /// The scaffolding shown while the cell's structure is built: its own for castles, paths,
    /// bridges and height changes; upgrades use the tall one; others vary by the cell's key.
    /// </summary>
    public GameObject GetScaffolding(GridCell cell)
    {
        OnDemandClientStructuresSetupSlots slots = m_structuresSetupOnDemand;
        switch (cell.CellType)
        {
            case GridCellType.Base: return EnsureModel(slots.CastleScaffolding);
            case GridCellType.Path: return EnsureModel(slots.PathScaffolding);
            case GridCellType.Bridge: return EnsureModel(slots.BridgeScaffolding);
            case GridCellType.Raising:
            case GridCellType.Lowering: return EnsureModel(slots.RaiseLowerScaffolding);
        }
        if (cell.Tier > 0)
            return EnsureModel(slots.GeneralScaffoldingHigh);
        if (Length(slots.GenericRandomScaffolding) > 0)
            return EnsureModel(Pick(slots.GenericRandomScaffolding, (int)cell.Key));
        return EnsureModel(slots.GeneralScaffoldingLow);
    }

    /// <summary>
    /// A piece of a dam's wall: straight or a corner, short or tall.
    /// </summary>
    public GameObject GetDamWallStructure(bool isTall, bool isCorner)
    {
        OnDemandClientStructuresSetupSlots slots = m_structuresSetupOnDemand;
        string[] models = isCorner ? (isTall ? slots.DamCornerModelsTall : slots.DamCornerModels) : (isTall ? slots.DamModelsTall : slots.DamModels);
        return EnsureModel(Pick(models, 0));
    }

    private static int Length(string[] names)
    {
        return names == null ? 0 : names.Length;
    }

    /// <summary>
    /// The name at the index, wrapped into the list; null for an empty list.
    /// </summary>
    private static string Pick(string[] names, int index)
    {
        if (Length(names) == 0)
            return null;
        return names[(int)((uint)index % (uint)names.Length)];
    }

    /// <summary>
    /// Missing resources are cached as null too, so a failed load is not tried again.
    /// </summary>
    private GameObject EnsureModel(string name)
    {
        if (String.IsNullOrEmpty(name))
            return null;

        if (!m_models.ContainsKey(name))
            return m_models[name] = Resources.Load(m_path + name) as GameObject;

        return m_models[name];
    }
}
