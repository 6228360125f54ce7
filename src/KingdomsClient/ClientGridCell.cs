/*
 * Client-side hex cell that mirrors one server cell: it parses the cell's text line, swaps its
 * structure and mobile models, keeps its world position in step with its level, and tells its
 * rendering section and the realm state what changed. Per-cell parsing goes through the static
 * Deserialize, which keeps the grid's PreviousMobiles map in step around the instance parser; that
 * parser skips all work when the same line arrives again unchanged. The level setter rebuilds
 * Position from Position2D, so SetPosition must run before any real level arrives. Static helpers
 * map terrain levels and cell types to localized names, and the river helpers decide whether the
 * cell can carry a straight or bent river.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientGridCell : GridCell
    {
        /// <summary>
        /// Raw text of the last cell line parsed. An identical line arriving again lets Deserialize
        /// skip all parsing, unless the mobile's sheared state needs re-reading.
        /// </summary>
        private string m_lastMessage;

        public ClientGridCell(int x, int y, ClientHexGrid hexGrid)
: base(x, y, hexGrid, hexGrid.RegionGrid.GetRegionFromCellCoordinates(x, y))
        {
            // Written through base so the Level override below is bypassed. Starting at -1 means
            // the first real level read, even 0, counts as a change and so lifts Position to its
            // height.
            base.Level = -1;
        }

        public override bool CanChangeToByPlayer(GridCellType changeType, RealmState realmState, int direction = 0)
        {
            // Asking for the type the cell already has is refused, except on path cells, which
            // always go on to the evaluator.
            if (!IsPath && CellType == changeType)
            {
                return false;
            }
            // The decision itself comes from the shared evaluator, run against the grid's client
            // realm state.
            PlayerActionEvaluatorResult evaluatorResult = PlayerActionEvaluator.EvaluateConstructionAction(ClientRealmState, this, changeType, direction, false);
            return evaluatorResult.CanPerform;
        }

        public ClientRealmState ClientRealmState
        {
            get
            {
                return ClientHexGrid.ClientRealmState;
            }
        }

        public ClientHexGrid ClientHexGrid
        {
            get { return HexGrid as ClientHexGrid; }
        }

        public new ClientStructure ClientStructure
        {
            // Null when the cell has no structure or its structure isn't a client one. The private
            // setter is used only by SetType.
            get { return Structure as ClientStructure; }
            private set { Structure = value; }
        }

        public new ClientMobile ClientMobile
        {
            get { return Mobile as ClientMobile; }
            set { Mobile = value; }
        }

        public float Height
        {
            // World height of the cell's floor: level times the terrain's per-level height, so a
            // cell still at its initial -1 sits one step below zero.
            get { return Level * ClientRealm.TerrainSettings.CellLevelHeight; }
        }

        public int GlobalWaterLevelAlign { get; set; }

        public List<GridCellVegetationPoint> VegetationPoints { get; set; }

        public RealmRenderingSection RenderingSection { get; set; }

        public override bool Dirty { get; set; }

        public bool IsRiver { get; set; }

        public Vector3 Position { get; private set; }

        public Vector3 Position2D { get; private set; }

        public Vector2 ScreenPosition
        {
            // Unity returns a Vector3 whose z is depth; the implicit conversion to Vector2 keeps
            // only the x and y pixels.
            get { return Camera.main.WorldToScreenPoint(Position); }
        }

        public Transform GroupNode
        {
            get { return RenderingSection.GroupNode; }
        }

        public float WaterHeight
        {
            get
            {
                // Surface of the water standing on the cell: the floor height plus
                // GetWaterHeight's stepped scale for WaterCount.
                return Height + GetWaterHeight(WaterCount);
            }
        }

        public float WaterPoolHeight
        {
            get
            {
                // Same as WaterHeight, but the count is shifted by GlobalWaterLevelAlign minus
                // GlobalWaterLevel; WaterCount 3 with align 4 and global level 2 is measured as
                // count 5.
                return Height + GetWaterHeight(WaterCount + (GlobalWaterLevelAlign - GlobalWaterLevel));
            }
        }

        public Vector3 NGUIPosition(UIAnchor.Side anchor)
        {
            // Starts from the cell centre and lifts y to the water surface, so UI anchored to a
            // flooded cell sits on the water rather than the ground.
            var world_position = this.Position;
            world_position.y = WaterHeight;
            var screen_position = NGUIHelpers.WorldToScreenPosition(world_position, false);
            return NGUIHelpers.ScreenPositionToAnchor(screen_position, anchor);
        }

        public override int Level
        {
            set
            {
                if (value == Level) { return; }

                base.Level = value;

                // Position is rebuilt from Position2D, so SetPosition must have run first or the
                // cell would be lifted above the world origin.
                var position = Position2D;
                position.y = Height;

                Position = position;
            }
        }

        /// <summary>
        /// Levels 4 and 5 share the very-high name. Anything outside 0 to 5, including the initial
        /// -1, maps to None.
        /// </summary>
        public static LocalizedStringID GetLocalizedTerrainHeight(int level)
        {
            switch (level)
            {
                case 0: return LocalizedStringID.Very_Low_Terrain_Name;
                case 1: return LocalizedStringID.Low_Terrain_Name;
                case 2: return LocalizedStringID.Middle_Terrain_Name;
                case 3: return LocalizedStringID.High_Terrain_Name;
                case 4: return LocalizedStringID.Very_High_Terrain_Name;
                case 5: return LocalizedStringID.Very_High_Terrain_Name;
                default:
                    return LocalizedStringID.None;
            }
        }

        public static LocalizedStringID GetLocalizedNameID(GridCell cell)
        {
            return GetLocalizedNameID(cell.CellType, cell.IsBurnt, cell.ExtractableResource);
        }

        /// <summary>
        /// Several types share one name: barren and riverbed both read as mud, both stump types as
        /// stumps, both enemy tower types as the tower name, and harbour as fishing boat. Only the
        /// two forests and crops vary with the burnt flag, and unlisted types get None.
        /// </summary>
        public static LocalizedStringID GetLocalizedNameID(GridCellType gridCellType, bool burnt = false, ResourceType resourceType = ResourceType.Count)
        {
            switch (gridCellType)
            {
                case GridCellType.None:
                    return LocalizedStringID.None;
                case GridCellType.Clearing:
                    return LocalizedStringID.Structure_Action_Clear;
                case GridCellType.Barren:
                    return LocalizedStringID.Mud_Name;
                case GridCellType.Riverbed:
                    return LocalizedStringID.Mud_Name;
                case GridCellType.Tomb:
                    return LocalizedStringID.Tomb_Name;
                case GridCellType.Grass:
                    return LocalizedStringID.Grass_Name;
                case GridCellType.PineForest:
                    return burnt ? LocalizedStringID.Pine_Trees_Burnt_Name : LocalizedStringID.Pine_Trees_Name;
                case GridCellType.DecidForest:
                    return burnt ? LocalizedStringID.Oak_Trees_Burnt_Name : LocalizedStringID.Birch_Trees_Name;
                case GridCellType.Crop:
                    return burnt ? LocalizedStringID.Wheat_Burnt_Name : LocalizedStringID.Wheat_Name;
                case GridCellType.Base:
                    return LocalizedStringID.Keep_Name;
                case GridCellType.Farm:
                    return LocalizedStringID.Farm_Name;
                case GridCellType.WoodCutter:
                    return LocalizedStringID.Wood_Cutter_Name;
                case GridCellType.Digsite:
                    return LocalizedStringID.Digsite_Name;
                case GridCellType.Quarry:
                    return LocalizedStringID.Quarry_Name;
                case GridCellType.Dam:
                    return LocalizedStringID.Dam_Name;
                case GridCellType.DecidStumps:
                    return LocalizedStringID.Stumps_Name;
                case GridCellType.PineStumps:
                    return LocalizedStringID.Stumps_Name;
                case GridCellType.Ruins:
                    return LocalizedStringID.Ruins_Name;
                case GridCellType.EnemyTowerBase:
                    return LocalizedStringID.EnemyTower_Name;
                case GridCellType.EnemyTower:
                    return LocalizedStringID.EnemyTower_Name;
                case GridCellType.BanditCamp:
                    return LocalizedStringID.Infopanel_BanditCamp;
                case GridCellType.InvaderCamp:
                    return LocalizedStringID.Invaders_Title;
                case GridCellType.RaiderCamp:
                    return LocalizedStringID.Raiders_Title;
                case GridCellType.Tavern:
                    return LocalizedStringID.Tavern_Name;
                case GridCellType.Church:
                    return LocalizedStringID.Church_Name;
                case GridCellType.Market:
                    return LocalizedStringID.Market_Name;
                case GridCellType.Blacksmith:
                    return LocalizedStringID.Blacksmith_Name;
                case GridCellType.Slums:
                    return LocalizedStringID.Slum_Name;
                case GridCellType.Houses:
                    return LocalizedStringID.House_Name;
                case GridCellType.Mansions:
                    return LocalizedStringID.Mansion_Name;
                case GridCellType.SheepFarm:
                    return LocalizedStringID.Sheep_Farm_Name;
                case GridCellType.CattleFarm:
                    return LocalizedStringID.Cattle_Farm_Name;
                case GridCellType.FishingBoat:
                    return LocalizedStringID.Fishing_Boat_Name;
                case GridCellType.Barracks:
                    return LocalizedStringID.Barracks_Name;
                case GridCellType.ArcheryRange:
                    return LocalizedStringID.Archery_Range_Name;
                case GridCellType.Stables:
                    return LocalizedStringID.Stables_Name;
                case GridCellType.KnightsQuarters:
                    return LocalizedStringID.Knights_Quarters_Name;
                case GridCellType.Workshop:
                    return LocalizedStringID.Workshop_Name;
                case GridCellType.Path:
                    return LocalizedStringID.Path_Name;
                case GridCellType.Bridge:
                    return LocalizedStringID.Bridge_Name;
                case GridCellType.TownWall:
                    return LocalizedStringID.Wall_Name;
                case GridCellType.Lowering:
                    return LocalizedStringID.Infopanel_LoweringTerrain;
                case GridCellType.Raising:
                    return LocalizedStringID.Infopanel_RaisingTerrain;
                case GridCellType.Sand:
                    return LocalizedStringID.Sand_Name;
                case GridCellType.Sea:
                    return LocalizedStringID.Sea_Name;
                case GridCellType.Harbour:
                    return LocalizedStringID.Fishing_Boat_Name;
                case GridCellType.Fish:
                    return LocalizedStringID.Fish_Name;
                case GridCellType.NaturalFood:
                    return LocalizedStringID.Deer_Name;
                case GridCellType.NaturalSilver:
                    return LocalizedStringID.TravelingMerchants_Name;
                case GridCellType.NaturalStone:
                    return LocalizedStringID.Boulders_Name;
                case GridCellType.NaturalWood:
                    return LocalizedStringID.DeadWood_Name;
                case GridCellType.HuntingBears:
                    return LocalizedStringID.Bears_Name;
                case GridCellType.HuntingBoars:
                    return LocalizedStringID.Boars_Name;
                case GridCellType.HuntingWolves:
                    return LocalizedStringID.Wolves_Name;
                case GridCellType.GoldDeposit:
                    return LocalizedStringID.GoldDeposit_Name;
                case GridCellType.SilverDeposit:
                    return LocalizedStringID.SilverDeposit_Name;
                case GridCellType.CoalDeposit:
                    return LocalizedStringID.CoalDeposit_Name;
                case GridCellType.StoneDeposit:
                    return LocalizedStringID.StoneDeposit_Name;
                default:
                    break;
            }
            return LocalizedStringID.None;
        }

        public void SetPosition()
        {
            // Only x and z are set here, with y at 0; the level setter adds the height later, so
            // this must run before the first real level arrives.
            Position2D = (HexGrid as ClientHexGrid).Cell2DPosition(X, Y);
            Position = Position2D;
        }

        private void UpdateTransform()
        {
            // Re-places the structure model so it follows a new Height.
            if (Structure != null) ClientStructure.PositionModel();
        }

        /// <summary>
        /// Reads the cell's coordinates, then lets the cell parse the rest of its line. The
        /// instance parser reads this cell's PreviousMobiles entry, so the old entry must stay
        /// until it returns. Afterwards the entry is replaced by a fresh snapshot of the current
        /// mobile, or left removed when the cell has none, so an entry exists exactly when the cell
        /// holds a mobile.
        /// </summary>
        public static ClientGridCell Deserialize(TextReader reader, HexGrid hexGrid, ClientRealmState realmState, out MobileType mobileType)
        {
            int x = int.Parse(ParsingHelpers.ReadWord(reader));
            int y = int.Parse(ParsingHelpers.ReadWord(reader));
            // The cast holds because the grid creates only ClientGridCell instances; the
            // coordinates must lie within the grid.
            ClientGridCell cell = hexGrid.GetCell(x, y) as ClientGridCell;

            bool hadPreviousMobile = ((ClientHexGrid)hexGrid).PreviousMobiles.ContainsKey(cell);

            mobileType = cell.Deserialize(reader, realmState);

            if (hadPreviousMobile)
                ((ClientHexGrid)hexGrid).PreviousMobiles.Remove(cell);

            if (cell.Mobile != null)
                ((ClientHexGrid)hexGrid).PreviousMobiles[cell] = new ClientMobileHistory((ClientMobile)cell.Mobile);

            return cell;
        }

        public bool CanBeRiverTerrain
        {
            get
            {
                bool dummy;
                // Any result other than -1 means a river fits; the straight flag is not needed
                // here.
                return GetRiverDirection(out dummy) != -1;
            }
        }

        /// <summary>
        /// Returns -1 unless the cell has exactly two water or active-dam neighbours at its own
        /// level, and none of the four cells flanking them is an active dam. Opposite river
        /// neighbours give a straight river in the first neighbour's direction. Otherwise, when
        /// Opposite of the first is one step after the second, the result is the opposite of the
        /// second. When it is one step before the second, the result is the opposite of the first.
        /// Every other layout returns -1.
        /// </summary>
        public int GetRiverDirection(out bool straight)
        {
            straight = false;

            int riverNeighbourDirection1;
            int riverNeighbourDirection2;
            int waterCount = GetRiverWaterNeighbours(out riverNeighbourDirection1, out riverNeighbourDirection2);
            if (waterCount != 2)
                return -1;

            // Adding 1 or 5 modulo 6 picks the two directions on either side of a river neighbour;
            // for direction 0 it checks 1 and 5.
            if (Neighbours[(riverNeighbourDirection1 + 1) % 6].IsActiveDam)
                return -1;
            if (Neighbours[(riverNeighbourDirection1 + 5) % 6].IsActiveDam)
                return -1;
            if (Neighbours[(riverNeighbourDirection2 + 1) % 6].IsActiveDam)
                return -1;
            if (Neighbours[(riverNeighbourDirection2 + 5) % 6].IsActiveDam)
                return -1;

            if (HexDirection.Opposite(riverNeighbourDirection1) == riverNeighbourDirection2)
            {
                straight = true;
                return riverNeighbourDirection1;
            }

            if (HexDirection.Opposite(riverNeighbourDirection1) == (riverNeighbourDirection2 + 1) % 6)
                return HexDirection.Opposite(riverNeighbourDirection2);
            else if ((HexDirection.Opposite(riverNeighbourDirection1) + 1) % 6 == riverNeighbourDirection2)
                return HexDirection.Opposite(riverNeighbourDirection1);

            return -1;
        }

        private int GetRiverWaterNeighbours(out int riverNeighbourDirection1, out int riverNeighbourDirection2)
        {
            // Both directions stay -1 when fewer water neighbours are found. When more than two
            // exist, only the first two found are recorded.
            riverNeighbourDirection1 = -1;
            riverNeighbourDirection2 = -1;

            int waterCount = 0;
            for (int i = 0; i < 6; i++)
            {
                var neigh = Neighbours[i];
                // Missing neighbours at the grid edge, and dry cells that aren't active dams, are
                // ignored.
                if (neigh == null || (!neigh.HasWater && !neigh.IsActiveDam))
                    continue;

                // A water neighbour at another level returns 0 at once, which GetRiverDirection
                // treats as no river.
                if (neigh.Level != Level)
                    return 0;

                if (waterCount == 0)
                    riverNeighbourDirection1 = i;
                else if (waterCount == 1)
                    riverNeighbourDirection2 = i;
                waterCount++;
            }
            return waterCount;
        }

        /// <summary>
        /// Maps a water count to a height above the floor in stepped bands. Integer division makes
        /// every five counts above the first add one full level height, and the remainder adds
        /// sixths of a level. Count 8 gives offset 7: one full level plus 2/6, about 1.33 levels. A
        /// count of 1 gives 0, as do zero and negative counts.
        /// </summary>
        private static float GetWaterHeight(int level)
        {
            if (level > 0)
            {
                int offset = (level - 1);
                float jumps = offset / 5 * ClientRealm.TerrainSettings.CellLevelHeight;

                return jumps + (ClientRealm.TerrainSettings.CellLevelHeight * ((offset % 5) / 6f));

            }
            return 0;
        }

        private void SetType(GridCellType newType, ClientRealmState realmState, bool userConstruction = false)
        {
            // Ordinary updates skip when the type is unchanged; user construction rebuilds the
            // structure even for the same type.
            if (!userConstruction)
            {
                if (newType == CellType)
                    return;
            }

            if (ClientStructure != null)
            {
                var old_structure = ClientStructure;

                // The old structure is detached, destroyed and reported before the new type is
                // set, so the realm state sees the destruction before any creation.
                ClientStructure = null;
                old_structure.DestroySelf();

                realmState.OnStructureDestroyed(old_structure);
            }

            CellType = newType;
            // Create may return null; creation is reported only when it doesn't.
            ClientStructure = KingdomsClient.ClientStructure.Create(this, newType, realmState, userConstruction);

            if (ClientStructure != null)
                realmState.OnStructureCreated(ClientStructure);
        }

        /// <summary>
        /// Parses one cell line in a fixed field order: cell type, level, grass level, water
        /// distance, water count, a wetted flag, mobile type and invader id, followed by the
        /// structure's states and then, if a mobile is present, its data. Old values are kept so
        /// that terrain buffers are flagged only for level, water or harbour changes, and the
        /// rendering section is told only when something it draws has changed. Returns the mobile
        /// type in the line, or the current mobile's type when the line is skipped.
        /// </summary>
        private MobileType Deserialize(TextReader inreader, ClientRealmState realmState)
        {
            //do not re-deserialize if nothing has changed
            bool readMobile = ClientMobile != null && ClientHexGrid.PreviousMobiles.ContainsKey(this) && !ClientHexGrid.PreviousMobiles[this].HasBeenSheared == ClientMobile.HasBeenSheared;
            // Because ! binds tighter than ==, readMobile is true when the recorded and current
            // sheared flags differ, so a repeated line is still parsed after shearing changes. A
            // cell with no mobile, or with no recorded history, never forces a re-read.
            string line = inreader.ReadLine();

            //if there is no line, or if the cell hasn't changed while the mobile is identical, skip the rest of the deserialisation
            if (line == null || (m_lastMessage != null && !readMobile && line == m_lastMessage))
            {
                // Skipping leaves every field, the structure and the mobile as they were.
                return ClientMobile != null ? ClientMobile.Type : MobileType.None;
            }

            m_lastMessage = line;

            // The line is parsed from its own StringReader, so the outer reader has already moved
            // past the whole line however many fields are read here.
            TextReader reader = new StringReader(line);

            //keep some state for updating
            bool wasWetland = IsWetLand;

            GridCellType newType = (GridCellType)ParsingHelpers.ReadToken<GridCellType>(reader);
            GridCellType oldType = CellType;
            // The type is applied before the level is read; UpdateTransform below re-places any
            // structure once the new level is in.
            SetType(newType, realmState);

            int oldLevel = Level;
            Level = int.Parse(ParsingHelpers.ReadWord(reader));
            int oldGrassLevel = GrassLevel;
            GrassLevel = int.Parse(ParsingHelpers.ReadWord(reader));
            int oldWaterDistance = WaterDistance;
            WaterDistance = int.Parse(ParsingHelpers.ReadWord(reader));
            int oldWaterCount = WaterCount;
            m_waterCount = int.Parse(ParsingHelpers.ReadWord(reader));
            IsWetted = ParsingHelpers.ReadWord(reader) == "F";
            // Only the mobile type is read here; the mobile's own data follows the structure
            // states further along the line.
            MobileType newMobileType = (MobileType)ParsingHelpers.ReadToken<MobileType>(reader);

            Invader = ulong.Parse(ParsingHelpers.ReadWord(reader));

            // True only when the cell became a harbour or stopped being one; harbour to harbour
            // doesn't count.
            bool harbourChanged = (newType == GridCellType.Harbour || oldType == GridCellType.Harbour) && !(newType == oldType);

            //if the water level, the height of this cell or a harbour has changed, let it's grid section know that an update of the terrain buffers is necessary
            if (oldLevel != Level || oldWaterCount != WaterCount || harbourChanged)
                realmState.AddDirtyTerrainCells(this);

            UpdateTransform();

            //more state for comparing
            bool wasRuined = IsRuined;
            // Ruin state and production rank are captured after the type change but before the
            // structure reads its states, so the comparison below reflects what those states
            // changed.
            int prevRank = ProductionRank;

            if (Structure != null)
                Structure.DeserializeStates(reader);

            // A line with no mobile doesn't remove an existing one here; ClientHexGrid.Deserialize
            // handles that after the whole grid has been read.
            if (newMobileType != MobileType.None)
            {
                SetMobile(newMobileType, realmState, reader);
            }

            //update based on the kept states, the cell should be re-drawn
            if (oldType != CellType || oldLevel != Level || wasWetland != IsWetLand || oldGrassLevel != GrassLevel || oldWaterCount != WaterCount || oldWaterDistance != WaterDistance || wasRuined != IsRuined || prevRank != ProductionRank || Dirty)
            {
                // Dirty alone forces the redraw, even when no tracked value differs.
                RenderingSection.OnCellChanged(this, oldType, prevRank, oldLevel, oldWaterCount, oldGrassLevel, wasWetland, wasRuined, Structure != null);
            }

            return newMobileType;
        }

        /// <summary>
        /// Reconciles the cell's mobile with newType. An existing mobile is destroyed and reported
        /// when the type changes or newType is None. A mobile of the same type is kept and
        /// re-initialised from reader. A new mobile is created when none exists, but with a null
        /// reader nothing is initialised or reported.
        /// </summary>
        public void SetMobile(MobileType newType, ClientRealmState realmState, TextReader reader)
        {
            // Set when a mobile appears or changes type. It triggers the replacement and also
            // decides whether OnMobileCreated fires, so a same-type update is never reported as a
            // new mobile.
            bool test_sound_on_deserialize = (ClientMobile == null && newType != MobileType.None) || (ClientMobile != null && ClientMobile.Type != newType);

            if (ClientMobile != null && test_sound_on_deserialize)
            {
                ClientMobile.DestroySelf();
                realmState.OnMobileDestroyed(ClientMobile);
                ClientMobile = null;
            }

            if (newType == MobileType.None)
            {
                return;
            }

            if (ClientMobile == null)
                ClientMobile = KingdomsClient.ClientMobile.Create(this, newType, realmState);

            if (ClientMobile != null && reader != null)
            {
                // CreateDisplay runs only when Initialise reports success.
                if (ClientMobile.Initialise(reader))
                {
                    ClientMobile.CreateDisplay();
                }

                if (test_sound_on_deserialize)
                {
                    realmState.OnMobileCreated(ClientMobile);
                }
            }
        }
    }
}
