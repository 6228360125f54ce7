/*
 * Builds and drives the client's realm rendering: the constructor fits a section size that divides
 * the hex grid evenly, cuts the grid into RealmRenderingSection blocks tied to regions, and
 * creates the terrain, water, vegetation, town, wetland, wheat, cloud and reflection renderers
 * around one shared TerrainMasterGrid. Per-frame work comes through Update (section rebuilds for
 * open regions) and FrameStep (cloud shadow, terrain, reflections). Season swaps are a two-step
 * protocol: ClearSeason tears down season-specific parts, then ChangeSeason rebuilds them with the
 * new light. Static helpers HeightCorrect and AjustOrientationAtTerrain sample cell heights
 * through the statically stored grid and PhyCell radii, so a renderer must have been constructed
 * first. GetBatchMaterial caches one MaterialBatch per source material name, each holding one copy
 * per section.
 */
using UnityEngine;
using KingdomsRealm;
using System.Collections.Generic;

namespace KingdomsClient
{
    public class RealmWorldRendering
    {
        /// <summary>
        /// A Material subclass used as the cached batch material; it remembers the shader it was
        /// built with and owns one per-section copy in Materials, which GetBatchMaterial fills
        /// before storing the batch.
        /// </summary>
        public class MaterialBatch : Material
        {
            /// <summary>
            /// Keeps the construction shader even after GetBatchMaterial swaps the live shader, so
            /// MaterialAlphaSwap2Pass(false) can restore it.
            /// </summary>
            public readonly Shader Shader;
            /// <summary>
            /// Set only when a hidden 2Pass variant was found for a Cutout shader;
            /// MaterialAlphaSwap2Pass skips batches where it stays null.
            /// </summary>
            public Shader Shader2Pass;
            public Material[] Materials;

            public MaterialBatch(Shader shader)
                : base(shader)
            {
                Shader = shader;
                Shader2Pass = null;
            }

            /// <summary>
            /// Destroys only the per-section copies; the batch material itself is destroyed
            /// separately by ClearBatchMaterials.
            /// </summary>
            public void Destroy()
            {
                foreach (Material batchMat in Materials)
                {
                    Object.Destroy(batchMat);
                }
            }
        }

        /// <summary>
        /// Values are Unity layer indices, so the mask bit for a layer is 1 &lt;&lt; value.
        /// </summary>
        public enum ELayer
        {
            Default = 0,
            Water = 4,
            RealmMap = 9, // Realm mapping layer
            Terrain = 10,
            NoReflection = 11,
            Particles = 12,
            NoView = 13,    //The User can never see this
            Reflection = 14,
            
        }

        /// <summary>
        /// Static lighting values shared by every user of this type; LightSetup overwrites them at
        /// construction and on each ChangeSeason.
        /// </summary>
        public struct LightInfo
        {
            public static Vector3 LightDir;
            public static Color LightColour;
            public static Color AmbientColour;
            public static Color AmbientBaseColour;
        }

        /// <summary>
        /// All fields are static and filled by PhyInit; the squared radii let HeightCorrect compare
        /// against SqrMagnitude without a square root.
        /// </summary>
        private struct PhyCell // Physics cell aproximation, used for raycasting into the terrain.
        {
            public static float InnerRadius;
            public static float OuterRadius;

            public static float InnerRadius2;
            public static float OuterRadius2;

            /// <summary>
            /// Reciprocal of the blend band width (CellTotalWidth minus twice InnerRadius), so
            /// multiplying a distance past the inner radius by it gives the blend fraction.
            /// </summary>
            public static float LenI;
        }

        private CloudShadow m_cloudShadow;

        private readonly int m_sectionSize;
        /// <summary>
        /// Static so the static HeightCorrect and AjustOrientationAtTerrain can reach the grid;
        /// each new instance replaces it.
        /// </summary>
        private static ClientHexGrid ms_hexGrid;
        /// <summary>
        /// Keyed by the source material's name, so two source materials with the same name share
        /// whichever batch was created first.
        /// </summary>
        private readonly Dictionary<string, MaterialBatch> m_batchMaterials = new Dictionary<string, MaterialBatch>();
        /// <summary>
        /// Indexed [sectionX, sectionY]; also iterated directly by UpdateDirtyBatches, independent
        /// of regions.
        /// </summary>
        private readonly RealmRenderingSection[,] m_sections;
        private readonly Transform m_effectsGroup;

