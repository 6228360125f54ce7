/*
 * Edits a military configuration: it creates units, adds and removes masteries, and replaces the
 * army layout and the power loadout. Both Try setters validate the whole request first and return
 * false before touching MilitaryConfig, so a rejected request leaves the config unchanged. On
 * success the request replaces the old assignment, and the out list reports entries that were not
 * assigned before. BattleSystemSettings supplies the per-type, per-tier setup that decides whether
 * a unit is free or unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ServerMilitary
{
    public readonly BattleSystemSetup BattleSystemSettings;
    private readonly MilitaryConfig m_config;

    public ServerMilitary(BattleSystemSetup battleSystemSettings, MilitaryConfig config)
    {
        m_config = config;
        BattleSystemSettings = battleSystemSettings;
    }

    public MilitaryConfig.Unit AddUnit(UnitType unitType, int unitTier, int cellX, int cellY, int startingExperience = 0)
    {
        // The ID is one more than the highest existing ID, and a negative cell coordinate marks
        // the unit as disconnected.
        var newUnit = new MilitaryConfig.Unit
        {
            ID = UniqueID,
            Type = unitType,
            TierIndex = unitTier,
            GridCellX = cellX,
            GridCellY = cellY,
            IsDisconnected = cellX < 0 || cellY < 0,
            Experience = startingExperience
        };

        // Each of the six equipment slots starts explicitly empty.
        for (var i = 0; i < 6; i++)
        {
            newUnit.EquipItemInSlot(i, EquipmentItemType.None);
        }

        m_config.AddUnitToAvailableUnits(newUnit);
        return newUnit;
    }

    public void AddMaster(MasterType master)
    {
        // The check comes first, so adding an existing mastery or removing a missing one does
        // nothing.
        if (!m_config.HasMastery(master))
        {
            m_config.AddMastery(master);
        }
    }

    public void RemoveMaster(MasterType master)
    {
        if (m_config.HasMastery(master))
        {
            m_config.RemoveMastery(master);
        }
    }

    public bool TrySetArmyConfig(MilitaryConfig.ArmyUnitConfig[] armyConfig, out List<MilitaryConfig.ArmyUnitConfig> unitsAdded)
    {
        unitsAdded = new List<MilitaryConfig.ArmyUnitConfig>();
        // The checks run in this order, and any failure returns false with unitsAdded left empty.
        if (HasInvalidUnitIDs(armyConfig) || HasDuplicateIDs(armyConfig) || HasInvalidPositions(armyConfig))
        {
            return false;
        }

        var currentUnits = m_config.GetAssignedUnits();
        var newUnits = new List<MilitaryConfig.ArmyUnitConfig>(armyConfig);
        foreach (var unit in newUnits)
        {
            // Entries not found by Contains in the current assignment are reported as added; the
            // whole list then replaces the assignment.
            if (!currentUnits.Contains(unit))
            {
                unitsAdded.Add(unit);
            }
        }

        m_config.SetAssignedUnits(newUnits);

        return true;
    }

    public List<MilitaryConfig.PowerConfig> PowersConfig
    {
        get { return m_config.GetAssignedPowers(); }
    }

    public bool TrySetPowerConfig(Dictionary<MilitaryConfig.PowerConfig, HashSet<MasterEffectType>> configMasterPairs, out List<MilitaryConfig.PowerConfig> powersAdded)
    {
        powersAdded = new List<MilitaryConfig.PowerConfig>();
        if (HasInvalidPower(configMasterPairs.Keys))
        {
            return false;
        }

        // Types assigned before the clear are kept so that newly added powers can be reported
        // afterwards.
        var currentPowers = new HashSet<PowerType>();
        foreach (var power in m_config.GetAssignedPowers())
        {
            currentPowers.Add(power.Type);
        }

        m_config.ClearAssignedPowers();
        foreach (var configMaster in configMasterPairs)
        {
            // Only the type is taken from the key; rank and cooldown bonus are looked up from the
            // config, and the master effects are copied from the set.
            var powerConfig = new MilitaryConfig.PowerConfig
            {
                Type = configMaster.Key.Type,
                Rank = m_config.GetPowerRank(configMaster.Key.Type),
                PowerCooldownBonus = m_config.GetPowerCooldownBonus(configMaster.Key.Type)
            };
            var masters = configMaster.Value;
            powerConfig.MasterEffects = new List<MasterEffectType>();
            foreach (var master in masters)
            {
                powerConfig.MasterEffects.Add(master);
            }

            m_config.AddPowerToAssignedPowers(powerConfig);
            if (!currentPowers.Contains(powerConfig.Type))
            {
                powersAdded.Add(powerConfig);
            }
        }

        return true;
    }

    public UnitType GetUnitType(int id)
    {
        var item = GetUnit(id);
        return item != null ? item.Type : UnitType.None;
    }

    public int GetUnitTier(int id)
    {
        var unit = GetUnit(id);
        return unit != null ? unit.TierIndex : 0;
    }

    private int UniqueID
    {
        get
        {
            // E.g. units with IDs 2 and 5 give 6, and an empty list gives 1.
            var maxId = 0;
            var availableUnits = m_config.GetAvailableUnits();
            foreach (var unit in availableUnits)
            {
                maxId = Math.Max(maxId, unit.ID);
            }
            return maxId + 1;
        }
    }

    private bool HasDuplicateIDs(IEnumerable<MilitaryConfig.ArmyUnitConfig> armyConfig)
    {
        var ids = new List<int>();
        foreach (var config in armyConfig)
        {
            if (ids.Contains(config.ID))
            {
                return true;
            }

            // Only IDs of non-free or unique units are recorded. A free, non-unique unit may
            // therefore appear more than once, while an ID with no unit is recorded and cannot
            // repeat.
            if (!IsFreeUnit(config.ID) || IsUniqueUnit(config.ID))
            {
                ids.Add(config.ID);
            }
        }
        return false;
    }

    private static bool HasInvalidPositions(IEnumerable<MilitaryConfig.ArmyUnitConfig> armyConfig)
    {
        var occupiedPositions = new bool[3, 3];

        foreach (var config in armyConfig)
        {
            var x = config.SlotX;
            var y = config.SlotY;
            // Slots form a 3 by 3 grid; a coordinate outside 0 to 2, or a second unit on an
            // occupied slot such as two at (1,1), rejects the layout.
            if (x < 0 || 3 <= x || y < 0 || 3 <= y || occupiedPositions[x, y])
            {
                return true;
            }

            occupiedPositions[x, y] = true;
        }
        return false;
    }

    private bool HasInvalidUnitIDs(IEnumerable<MilitaryConfig.ArmyUnitConfig> armyConfig)
    {
        foreach (var config in armyConfig)
        {
            // An ID passes if the unit is free or exists in the config.
            if (!IsFreeUnit(config.ID) && !HasUnit(config.ID))
            {
                return true;
            }
        }

        return false;
    }

    private bool HasInvalidPower(IEnumerable<MilitaryConfig.PowerConfig> powerList)
    {
        foreach (var currentConfig in powerList)
        {
            // Counts how often each entry equals a list entry by ==, itself included, so any count
            // above one means a repeat.
            var count = 0;
            foreach (var power in powerList)
            {
                if (currentConfig == power)
                {
                    count++;
                }
            }

            if (count > 1)
            {
                return true;
            }
        }

        foreach (var power in powerList)
        {
            // PowerType.None is allowed without being unlocked; any other locked type rejects the
            // set.
            if (power.Type != PowerType.None && !m_config.IsPowerUnlocked(power.Type))
            {
                return true;
            }
        }

        return false;
    }

    private bool IsFreeUnit(int id)
    {
        var type = GetUnitType(id);
        if (type == UnitType.None)
        {
            // An ID with no unit is treated as not free.
            return false;
        }

        var setup = BattleSystemSettings.GetUnitSetup(type, GetUnitTier(id));
        return setup.Source == BattleSystemSetup.SourceType.Free;
    }

    private bool IsUniqueUnit(int id)
    {
        var type = GetUnitType(id);
        if (type == UnitType.None)
        {
            // An ID with no unit is treated as unique.
            return true;
        }

        var setup = BattleSystemSettings.GetUnitSetup(type, GetUnitTier(id));
        return setup.Unique;
    }

    private MilitaryConfig.Unit GetUnit(int id)
    {
        return m_config.GetUnit(id);
    }

    private bool HasUnit(int id)
    {
        return GetUnit(id) != null;
    }
}
