/*
 * Loads perimeter models for one season and quality and places instances of them. The constructor
 * chooses a set of slot names and a Resources folder. Each request then maps a perimeter type, a
 * hex direction and a seed to a slot name. EnsureModel turns that name into a cached prefab, and
 * the prefab is instantiated and turned to face the direction. Seeds drive System.Random, so the
 * same seed always gives the same variation. A nonzero seed passed with the Random variation lets
 * a model other than the first one be picked.
 */
using System;
using System.Collections.Generic;
using KingdomsClient;
using UnityEngine;

public class ClientPerimetersLoad
{
    /// <summary>
    /// Resources folder prefix built in the constructor. Every model name is appended to it.
    /// </summary>
    private readonly string m_path;
    /// <summary>
    /// Slot names for the chosen season and quality. The field stays null if the season is none of
    /// the four handled cases.
    /// </summary>
    private readonly OnDemandClientPerimetersSetupSlots m_perimetersSetupOnDemand;

    /// <summary>
    /// Prefab cache keyed by slot name. A load that returns null is stored as well, so it is not
    /// tried again.
    /// </summary>
    private readonly Dictionary<string, GameObject> m_models = new Dictionary<string, GameObject>();

    public ClientPerimetersLoad(SeasonType season,string qualityPostfix)
    {
        // Only the exact string "HQ" selects the HQ slots. Any other value selects the LQ slots,
        // while m_path still uses the string as given.
        if (qualityPostfix == "HQ")
        {
            switch (season)
            {
                case SeasonType.Autumn:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.AutumnHQ;
                    break;
                case SeasonType.Spring:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.SpringHQ;
                    break;
                case SeasonType.Summer:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.SummerHQ;
                    break;
                case SeasonType.Winter:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.WinterHQ;
                    break;
            }
        }
        else
        {
            switch (season)
            {
                case SeasonType.Autumn:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.AutumnLQ;
                    break;
                case SeasonType.Spring:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.SpringLQ;
                    break;
                case SeasonType.Summer:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.SummerLQ;
                    break;
                case SeasonType.Winter:
                    m_perimetersSetupOnDemand = OnDemandClientPerimetersSetup.WinterLQ;
                    break;
            }
        }

        // For example, "HQ" and Autumn give "Realm/OnDemand/HQ/Autumn/", because the season is
        // written out by its enum name.
        m_path = "Realm/OnDemand/" + qualityPostfix + "/" + season + "/";
    }