        public RealmWorldRendering(Light light, ClientHexGrid hexGrid, Transform effectsGroup)
        {
            // PhyCell must be ready before anything calls HeightCorrect, so it is set up first.
            PhyInit();

            m_effectsGroup = effectsGroup;
            int sectionSize = ClientRealm.RealmSettings.RenderSectionCellCountX;

            // Shrinks the section size until it divides both cell counts; 1 always divides, so the
            // loop ends there at the latest. Example: setting 8 on a 30x20 grid tries 8, 7, 6 and
            // stops at 5, giving 6x4 sections.
            while ((hexGrid.CellCountX % sectionSize != 0) ||
                (hexGrid.CellCountY % sectionSize != 0))
            {
                --sectionSize;
            }
            if (sectionSize != ClientRealm.RealmSettings.RenderSectionCellCountX)
            {
                // Writes the fitted size back so later readers of the setting see the size
                // actually used.
                ClientRealm.RealmSettings.RenderSectionCellCountX = sectionSize;
            }
            Light = light;
            ms_hexGrid = hexGrid;
            m_sectionSize = sectionSize;
            // Fills the static LightInfo before any renderer is created.
            LightSetup(Light);

            // Because the size divides the counts exactly, CeilToInt yields the exact section
            // count and the Min clamps below never cut a section short.
            int sectionsX = Mathf.CeilToInt((float)hexGrid.CellCountX / (float)sectionSize);
            int sectionsY = Mathf.CeilToInt((float)hexGrid.CellCountY / (float)sectionSize);

            // One list reused for every section; ToArray copies it before Clear empties it for the
            // next section.
            List<ClientGridCell> cells = new List<ClientGridCell>();
            m_sections = new RealmRenderingSection[sectionsX, sectionsY];

            TownRenderer = new TownRendering();
            VegetationRenderer = new VegetationRendering(this, hexGrid);

            ClientTerrainSetup tSettings = ClientRealm.TerrainSettings;
            MasterGrid = new TerrainMasterGrid();
            // The master grid is generated before sections and before the terrain, water, wetland,
            // wheat and bank-contour renderers that are given it.
            MasterGrid.GenerateGrid(hexGrid.CellCountX, hexGrid.CellCountY, tSettings.CellBorderSubdivisions + 1,
                tSettings.CellBorderWidth, tSettings.CellTotalWidth, tSettings.CellLevelHeight);

            for (int sectionY = 0; sectionY < sectionsY; sectionY++)
            {
                for (int sectionX = 0; sectionX < sectionsX; sectionX++)
                {
                    int startX = (sectionX * sectionSize);
                    int maxX = Mathf.Min(hexGrid.CellCountX, startX + sectionSize);
                    int startY = (sectionY * sectionSize);
                    int maxY = Mathf.Min(hexGrid.CellCountY, startY + sectionSize);

                    // Collects the section's cells row by row from its lowest corner, then
                    // reverses them, so the section receives them last row first.
                    for (int y = startY; y < maxY; y++)
                        for (int x = startX; x < maxX; x++)
                            cells.Add((ClientGridCell)hexGrid.GetCell(x, y));

                    cells.Reverse();

                    int cellX = sectionX * sectionSize;
                    int cellY = sectionY * sectionSize;
                    // The region is looked up from the section's first corner cell only; a section
                    // spanning regions belongs to that one region.
                    ClientRegion region = hexGrid.RegionGrid.GetRegionFromCellCoordinates(cellX, cellY) as ClientRegion;
                    RealmRenderingSection section = new RealmRenderingSection(sectionX, sectionY, sectionSize, this,
                        cells.ToArray(), region);
                    m_sections[sectionX, sectionY] = section;


                    // A section with no region stays in m_sections but is never reached by
                    // Destroy, ClearSeason, ChangeSeason or Update, which walk regions.
                    if (region != null)
                    {
                        region.RenderSections.Add(section);
                    }

                    cells.Clear();
                }
            }

            TerrainRenderer = new TerrainRendering(this, MasterGrid, m_sectionSize);

            WaterRenderer = new WaterRendering(ms_hexGrid, MasterGrid, m_sectionSize, this, effectsGroup);

            CloudRendering = new CloudRendering(hexGrid, effectsGroup);

            m_cloudShadow = new CloudShadow(ms_hexGrid.ClientRealmState.ClientRealm, m_effectsGroup);

            TerrainBankContourRenderer = new TerrainBankCountourRenderer(this, MasterGrid);

            WetlandRendering = new WetlandRendering(ms_hexGrid, MasterGrid, m_sectionSize, this);

            WheatRendering = new WheatRendering(ms_hexGrid, MasterGrid, m_sectionSize, this);

            SetGlobalShaderVariables();

            if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection)
            {
                // Mask with the bits of both the Reflection and NoView layers; adding works as an
                // OR because the two bits differ.
                int layer = ((1 << LayerMask.NameToLayer("Reflection")) + (1 << LayerMask.NameToLayer("NoView")));
                SurfaceReflectionLevels = new SurfaceReflectionLevels(this, 5, Client.PlatformQualitySettings.WaterReflectionTextureSize, layer);
            }
        }

