/*
 * Decides from a structure's cell type which setup views to build over one designer
 * StructureSetup, and defines those views. The constructor ORs bit flags per cell type, then
 * creates one setup object for each flag that is set. CommonSetup is always built, and every other
 * property stays null for types without that role. Each setup class keeps only the StructureSetup
 * it was given and forwards property reads to it.
 */
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// Callers can test each setup property for null to learn whether the cell type has that role.
    /// Only CommonSetup is always set.
    /// </summary>
    public class StructureStateSetups
    {
        public StructureStateSetups(GridCellType cellType, StructureSetup setup)
        {
            // Starts from Common alone, so a cell type not listed below ends up with only a
            // CommonSetup.
            StateTypes stateTypes = StateTypes.Common;
            switch (cellType)
            {
                // Cells that can be depleted/destroyed
                case GridCellType.Tomb:
                case GridCellType.StoneDeposit:
                case GridCellType.CoalDeposit:
                case GridCellType.SilverDeposit:
                case GridCellType.GoldDeposit:
                case GridCellType.Fish:
                case GridCellType.EnemyTowerBase:
                case GridCellType.EnemyTower:
                case GridCellType.NaturalFood:
                case GridCellType.NaturalWood:
                case GridCellType.NaturalStone:
                case GridCellType.NaturalSilver:
                case GridCellType.HuntingBears:
                case GridCellType.HuntingBoars:
                case GridCellType.HuntingWolves:
                    stateTypes |= StateTypes.Extractable;
                    break;

                case GridCellType.Path:
                case GridCellType.Dam:
                case GridCellType.Bridge:
                    stateTypes |= StateTypes.Constructable;
                    break;

                // Harbours combine collector, constructable and town-building roles but get no
                // producer or castle setup.
                case GridCellType.Harbour:
                    stateTypes |= StateTypes.Collector | StateTypes.Constructable | StateTypes.TownBuilding;
                    break;

                // Base is the only cell type given a TownCastle setup.
                case GridCellType.Base:
                    stateTypes |= StateTypes.Collector | StateTypes.Constructable | StateTypes.TownCastle;
                    break;

                case GridCellType.Slums:
                case GridCellType.Houses:
                case GridCellType.Mansions:
                    stateTypes |= StateTypes.Constructable | StateTypes.TownBuilding;
                    break;

                case GridCellType.Tavern:
                case GridCellType.Market:
                case GridCellType.Blacksmith:
                    stateTypes |= StateTypes.Constructable | StateTypes.Producer | StateTypes.TownBuilding;
                    break;

                // Farm-type collectors also propagate but get no producer or town-building setup.
                case GridCellType.Farm:
                case GridCellType.SheepFarm:
                case GridCellType.CattleFarm:
                    stateTypes |= StateTypes.Collector | StateTypes.Constructable | StateTypes.Propagator;
                    break;

                // Crop, raising and lowering cells only produce and have no construction setup.
                case GridCellType.Crop:
                case GridCellType.Raising:
                case GridCellType.Lowering:
                    stateTypes |= StateTypes.Producer;
                    break;

                case GridCellType.Digsite:
                case GridCellType.PineForest:
                case GridCellType.DecidForest:
                    stateTypes |= StateTypes.Propagator | StateTypes.Producer;
                    break;

                // Quarry is the only collector that is also a producer, and it does not propagate.
                case GridCellType.Quarry:
                    stateTypes |= StateTypes.Collector | StateTypes.Constructable | StateTypes.Producer;
                    break;

                case GridCellType.WoodCutter:
                    stateTypes |= StateTypes.Collector | StateTypes.Constructable | StateTypes.Propagator;
                    break;

                // These buildings are constructed town buildings with no collector or producer
                // setup.
                case GridCellType.Church:
                case GridCellType.Barracks:
                case GridCellType.ArcheryRange:
                case GridCellType.Stables:
                case GridCellType.KnightsQuarters:
                case GridCellType.Workshop:
                    stateTypes |= StateTypes.Constructable | StateTypes.TownBuilding;
                    break;
            }

            // CommonSetup is created without testing its flag, so the Common bit only serves as
            // the starting value.
            CommonSetup = new CommonSetup(setup);

            // Each role's setup is created only when its bit is set. For example, a Quarry gets
            // Common, Collector, Constructable and Producer setups and leaves Extractable,
            // Propagator, TownCastle and TownBuilding null.
            if ((stateTypes & StateTypes.Extractable) != 0)
            {
                ExtractableSetup = new ExtractableSetup(setup);
            }

            if ((stateTypes & StateTypes.Collector) != 0)
            {
                CollectorSetup = new CollectorSetup(setup);
            }

            if ((stateTypes & StateTypes.Constructable) != 0)
            {
                ConstructableSetup = new ConstructableSetup(setup);
            }

            if ((stateTypes & StateTypes.Propagator) != 0)
            {
                PropagatorSetup = new PropagatorSetup(setup);
            }

            if ((stateTypes & StateTypes.Producer) != 0)
            {
                ProducerSetup = new ProducerSetup(setup);
            }

            if ((stateTypes & StateTypes.TownCastle) != 0)
            {
                TownCastleSetup = new TownCastleSetup(setup);
            }

            if ((stateTypes & StateTypes.TownBuilding) != 0)
            {
                TownBuildingSetup = new TownBuildingSetup(setup);
            }
        }

        public CommonSetup CommonSetup { get; private set; }
        public ExtractableSetup ExtractableSetup { get; private set; }
        public CollectorSetup CollectorSetup { get; private set; }
        public ConstructableSetup ConstructableSetup { get; private set; }
        public PropagatorSetup PropagatorSetup { get; private set; }
        public ProducerSetup ProducerSetup { get; private set; }
        public TownCastleSetup TownCastleSetup { get; private set; }
        public TownBuildingSetup TownBuildingSetup { get; private set; }

        /// <summary>
        /// Each member is a separate bit (1, 2, 4 up to 128), so roles can be combined with | and
        /// tested with &amp;.
        /// </summary>
        private enum StateTypes
        {
            Common          = 1,
            Extractable     = 1 << 1,
            Collector       = 1 << 2,
            Constructable   = 1 << 3,
            Propagator      = 1 << 4,
            Producer        = 1 << 5,
            TownCastle      = 1 << 6,
            TownBuilding    = 1 << 7
        }
    }

    /// <summary>
    /// Read-only view over the designer StructureSetup exposing only collector values, read from it
    /// on every access.
    /// </summary>
    public class CollectorSetup
    {
        private readonly StructureSetup m_designersSetup;

        public CollectorSetup(StructureSetup designersSettings)
        {
            m_designersSetup = designersSettings;
        }

        public int CollectionRange { get { return m_designersSetup.CollectionRange; } }
        public GrazerType CollectedGrazer { get { return m_designersSetup.CollectedGrazer; } }
        public ResourceType CollectedResourceType { get { return m_designersSetup.CollectedResource; } }
    }

    /// <summary>
    /// Exposes the clearing and fire values of the designer setup, read from it on every access.
    /// </summary>
    public class CommonSetup
    {
        private readonly StructureSetup m_designersSetup;

        public CommonSetup(StructureSetup designersSettings)
        {
            m_designersSetup = designersSettings;
        }

        public int ClearTimeSeconds { get { return m_designersSetup.ClearTimeSeconds; } }
        public int FirePropagationChance { get { return m_designersSetup.FirePropagationChance; } }
        public float FireDurationSeconds { get { return m_designersSetup.FireDurationSeconds; } }
        public float FireDouseSeconds { get { return m_designersSetup.FireDouseSeconds; } }
        public float FirePropagationSeconds { get { return m_designersSetup.FirePropagationSeconds; } }
    }

    /// <summary>
    /// Exposes the construction, acceleration and upgrade values of the designer setup.
    /// </summary>
    public class ConstructableSetup
    {
        private readonly StructureSetup m_designersSetup;

        public ConstructableSetup(StructureSetup designersSettings)
        {
            m_designersSetup = designersSettings;
        }

        public int ConstructionTime { get { return m_designersSetup.ConstructionSeconds; } }
        public int ConstructionAccelerationCost { get { return m_designersSetup.ConstructionAccelerationCost; } }
        public int DemolishAccelerationCost { get { return m_designersSetup.DemolishAccelerationCost; } }
        /// <summary>
        /// Forwards currentTier to StructureSetup.NextUpgradeDetails and returns its result.
        /// </summary>
        public UpgradeDetails UpgradeDetails(int currentTier) { return m_designersSetup.NextUpgradeDetails(currentTier); }
    }

    /// <summary>
    /// Exposes the extraction resource, value range, time and cost of the designer setup.
    /// </summary>
    public class ExtractableSetup
    {
        private readonly StructureSetup m_designersSetup;

        public ExtractableSetup(StructureSetup designersSettings)
        {
            m_designersSetup = designersSettings;
        }

        public ResourceType ExtractableResource { get { return m_designersSetup.ExtractableResource; } }
        public int ExtractableResourceValueMin { get { return m_designersSetup.ExtractionValueMin; } }
        public int ExtractableResourceValueMax { get { return m_designersSetup.ExtractionValueMax; } }
        public int ExtractionSeconds { get { return m_designersSetup.ExtractionSeconds; } }
        /// <summary>
        /// Reads CollectionAccelerationCost from the setup, so extraction and collection share one
        /// acceleration cost value.
        /// </summary>
        public int ExtractionAccelerationCost { get { return m_designersSetup.CollectionAccelerationCost; } }
        /// <summary>
        /// The tier passed in is the extractor's, and it is forwarded unchanged to the setup.
        /// </summary>
        public int TierExtractionValue(int extractorsTier) { return m_designersSetup.TierExtractionValue(extractorsTier); }
    }
}
