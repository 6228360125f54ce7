/*
 * Resolves the join piece between two neighbouring residences by ranking and ordering the pair,
 * then picking one of three directional model names from the season or ruined slot set. Models
 * load through Resources.Load and are cached by name per loader.
 */
using System;
using System.Collections.Generic;
using KingdomsClient;
using UnityEngine;

/// <summary>
/// Loads and caches the town joins, the pieces that close the gap between two neighbouring town
/// residences, from the season and quality folder or from the ruined set.
/// </summary>
public class ClientTownLoad
{
    /// <summary>
    /// Folder prefix joined with a model name for Resources.Load; it ends with a slash, so names
    /// append directly.
    /// </summary>
    private readonly string m_path;
    private readonly OnDemandClientTownSetupSlots m_townSetupOnDemand;

    /// <summary>
    /// A cache keyed by model name. A load that gives null is stored too, so that name is not
    /// loaded again.
    /// </summary>
    private readonly Dictionary<string, GameObject> m_models = new Dictionary<string, GameObject>();

    public ClientTownLoad(SeasonType season, string qualityPostfix)
    {
        bool hq = qualityPostfix == "HQ";
        switch (season)
        {
            case SeasonType.Autumn:
                m_townSetupOnDemand = hq ? OnDemandClientTownSetup.AutumnHQ : OnDemandClientTownSetup.AutumnLQ;
                break;
            case SeasonType.Spring:
                m_townSetupOnDemand = hq ? OnDemandClientTownSetup.SpringHQ : OnDemandClientTownSetup.SpringLQ;
                break;
            case SeasonType.Summer:
                m_townSetupOnDemand = hq ? OnDemandClientTownSetup.SummerHQ : OnDemandClientTownSetup.SummerLQ;
                break;
            case SeasonType.Winter:
                m_townSetupOnDemand = hq ? OnDemandClientTownSetup.WinterHQ : OnDemandClientTownSetup.WinterLQ;
                break;
        }

        m_path = "Realm/OnDemand/" + qualityPostfix + "/" + season + "/";
    }

    /// <summary>
    /// The ruined set, e.g. "Ruined" loads from "Realm/OnDemand/Ruined/".
    /// </summary>
    public ClientTownLoad(string set)
    {
        m_townSetupOnDemand = OnDemandClientTownSetup.Ruined;
        m_path = "Realm/OnDemand/" + set + "/";
    }

    /// <summary>
    /// The join between two residences; direction 0 joins west to east, 1 south-west to
    /// north-east and 2 north-west to south-east. Slums never join mansions.
    /// </summary>
    public GameObject GetJoinModel(GridCellType typeA, GridCellType typeB, int direction)
    {
        // The lower residence names the pair first: slums, then houses, then mansions.
        if (ResidenceRank(typeA) > ResidenceRank(typeB))
        {
            // Swapping makes the pair order-free: Mansions with Houses becomes Houses with
            // Mansions and matches the second branch.
            GridCellType swap = typeA;
            typeA = typeB;
            typeB = swap;
        }

        // Stays null for pairs with no join, such as Slums with Mansions, or when either type is
        // not a residence; a rank of -1 sorts first but matches no branch.
        string[] joins = null;
        if (typeA == GridCellType.Houses && typeB == GridCellType.Houses)
            joins = new[] { m_townSetupOnDemand.HousesHousesWE, m_townSetupOnDemand.HousesHousesSWNE, m_townSetupOnDemand.HousesHousesNWSE };
        else if (typeA == GridCellType.Houses && typeB == GridCellType.Mansions)
            joins = new[] { m_townSetupOnDemand.HousesMansionsWE, m_townSetupOnDemand.HousesMansionsSWNE, m_townSetupOnDemand.HousesMansionsNWSE };
        else if (typeA == GridCellType.Mansions && typeB == GridCellType.Mansions)
            joins = new[] { m_townSetupOnDemand.MansionsMansionsWE, m_townSetupOnDemand.MansionsMansionsSWNE, m_townSetupOnDemand.MansionsMansionsNWSE };
        else if (typeA == GridCellType.Slums && typeB == GridCellType.Houses)
            joins = new[] { m_townSetupOnDemand.SlumsHousesWE, m_townSetupOnDemand.SlumsHousesSWNE, m_townSetupOnDemand.SlumsHousesNWSE };
        else if (typeA == GridCellType.Slums && typeB == GridCellType.Slums)
            joins = new[] { m_townSetupOnDemand.SlumsSlumsWE, m_townSetupOnDemand.SlumsSlumsSWNE, m_townSetupOnDemand.SlumsSlumsNWSE };

        // Each array holds the WE, SWNE and NWSE joins in that order. The direction is taken
        // modulo 3, so direction 4 picks index 1, the south-west to north-east join.
        return joins != null ? EnsureModel(joins[direction % 3]) : null;
    }

    public static bool IsResidence(GridCellType type)
    {
        return ResidenceRank(type) >= 0;
    }

    /// <summary>
    /// Orders residences from lowest to highest; -1 marks any other cell type, which IsResidence
    /// relies on.
    /// </summary>
    private static int ResidenceRank(GridCellType type)
    {
        switch (type)
        {
            case GridCellType.Slums:
                return 0;
            case GridCellType.Houses:
                return 1;
            case GridCellType.Mansions:
                return 2;
            default:
                return -1;
        }
    }

    private GameObject EnsureModel(string name)
    {
        if (String.IsNullOrEmpty(name))
            return null;

        // The first request loads from m_path plus the name and caches the result; later requests
        // return the cached object.
        if (!m_models.ContainsKey(name))
            return m_models[name] = Resources.Load(m_path + name) as GameObject;

        return m_models[name];
    }
}