        public Light Light
        {
            get;
            private set;
        }

        public TownRendering TownRenderer
        {
            get;
            private set;
        }

        public VegetationRendering VegetationRenderer
        {
            get;
            private set;
        }

        public TerrainMasterGrid MasterGrid
        {
            get;
            private set;
        }

        public TerrainRendering TerrainRenderer
        {
            get;
            private set;
        }

        public WaterRendering WaterRenderer
        {
            get;
            private set;
        }

        public WetlandRendering WetlandRendering
        {
            get;
            private set;
        }

        public WheatRendering WheatRendering
        {
            get;
            private set;
        }

        public CloudRendering CloudRendering
        {
            get;
            private set;
        }

        public TerrainBankCountourRenderer TerrainBankContourRenderer
        {
            get;
            private set;
        }

        public ClientHexGrid HexGrid
        {
            get
            {
                return ms_hexGrid;
            }
        }

        public SurfaceReflectionLevels SurfaceReflectionLevels
        {
            get;
            private set;
        }

        /// <summary>
        /// Full teardown: sections through their regions, every sub-renderer, then the cached batch
        /// materials. MasterGrid and TerrainRenderer are only dropped, with no Destroy call on
        /// them.
        /// </summary>
        public void Destroy()
        {
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                foreach (RealmRenderingSection section in region.RenderSections)
                {
                    section.Destroy();
                }
            }

            TownRenderer.Destroy();
            TownRenderer = null;

            VegetationRenderer.Destroy();
            VegetationRenderer = null;

            WetlandRendering.Destroy();
            WetlandRendering = null;

            WheatRendering.Destroy();
            WheatRendering = null;

            TerrainBankContourRenderer.Destroy();
            TerrainBankContourRenderer = null;

            MasterGrid = null;
            TerrainRenderer = null;

            WaterRenderer.Destroy();
            WaterRenderer = null;

            CloudRendering.Destroy();
            CloudRendering = null;

            if (m_cloudShadow != null)
            {
                m_cloudShadow.Destroy();
                m_cloudShadow = null;
            }

            if (SurfaceReflectionLevels != null && Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection)
            {
                SurfaceReflectionLevels.Destroy();
                SurfaceReflectionLevels = null;
            }