    /// <summary>
    /// Returns a new instance rotated for the hex direction. The result is null for an unhandled
    /// type. Slope, inner, outer and barricade pieces can vary by seed, and Castle, Harbour and
    /// Bridge select fixed slope models.
    /// </summary>
    public GameObject GetPerimeterModel(PerimeterType type, int direction, int seed, PerimeterVariation variationType = PerimeterVariation.Random)
    {
        var variationIndex = 0;
        // A seed of 0, or any variation other than Random, turns variation off. Otherwise the
        // first Next(0, 2) draw is 0 or 1, so roughly half of all seeds allow variation. A new
        // Random with the same seed later replays the same sequence from its start.
        var considerVariation = seed != 0 && variationType == PerimeterVariation.Random && (new System.Random(seed).Next(0, 2) > 0);
        GameObject instance = null;
        switch (type)
        {
            case PerimeterType.Slope:
                // Castle and Harbour look up named entries in the slope list, and Bridge uses its
                // own elevation slot. Any other choice uses index 0, or, when variation applies, a
                // seeded index from 1 to Length - 1.
                var prefab = variationType == PerimeterVariation.Castle
                    ? EnsureModel(m_perimetersSetupOnDemand.SlopeVariationsE[GetVariationIndex("RE_wall_elevation_01")])
                    : variationType == PerimeterVariation.Harbour
                        ? EnsureModel(m_perimetersSetupOnDemand.SlopeVariationsE[GetVariationIndex("RE_wall_elevation_05")])
                        : variationType == PerimeterVariation.Bridge
                            ? EnsureModel(m_perimetersSetupOnDemand.BridgeWallElevation)
                            : EnsureModel(m_perimetersSetupOnDemand.SlopeVariationsE[(considerVariation ? new System.Random(seed).Next(1, m_perimetersSetupOnDemand.SlopeVariationsE.Length) : 0)]);
                // Each direction step turns the piece -60 degrees about the up axis, so direction
                // 2 gives -120 degrees and the six directions cover a full turn.
                instance = MonoBehaviour.Instantiate(prefab);
                if (instance != null)
                    instance.transform.Rotate(Vector3.up, -direction * 60);
                break;
            case PerimeterType.InnerWall:
                if(considerVariation)
                    variationIndex = new System.Random(seed).Next(1, m_perimetersSetupOnDemand.InnerWallVariationsE.Length);
                instance = MonoBehaviour.Instantiate(EnsureModel(m_perimetersSetupOnDemand.InnerWallVariationsE[variationIndex]));
                if (instance != null)
                    instance.transform.Rotate(Vector3.up, -direction * 60);
                break;
            case PerimeterType.OuterWall:
                if(considerVariation)
                    variationIndex = new System.Random(seed).Next(1, m_perimetersSetupOnDemand.OuterWallVariationsE.Length);
                instance = MonoBehaviour.Instantiate(EnsureModel(m_perimetersSetupOnDemand.OuterWallVariationsE[variationIndex]));
                if (instance != null)
                    instance.transform.Rotate(Vector3.up, -direction * 60);
                break;
            case PerimeterType.GatehouseWall:
                instance = MonoBehaviour.Instantiate(EnsureModel(m_perimetersSetupOnDemand.GatehouseWallVariations));
                // Gatehouse pieces get an extra 90 degrees. For example, direction 1 gives -60 +
                // 90 = 30 degrees.
                if (instance != null)
                    instance.transform.Rotate(Vector3.up, -direction * 60 + 90);
                break;
            case PerimeterType.BarricadeWall:
                if (considerVariation)
                    variationIndex = (new System.Random(seed).Next()) % m_perimetersSetupOnDemand.BarricadeVariationsE.Length;
                instance = MonoBehaviour.Instantiate(EnsureModel(m_perimetersSetupOnDemand.BarricadeVariationsE[variationIndex]));
                if (instance != null)
                    instance.transform.Rotate(Vector3.up, -direction * 60);
                break;
        }

        if (instance == null)
            return null;
        
        return instance;
    }

    /// <summary>
    /// Finds the first slope slot whose name equals perimeterName by a linear scan. It returns 0
    /// when no slot matches, so a missing name falls back to the first slope.
    /// </summary>
    private int GetVariationIndex(string perimeterName)
    {
        var index = 0;
        for (var i = 0; i < m_perimetersSetupOnDemand.SlopeVariationsE.Length; i++)
        {
            if (m_perimetersSetupOnDemand.SlopeVariationsE[i] == perimeterName)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// Returns the cached joint prefab itself, not an instance. Gatehouse walls share the outer
    /// wall joint. A barricade joint is picked by seed modulo the joint count, so the array must be
    /// non-empty, and the default seed 0 still picks the same index each time. Any other type gives
    /// null.
    /// </summary>
    public GameObject GetPerimeterJointPrefab(PerimeterType type, bool inverted = false, int seed = 0)
    {
        switch (type)
        {
            case PerimeterType.Slope:
                return EnsureModel(inverted ? m_perimetersSetupOnDemand.SlopeJoinTier1NWInverted : m_perimetersSetupOnDemand.SlopeJoinTier1NW);
            case PerimeterType.InnerWall:
                return EnsureModel(m_perimetersSetupOnDemand.InnerWallJoinTier1NW);
            case PerimeterType.OuterWall:
            case PerimeterType.GatehouseWall:
                return EnsureModel(m_perimetersSetupOnDemand.OuterWallJoinTier1NW);
            case PerimeterType.BarricadeWall:
                var index = new System.Random(seed).Next() % m_perimetersSetupOnDemand.BarricadeJoins.Length;
                return EnsureModel(m_perimetersSetupOnDemand.BarricadeJoins[index]);
            default:
                return null;
        }
    }

    /// <summary>
    /// A null or empty name returns null without touching the cache. The first request for a name
    /// loads it from m_path + name, and the "as GameObject" cast makes that entry null when the
    /// asset is missing or is not a GameObject.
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