            ClearBatchMaterials();
        }

        /// <summary>
        /// First half of a season swap. Sections are cleared rather than destroyed, and MasterGrid,
        /// TerrainRenderer and CloudRendering are kept; water, wetland and wheat are destroyed but
        /// their references kept for reuse. Until ChangeSeason runs, TownRenderer,
        /// VegetationRenderer and the cloud shadow are null, so FrameStep would throw on the
        /// missing cloud shadow.
        /// </summary>
        public void ClearSeason()
        {
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                foreach (RealmRenderingSection section in region.RenderSections)
                {
                    section.Clear();
                }
            }

            TownRenderer.Destroy();
            TownRenderer = null;

            VegetationRenderer.Destroy();
            VegetationRenderer = null;

            TerrainBankContourRenderer = null;

            if (m_cloudShadow != null)
            {
                m_cloudShadow.Destroy();
                m_cloudShadow = null;
            }

            WaterRenderer.Destroy();

            WetlandRendering.Destroy();

            WheatRendering.Destroy();

            // Empties the cache so the next GetBatchMaterial call rebuilds batches for the new
            // season, with their queue offsets starting again from zero.
            ClearBatchMaterials();
        }

        /// <summary>
        /// Second half of a season swap: refreshes LightInfo from the new light, then recreates the
        /// parts ClearSeason removed and asks sections and the terrain to switch over.
        /// </summary>
        public void ChangeSeason(Light light)
        {
            Light = light;

            LightSetup(Light);

            TownRenderer = new TownRendering();
            VegetationRenderer = new VegetationRendering(this, ms_hexGrid);
            TerrainBankContourRenderer = new TerrainBankCountourRenderer(this, MasterGrid);
            m_cloudShadow = new CloudShadow(ms_hexGrid.ClientRealmState.ClientRealm, m_effectsGroup);

            CloudRendering.SeasonChange();

            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                foreach (RealmRenderingSection section in region.RenderSections)
                {
                    // Runs after the new vegetation and town renderers exist, since sections are
                    // rebuilt against this instance's current renderers.
                    section.ChangeBatchers();
                }
            }

            TerrainRenderer.ChangeSeason();
        }

        /// <summary>
        /// No bounds check; coordinates outside the section grid throw IndexOutOfRangeException.
        /// </summary>
        public RealmRenderingSection GetSection(int x, int y)
        {
            return m_sections[x, y];
        }

        /// <summary>
        /// Walks every section, including ones in closed or no region, and rebuilds only those
        /// flagged dirty.
        /// </summary>
        public void UpdateDirtyBatches()
        {
            foreach (RealmRenderingSection section in m_sections)
            {
                if (section.DirtyBatches)
                {
                    section.Update(RealmRenderingSection.UpdateType.Other);
                }
            }
        }

        /// <summary>
        /// Both radii are enlarged by 10 percent so the flat centre and the neighbour reach are
        /// slightly wider than the cell's nominal radii.
        /// </summary>
        private static void PhyInit() // Initialized the Physic cell aproximation for the climb raycasting
        {
            PhyCell.InnerRadius = ClientRealm.TerrainSettings.CellInnerRadius * 1.1f;
            PhyCell.OuterRadius = ClientRealm.TerrainSettings.CellRadius * 1.1f;

            PhyCell.InnerRadius2 = PhyCell.InnerRadius * PhyCell.InnerRadius;
            PhyCell.OuterRadius2 = PhyCell.OuterRadius * PhyCell.OuterRadius;

            PhyCell.LenI = 1 / (ClientRealm.TerrainSettings.CellTotalWidth - PhyCell.InnerRadius * 2);
        }

        /// <summary>
        /// Returns false and leaves position unchanged when no cell lies under it. Inside the inner
        /// radius the point takes the flat cell height; otherwise each neighbour of different
        /// height whose centre is within the outer radius pulls the height toward its own.
        /// </summary>
        public static bool HeightCorrect(ref Vector3 position) // Height correct a point using the height map
        {
            ClientGridCell cell = ms_hexGrid.GetCell(position);
            if (cell == null)
                return false;

            Vector2 PCPos2d = new Vector2(position.x, position.z);
            Vector2 cellPos2d = new Vector2(cell.Position.x, cell.Position.z);
            Vector2 PCToCenter = PCPos2d - cellPos2d;

            if (Vector2.SqrMagnitude(PCToCenter) < PhyCell.InnerRadius2)
            {
                position.y = cell.Height;
            }
            else
            {
                float PCheigth = cell.Height;
                foreach (ClientGridCell neighCell in cell.Neighbours)
                {
                    if (PCheigth != neighCell.Height) // does not make sense to interpolate if heights are the same
                    {
                        Vector2 cellNeighPos2d = new Vector2(neighCell.Position.x, neighCell.Position.z);

                        if (Vector2.SqrMagnitude(PCPos2d - cellNeighPos2d) < PhyCell.OuterRadius2)
                        {
                            // Projects the offset from the cell centre onto the direction of the
                            // neighbour, so only movement toward that neighbour counts.
                            float scalarProduct = Vector2.Dot((cellNeighPos2d - cellPos2d).normalized, PCToCenter);
                            if (scalarProduct < PhyCell.InnerRadius)
                                continue;

                            // Example: InnerRadius 4 and CellTotalWidth 10 give LenI 0.5; a
                            // projection of 5 gives a fraction of 0.5, so heights 0 and 2 blend to
                            // 1.
                            float sdFromBorder = (scalarProduct - PhyCell.InnerRadius) * PhyCell.LenI;

                            // Blends from the running value, so each later neighbour mixes into
                            // the result of earlier ones rather than into the bare cell height.
                            PCheigth = PCheigth * (1f - sdFromBorder) + neighCell.Height * sdFromBorder;
                        }
                    }
                }

                position.y = PCheigth;
            }

            return true;
        }

        /// <summary>
        /// Probes the terrain one unit along +x, -x, +z and -z and turns each probe's slope into an
        /// angle in radians. Half of each angle is added or subtracted according to whether the
        /// probe is above or below position, so the two halves on one axis combine into the tilt
        /// about it.
        /// </summary>
        public static Vector2 AjustOrientationAtTerrain(ref Vector3 position) //Compute the orientation of a point on the terrain using the heigth map 
        {
            Vector3 aux;
            // rotation.x collects the slope along x and rotation.y the slope along z. A probe that
            // lands off the grid keeps position's height, its cosine is 1, and it adds 0.
            Vector2 rotation = Vector2.zero;

            // dir x

            aux = position + new Vector3(1, 0, 0);
            HeightCorrect(ref aux);
            // Dot of the unit probe direction with the axis is the cosine of the slope angle.
            // Example: a probe 1 unit higher gives 0.707 and Acos gives pi/4, so half, pi/8, is
            // added; a matching drop on -x adds another pi/8, for pi/4 in total.
            float scalarProdX1 = Vector3.Dot((aux - position).normalized, new Vector3(1, 0, 0));
            if (aux.y > position.y)
                rotation.x += Mathf.Acos(scalarProdX1) * 0.5f;
            else
                rotation.x -= Mathf.Acos(scalarProdX1) * 0.5f;

            float auxAngleXp = scalarProdX1;

            aux = position + new Vector3(-1, 0, 0);
            HeightCorrect(ref aux);
            float scalarProdX2 = Vector3.Dot((aux - position).normalized, new Vector3(-1, 0, 0));
            if (aux.y < position.y)
                rotation.x += Mathf.Acos(scalarProdX2) * 0.5f;
            else
                rotation.x -= Mathf.Acos(scalarProdX2) * 0.5f;

            float auxAngleXn = scalarProdX2;

            // dir z
            aux = position + new Vector3(0, 0, 1);
            HeightCorrect(ref aux);
            float scalarProdZ1 = Vector3.Dot((aux - position).normalized, new Vector3(0, 0, 1));
            if (aux.y < position.y)
                rotation.y += Mathf.Acos(scalarProdZ1) * 0.5f;
            else
                rotation.y -= Mathf.Acos(scalarProdZ1) * 0.5f;

            float auxAngleZp = scalarProdZ1;

            aux = position + new Vector3(0, 0, -1);
            HeightCorrect(ref aux);
            float scalarProdZ2 = Vector3.Dot((aux - position).normalized, new Vector3(0, 0, -1));
            if (aux.y > position.y)
                rotation.y += Mathf.Acos(scalarProdZ2) * 0.5f;
            else
                rotation.y -= Mathf.Acos(scalarProdZ2) * 0.5f;

            float auxAngleZn = scalarProdZ2;

            // When the two sides of an axis have different slopes, the point is lowered by 0.5;
            // with both axes uneven it drops by 1.
            if (Mathf.Abs(Mathf.Abs(auxAngleXp) - Mathf.Abs(auxAngleXn)) > 0.01f) // this check is if in the X axe there is a differente amount of steam the angle, 
                position.y -= 0.5f;                                 // this way the objects will have the feet more in contact witht the terrain 

            if (Mathf.Abs(Mathf.Abs(auxAngleZp) - Mathf.Abs(auxAngleZn)) > 0.01f)// this check is if in the Z axe there is a differente amount of steam the angle. 
                position.y -= 0.5f;                                 // this way the objects will have the feet more in contact witht the terrain 

            return rotation;
        }

        /// <summary>
        /// Per-frame section rebuilds, limited to open regions.
        /// </summary>
        public void Update()
        {
            WaterRenderer.Update();

            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                // A region whose open state changed since the last call marks water dirty for each
                // of its cells, and PrevOpen is updated so this happens once per change.
                if (region.PrevOpen != region.IsOpen)
                {
                    region.PrevOpen = region.IsOpen;

                    foreach (KingdomsRealm.GridCell cell in region.Cells)
                    {
                        ((ClientGridCell)cell).RenderingSection.SetWaterDirty(cell);
                    }
                }
            }

            // Every open section runs its terrain and water updates in this loop before any
            // section runs its Other update in the next one.
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                if (region.IsOpen)
                {
                    foreach (RealmRenderingSection section in region.RenderSections)
                    {
                        section.Update(RealmRenderingSection.UpdateType.Terrain);
                        section.Update(RealmRenderingSection.UpdateType.Water);
                    }
                }
            }

            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                if (region.IsOpen)
                {
                    foreach (RealmRenderingSection section in region.RenderSections)
                    {
                        section.Update(RealmRenderingSection.UpdateType.Other);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the cloud shadow without a null check, so it must not run between ClearSeason and
        /// ChangeSeason.
        /// </summary>
        public void FrameStep()
        {
            m_cloudShadow.FrameSteap();

            TerrainRenderer.FrameStep();

            if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection &&
                SurfaceReflectionLevels != null)
            {
                // Reflections are marked dirty every frame, not only when something changes.
                SurfaceReflectionLevels.DirtyAll();
            }
        }

        /// <summary>
        /// Builds one info per model with a single submodel from the model's own MeshRenderer and
        /// MeshFilter; children are ignored and the mesh is passed by reference, not copied into
        /// vertex arrays.
        /// </summary>
        public BatchModelInfo[] CreateModelInfos(GameObject[] models)
        {
            BatchModelInfo[] batchModelInfos = new BatchModelInfo[models.Length];
            for (int i = 0; i < batchModelInfos.Length; ++i)
            {
                batchModelInfos[i] = new BatchModelInfo()
                {
                    Submodels = new List<BatchSubmodelInfo>()
                };

                GameObject model = models[i];
                MeshRenderer renderer = model.GetComponent<MeshRenderer>();

                Material batchMat = GetBatchMaterial(renderer.sharedMaterial);
                // Any shader whose name contains "Unlit" is treated as unlit; all others get
                // diffuse lighting.
                BatchSubmodelInfo.LightingType lighting = (batchMat.shader.name.Contains("Unlit")) ? BatchSubmodelInfo.LightingType.Unlit : BatchSubmodelInfo.LightingType.Diffuse;

                batchModelInfos[i].Submodels.Add(new BatchSubmodelInfo
                {
                    BatchMaterial = batchMat,
                    BatchName = batchMat.name,
                    Scale = model.transform.localScale,
                    Euler = model.transform.eulerAngles,
                    Lighting = lighting,
                    Mesh = model.GetComponent<MeshFilter>().sharedMesh
                });
            }

            return batchModelInfos;
        }

        void LightSetup(Light light)
        {
            // Negated forward so LightDir points from the surface toward the light.
            LightInfo.LightDir = -light.transform.forward;
            // Intensity is folded into the colour so users need only one value.
            LightInfo.LightColour = light.color * light.intensity;
            LightInfo.AmbientColour = RenderSettings.ambientLight;
            // A grey colour with every channel set to the ambient colour's alpha.
            LightInfo.AmbientBaseColour = new Color(LightInfo.AmbientColour.a,
                                                    LightInfo.AmbientColour.a,
                                                    LightInfo.AmbientColour.a,
                                                    LightInfo.AmbientColour.a);
        }

        /// <summary>
        /// Walks master and all its children depth-first, parent before children, adding submodels
        /// to one shared info. The top level is placed at zero offset and children at their world
        /// positions.
        /// </summary>
        void CreateModelInfo(BatchModelInfo info, GameObject master, bool topLevel)
        {

            if (master.GetComponent<MeshFilter>() != null)
            {
                Mesh mesh = master.GetComponent<MeshFilter>().sharedMesh;
                MeshRenderer renderer = master.GetComponent<MeshRenderer>();

                if (renderer.sharedMaterials.Length == 1)
                {
                    Material material = renderer.sharedMaterials[0];

                    // Unity's bool conversion on a Material is false for null and for destroyed
                    // objects, so those are skipped.
                    if (material)
                    {
                        BatchSubmodelInfo.LightingType lighting = BatchSubmodelInfo.LightingType.Diffuse;
                        if (material.shader.name.Contains("Unlit"))
                        {
                            lighting = BatchSubmodelInfo.LightingType.Unlit;
                        }

                        Material batchMaterial = GetBatchMaterial(material);

                        // Copies the mesh data into arrays, so the info no longer depends on the
                        // mesh afterwards.
                        info.Submodels.Add(new BatchSubmodelInfo
                        {
                            BatchMaterial = batchMaterial,
                            BatchName = batchMaterial.name,
                            VertexPositions = mesh.vertices,
                            VertexNormals = mesh.normals,
                            VertexColours = mesh.colors,
                            VertexUVs = mesh.uv,
                            Triangles = mesh.triangles,
                            Scale = master.transform.localScale,
                            Euler = master.transform.eulerAngles,
                            Offset = (topLevel) ? Vector3.zero : master.transform.position,
                            Lighting = lighting,
                            MainColour = (material.HasProperty("_Color")) ? material.GetColor("_Color") : Color.white
                        });
                    }
                }
                else
                {
                    // A mesh can have sub-meshes, each one with its own material
                    // A batch contains only one mesh (which must only contain one sub-mesh maximum)
                    // So we must break up the mesh if we want to batch it.

                    Vector3[] vertices = mesh.vertices;
                    Vector3[] normals = mesh.normals;
                    Vector2[] uvs = mesh.uv;
                    Vector4[] tangents = mesh.tangents;

                    // Each material index pairs with the submesh of the same index, so a renderer
                    // with three materials produces three submodels.
                    for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                    {
                        Material material = renderer.sharedMaterials[i];

                        int[] triangles = mesh.GetTriangles(i);
                        // Maps old vertex indices to compact new ones in first-use order. Example:
                        // submesh triangles 5, 7, 5 become 0, 1, 0, with vertices 5 and 7 copied
                        // once.
                        Dictionary<int, int> vertexTable = new Dictionary<int, int>();
                        List<Vector3> verticesList = new List<Vector3>();
                        List<Vector3> normalsList = new List<Vector3>();
                        List<Vector4> tangentsList = new List<Vector4>();
                        List<Color> colorsList = new List<Color>();
                        List<Vector2> uvsList = new List<Vector2>();
                        int[] subTris = new int[triangles.Length];

                        for (int j = 0; j < triangles.Length; ++j)
                        {
                            int index = triangles[j];
                            if (!vertexTable.ContainsKey(index))
                            {
                                vertexTable.Add(index, verticesList.Count);
                                verticesList.Add(vertices[index]);
                                normalsList.Add(normals[index]);
                                uvsList.Add(uvs[index]);
                                tangentsList.Add(tangents[index]);
                            }

                            subTris[j] = vertexTable[index];
                        }

                        BatchSubmodelInfo.LightingType lighting = BatchSubmodelInfo.LightingType.Diffuse;
                        if (material.shader.name.Contains("Unlit"))
                        {
                            lighting = BatchSubmodelInfo.LightingType.Unlit;
                        }

                        // Vertex colours stay empty here, and no Euler is set, unlike the
                        // single-material branch.
                        info.Submodels.Add(new BatchSubmodelInfo
                        {
                            BatchMaterial = GetBatchMaterial(material),
                            VertexPositions = verticesList.ToArray(),
                            VertexNormals = normalsList.ToArray(),
                            VertexColours = colorsList.ToArray(),
                            VertexUVs = uvsList.ToArray(),
                            Triangles = subTris,
                            Scale = master.transform.localScale,
                            Offset = (topLevel) ? Vector3.zero : master.transform.position,
                            Lighting = lighting,
                            MainColour = (material.HasProperty("_Color")) ? material.GetColor("_Color") : Color.white
                        });
                    }
                }
            }

            // Parent objects are found first, then children.
            if (master.transform != null)
            {
                foreach (Transform slaveTransform in master.transform)
                {
                    CreateModelInfo(info, slaveTransform.gameObject, false);
                }
            }
        }

        /// <summary>
        /// Returns the cached batch for the material's name or creates one: copies the main
        /// texture, names it after that texture (or "batch"), picks a shader variant for the
        /// quality settings, and makes one material per section.
        /// </summary>
        Material GetBatchMaterial(Material material)
        {
            // if batch exist, use it
            if (m_batchMaterials.ContainsKey(material.name))
            {
                return m_batchMaterials[material.name];
            }
            else
            {
                // You should create one batch material for each material involved in the existing mesh models.

                // batch material
                MaterialBatch batchMaterial = new MaterialBatch(material.shader);
                batchMaterial.mainTexture = material.mainTexture;

                if (material.mainTexture != null)
                {
                    batchMaterial.name = material.mainTexture.name;
                }
                else
                {
                    batchMaterial.name = "batch";
                }

                batchMaterial.SetColor("_Color", Color.grey);

                // Atlas textures get a negative mip bias, which sharpens sampling; the bias is set
                // on the shared texture asset.
                if (batchMaterial.name.Contains("Atlas") == true && batchMaterial.GetTexture("_MainTex"))
                {
                    batchMaterial.GetTexture("_MainTex").mipMapBias = -0.5f;
                }

                if (Client.PlatformQualitySettings.HighQuality)
                {
                    // Two-pass alpha is on: a shader named like "Nature/LeafCutout" is replaced by
                    // "Hidden/Nature/Leaf2Pass" if that shader exists, and remembered as
                    // Shader2Pass.
                    if (Client.PlatformQualitySettings.Alpha2Passes)
                    {
                        string shadername = material.shader.name;
                        if (shadername.Length >= 6 && shadername.Substring(shadername.Length - 6, 6) == "Cutout")
                        {
                            shadername = shadername.Substring(0, shadername.Length - 6);

                            Shader mshader = Shader.Find("Hidden/" + shadername + "2Pass");

                            if (mshader != null)
                            {
                                batchMaterial.shader = mshader;
                                batchMaterial.Shader2Pass = mshader;

                                batchMaterial.SetFloat("_Cutoff", 0.5f);
                            }
                        }
                        else if (shadername.Length >= 5 && shadername.Substring(shadername.Length - 5, 5) == "2Pass")
                        {
                            batchMaterial.SetFloat("_Cutoff", 0.5f);
                        }
                    }
                    else
                    {
                        // Two-pass alpha is off: a shader ending in "2Pass" is replaced by the
                        // same name ending in "Cutout" if that exists; Shader2Pass stays null
                        // here.
                        string shadername = material.shader.name;
                        if (shadername.Length >= 5 && shadername.Substring(shadername.Length - 5, 5) == "2Pass")
                        {
                            shadername = shadername.Substring(0, shadername.Length - 5);

                            Shader mshader = Shader.Find(shadername + "Cutout");

                            if (mshader != null)
                            {
                                batchMaterial.shader = mshader;

                                batchMaterial.SetFloat("_Cutoff", 0.5f);
                            }
                        }
                        else if (shadername.Length >= 6 && shadername.Substring(shadername.Length - 6, 6) == "Cutout")
                        {
                            batchMaterial.SetFloat("_Cutoff", 0.5f);
                        }
                    }
                }

                // If the static attribute is present, the vegetation should have no wind motion
                if (material.name.Contains("static") || material.name.Contains("Static"))
                {
                    // The suffix goes on the batch name only, after the per-section copies' names
                    // were taken from the texture.
                    batchMaterial.name += "_Static";
                }

                // Gives each batch its own block of offsets. Example: with 4 sections the third
                // batch created gets index 8, so its copies are offset 8 through 11 in name and
                // render queue.
                int index = m_batchMaterials.Count * m_sections.Length;
                batchMaterial.Materials = new Material[m_sections.Length];
                for (int i = 0; i < m_sections.Length; ++i)
                {
                    // one material for each section.
                    batchMaterial.Materials[i] = new Material(batchMaterial.shader);
                    batchMaterial.Materials[i].mainTexture = material.mainTexture;
                    if (material.mainTexture != null)
                    {
                        batchMaterial.Materials[i].name = material.mainTexture.name;
                    }
                    else
                    {
                        batchMaterial.Materials[i].name = "batch";
                    }
                    batchMaterial.Materials[i].SetColor("_Color", Color.grey);

                    // Shaders with "Rocks" in the name keep their default name and queue. Wheat
                    // copies are offset only by section index, so wheat batches share offsets 0 to
                    // count-1.
                    if (!batchMaterial.Materials[i].shader.name.Contains("Rocks"))
                    {
                        if (!batchMaterial.Materials[i].name.Contains("wheat"))
                        {
                            batchMaterial.Materials[i].name += (i + index);
                            batchMaterial.Materials[i].renderQueue += (i + index);
                        }
                        else
                        {
                            batchMaterial.Materials[i].name += i;
                            batchMaterial.Materials[i].renderQueue += i;
                        }
                    }
                }

                // Stored under the source material's name, not the batch name, which may differ or
                // carry the _Static suffix.
                m_batchMaterials.Add(material.name, batchMaterial);

                return batchMaterial;
            }
        }

        /// <summary>
        /// Destroys each batch's per-section copies and then the batch itself before emptying the
        /// cache.
        /// </summary>
        void ClearBatchMaterials()
        {
            foreach (KeyValuePair<string, MaterialBatch> batch in m_batchMaterials)
            {
                batch.Value.Destroy();
                Object.Destroy(batch.Value);
            }
            m_batchMaterials.Clear();
        }

        /// <summary>
        /// Does nothing unless two-pass alpha is enabled, and touches only batches that found a
        /// 2Pass shader. Enabling sets cutoff 0.8 on the 2Pass shader; disabling restores the
        /// original shader with cutoff 0.5.
        /// </summary>
        public void MaterialAlphaSwap2Pass(bool enable)
        {
            if (Client.PlatformQualitySettings.Alpha2Passes)
            {
                if (enable)
                {
                    foreach (KeyValuePair<string, MaterialBatch> index in m_batchMaterials)
                    {
                        if (index.Value.Shader2Pass != null)
                        {
                            index.Value.shader = index.Value.Shader2Pass;
                            index.Value.SetFloat("_Cutoff", 0.8f);
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, MaterialBatch> batch in m_batchMaterials)
                    {
                        if (batch.Value.Shader2Pass != null)
                        {
                            batch.Value.shader = batch.Value.Shader;
                            batch.Value.SetFloat("_Cutoff", 0.5f);
                        }
                    }
                }
            }
        }

        public void OnCellLocksUpdated()
        {
            VegetationRenderer.OnCellLocksUpdated();
        }

        /// <summary>
        /// Sets global shader values read by every shader; the macro scale is divided by 1000, so a
        /// setting of 500 reaches shaders as 0.5.
        /// </summary>
        private static void SetGlobalShaderVariables()
        {
            Shader.SetGlobalFloat("_WindStrength", ClientRealm.WindSettings.WindStrength);
            Shader.SetGlobalFloat("_WindVelocity", ClientRealm.WindSettings.WindVelocity);
            Shader.SetGlobalFloat("_WindMacroScale", ClientRealm.WindSettings.WindMacroScale / 1000);
            Shader.SetGlobalFloat("_WindMicroScale", ClientRealm.WindSettings.WindMicroScale);
        }
    }
}
