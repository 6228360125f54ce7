/*
 * Maintains the rendered content of one square block of hex-grid cells: a terrain mesh, batched
 * model geometry, and the water, wetland and wheat layers drawn by the shared renderers.
 * OnCellChanged compares a cell's old and new state, registers the cell with the water, wetland
 * and wheat renderers, and sets dirty flags on this section and on the sections of neighbouring
 * cells. The flags are consumed later, either by Update(UpdateType) in one call or by the split
 * sequences UpdateTerrain then UpdateTerrainMesh, and UpdateBatchesBegin, UpdateBatches,
 * UpdateBatchesFinish. Model geometry arrives through the AddModelsToBatch overloads, which group
 * submodels into GeometryBatcher instances keyed by batch name. Clear and ChangeBatchers tear down
 * and rebuild the structures and batches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
   public class RealmRenderingSection
   {
      /// <summary>
      /// Selects which layers a call to Update rebuilds: Terrain rebuilds only the terrain mesh,
      /// Water rebuilds water, structure reflections and wetland, and Other rebuilds wheat and the
      /// model batches.
      /// </summary>
      public enum UpdateType
      {
         Terrain,
         Water,
         Other
      }

      public readonly ClientRegion ParentRegion;
      readonly int m_x;
      readonly int m_y;
      readonly int m_sectionSize;
      /// <summary>
      /// Cells owned by this section; the constructor points each cell's RenderingSection back
      /// here, and that is how the neighbour-marking methods reach other sections.
      /// </summary>
      readonly ClientGridCell[] m_cells;
      readonly RealmWorldRendering m_realmRendering;
      /// <summary>
      /// Section index counted from the top row down. For a 100 x 70 cell grid with sectionSize 16
      /// there are 7 x 5 sections, so section (2, 1) gets (5 - 1 - 1) * 7 + 2 = 23. Passed to every
      /// non-reflection batcher.
      /// </summary>
      readonly int m_queueAlpha;
      Color[] m_colors;
      Vector4[] m_tangents;
      /// <summary>
      /// Dirty flags, one per layer. Setters in this class mark neighbouring sections as well,
      /// because a cell's look depends on the cells around it.
      /// </summary>
      bool m_dirtyBatches = true;
      bool m_dirtyTerrain = true;
      bool m_dirtyWater = true;
      bool m_dirtyWet = true;
      /// <summary>
      /// Starts false unlike the other flags, so wheat is rebuilt only after a cell sets it or
      /// Clear runs.
      /// </summary>
      bool m_dirtyWheat;
      #region Temporaries
      /// <summary>
      /// Buffers shared by UpdateTerrain and UpdateTerrainMesh: the first call fills them and the
      /// second uploads them, so nothing else may touch them between those two calls.
      /// </summary>
      readonly List<int> m_indices         = new List<int>();
      readonly List<Vector3> m_vertices    = new List<Vector3>();
      readonly List<Vector3> m_normals     = new List<Vector3>();
      readonly List<Vector2> m_atlasCoordinates1 = new List<Vector2>();
      readonly List<Vector2> m_atlasCoordinates2 = new List<Vector2>();
      readonly List<Vector2> m_atlasCoordinates3 = new List<Vector2>();
      GameObject m_terrainGameObject;
      /// <summary>
      /// Batchers for normal geometry and for reflection geometry, keyed by BatchName; each is
      /// created on first use by AddModelsToBatch or AddModelsToReflectionBatch.
      /// </summary>
      readonly Dictionary<string, GeometryBatcher> m_batchers = new Dictionary<string, GeometryBatcher>();
      readonly Dictionary<string, GeometryBatcher> m_reflectionBatchers = new Dictionary<string, GeometryBatcher>();
      #endregion

      public Transform GroupNode { get; private set; }

      /// <summary>
      /// x and y are section indices, not cell coordinates; cell coordinates are x * sectionSize
      /// and y * sectionSize. The parent region's GameObject must already exist, because the group
      /// node is parented to it.
      /// </summary>
      public RealmRenderingSection(int x, int y, int sectionSize, RealmWorldRendering realmRendering, ClientGridCell[] cells, ClientRegion parentRegion)
      {
         m_x              = x;
         m_y              = y;
         m_sectionSize    = sectionSize;
         m_cells          = cells;
         ParentRegion     = parentRegion;
         GroupNode        = new GameObject("Section " + x + " " + y).transform;
         GroupNode.parent = parentRegion.GameObject.transform;
         m_realmRendering = realmRendering;

         int sectionsCountX = Mathf.CeilToInt((float)m_realmRendering.HexGrid.CellCountX / sectionSize);
         int sectionsCountY = Mathf.CeilToInt((float)m_realmRendering.HexGrid.CellCountY / sectionSize);
         m_queueAlpha = (sectionsCountY - 1 - y) * sectionsCountX + x;

         // The terrain object is created before the cells are linked back, so m_terrainGameObject
         // is set before any other method can reach this section through a cell.
         CreateTerrain();

         foreach (ClientGridCell clientGridCell in cells)
            clientGridCell.RenderingSection = this;
      }

      /// <summary>
      /// Frees the terrain mesh and its GameObject, then runs Clear to empty the batchers and
      /// remove the cell structures.
      /// </summary>
      public void Destroy()
      {
         MeshFilter meshFilter =  m_terrainGameObject.GetComponent<MeshFilter>();
         if (meshFilter != null)
         {
            if (meshFilter.sharedMesh != null)
            {
               UnityEngine.Object.Destroy(meshFilter.sharedMesh);
               meshFilter.sharedMesh = null;
            }
            
            if (meshFilter.mesh != null)
            {
               UnityEngine.Object.Destroy(meshFilter.mesh);
               meshFilter.mesh = null;
            }
         }

         UnityEngine.Object.Destroy(m_terrainGameObject);
         Clear();
      }

      /// <summary>
      /// Drops all batched geometry and both batcher maps, destroys the structures of cells that
      /// are not hard locked, and marks every layer dirty. The terrain material is removed;
      /// ChangeBatchers puts it back.
      /// </summary>
      public void Clear()
      {
         foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_batchers)
         {
            GeometryBatcher batcher = keyPair.Value;
            batcher.ClearBatchedModels();
         }

         m_batchers.Clear();

         foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_reflectionBatchers)
         {
            GeometryBatcher batcher = keyPair.Value;
            batcher.ClearBatchedModels();
         }

         m_reflectionBatchers.Clear();

         // Hard-locked cells are skipped here and in every other per-cell loop in this class.
         foreach (ClientGridCell clientGridCell in m_cells)
         {
            if (clientGridCell.LockType != KingdomsRealm.GridCellLockingType.HardLocked)
            {
               if (clientGridCell.ClientStructure != null)
               {
                  clientGridCell.ClientStructure.DestroySelf();
               }
            }
         }

         m_dirtyTerrain = true;
         m_dirtyWater = true;
         m_dirtyBatches = true;
         m_dirtyWet = true;
         m_dirtyWheat = true;
         MeshRenderer meshRenderer = m_terrainGameObject.GetComponent<MeshRenderer>();
         meshRenderer.material = null;
      }

      /// <summary>
      /// Reverses Clear: restores the terrain material, recreates structure displays and re-adds
      /// every unlocked cell's models, then finalises the batchers. It leaves m_dirtyBatches as it
      /// is, so a later batch update still rebuilds again.
      /// </summary>
      public void ChangeBatchers()
      {
         MeshRenderer meshRenderer = m_terrainGameObject.GetComponent<MeshRenderer>();
         meshRenderer.material = ClientRealm.TerrainMaterialSettings.TerrainMaterial;
         foreach (ClientGridCell clientGridCell in m_cells)
         {
            if (clientGridCell.LockType != KingdomsRealm.GridCellLockingType.HardLocked)
            {
               if (clientGridCell.ClientStructure != null)
               {
                  clientGridCell.ClientStructure.CreateDisplay();
               }
               
               UpdateCellBatches( clientGridCell );
            }
         }
         // Runs after all cells are batched, because FinishBatching turns the models collected so
         // far into geometry.
         foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_batchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.FinishBatching();
            }

        foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_reflectionBatchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.FinishBatching();
            }

      }

      /// <summary>
      /// First of two terrain steps: fills the shared buffers and the colour and tangent arrays for
      /// the cell block starting at (m_x * m_sectionSize, m_y * m_sectionSize). It leaves the flag
      /// set so that UpdateTerrainMesh, which must follow, still runs.
      /// </summary>
      public void UpdateTerrain()
      {
         if (m_dirtyTerrain)
         {
            m_realmRendering.TerrainRenderer.UpdateTerrainSectionSafeThreading( m_indices, m_vertices, m_normals, m_atlasCoordinates1, m_atlasCoordinates2, m_atlasCoordinates3, out m_colors, out m_tangents, m_x * m_sectionSize, m_y * m_sectionSize );
         }
      }

      /// <summary>
      /// Second terrain step: writes the buffers filled by UpdateTerrain into the terrain object's
      /// mesh and clears the terrain flag.
      /// </summary>
      public void UpdateTerrainMesh()
      {
         if ( m_dirtyTerrain )
         {
            m_realmRendering.TerrainRenderer.UpdateTerrainSectionToMesh( m_terrainGameObject, m_indices, m_vertices, m_normals, m_atlasCoordinates1, m_atlasCoordinates2, m_atlasCoordinates3, m_colors, m_tangents );
            m_dirtyTerrain = false;
         }
      }

      /// <summary>
      /// Start of the three-step batch rebuild: empties every batcher while leaving them in the
      /// maps, so the cells can refill them in UpdateBatches.
      /// </summary>
      public void UpdateBatchesBegin()
      {
         if (m_dirtyBatches)
         {
            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_batchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.ClearBatchedModels();
            }

            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_reflectionBatchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.ClearBatchedModels();
            }
         }         
      }

      /// <summary>
      /// Middle step: re-adds the models of each unlocked cell to the emptied batchers. The flag
      /// stays set until UpdateBatchesFinish.
      /// </summary>
      public void UpdateBatches()
      {
         if (m_dirtyBatches)
         {
            foreach (ClientGridCell clientGridCell in m_cells)
            {
               if (clientGridCell.LockType != KingdomsRealm.GridCellLockingType.HardLocked)
               {
                  UpdateCellBatches(clientGridCell);
               }
            }
         }
      }

      /// <summary>
      /// Last step of the split update: rebuilds wetland and, when high-quality wheat is on, wheat
      /// for this section. If batches are dirty it also updates the town renderer per cell,
      /// finalises all batchers and then clears m_dirtyBatches.
      /// </summary>
      public void UpdateBatchesFinish()
      {
         if (m_dirtyWet)
         {
            m_realmRendering.WetlandRendering.UpdateSection(m_x, m_y);
            m_dirtyWet = false;
         }

         if (Client.PlatformQualitySettings.WheatHighQuality && m_dirtyWheat)
         {
            m_realmRendering.WheatRendering.UpdateSection(m_x, m_y);
            m_dirtyWheat = false;
         }

         if (m_dirtyBatches)
         {
            foreach (ClientGridCell clientGridCell in m_cells)
            {
               if (clientGridCell.LockType != KingdomsRealm.GridCellLockingType.HardLocked)
               {
                  m_realmRendering.TownRenderer.Update( clientGridCell );
               }
            }

            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_batchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.FinishBatching();
            }

            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_reflectionBatchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.FinishBatching();
            }

            m_dirtyBatches = false;
         }
      }

      /// <summary>
      /// One-call update for a single layer type; each block runs only when its flag is set and the
      /// type matches, and it clears its own flag. The Other case repeats the Begin, middle and
      /// Finish batch steps in one call.
      /// </summary>
      public void Update( UpdateType type )
      {
         if ( m_dirtyTerrain && type == UpdateType.Terrain )
         {
            m_realmRendering.TerrainRenderer.UpdateTerrainSection( m_terrainGameObject, m_x * m_sectionSize, m_y * m_sectionSize );
            m_dirtyTerrain = false;
         }

         if (m_dirtyWater && type == UpdateType.Water)
         {
            // A water rebuild also refreshes each structure's reflection layer, because structures
            // on a water section are mirrored there.
            m_realmRendering.WaterRenderer.UpdateSection(m_x, m_y);
            foreach (ClientGridCell clientGridCell in m_cells)
            {
               if (clientGridCell.LockType != KingdomsRealm.GridCellLockingType.HardLocked)
               {
                  if (clientGridCell.ClientStructure != null)
                  {
                     clientGridCell.ClientStructure.ReflectionLayer();
                  }
               }
            }
            m_dirtyWater = false;
         }

         if (m_dirtyWet && type == UpdateType.Water)
         {
            m_realmRendering.WetlandRendering.UpdateSection(m_x, m_y);
            m_dirtyWet = false;
         }

         if (Client.PlatformQualitySettings.WheatHighQuality && m_dirtyWheat && type == UpdateType.Other)
         {
            m_realmRendering.WheatRendering.UpdateSection(m_x, m_y);
            m_dirtyWheat = false;
         }

         if (m_dirtyBatches && type == UpdateType.Other)
         {
            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_batchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.ClearBatchedModels();
            }

            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_reflectionBatchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.ClearBatchedModels();
            }


            foreach (ClientGridCell clientGridCell in m_cells)
            {
               if (clientGridCell.LockType != KingdomsRealm.GridCellLockingType.HardLocked)
               {
                  UpdateCellBatches(clientGridCell);
               }
            }

            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_batchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.FinishBatching();
            }

            foreach (KeyValuePair<string, GeometryBatcher> keyPair in m_reflectionBatchers)
            {
               GeometryBatcher batcher = keyPair.Value;
               batcher.FinishBatching();
            }

            m_dirtyBatches = false;
         }
      }

      /// <summary>
      /// Adds each submodel of info to the batcher named by its BatchName and creates the batcher
      /// on first use. layer is OR-ed into an existing batcher, so a shared batcher gathers the
      /// layer bits of every caller.
      /// </summary>
      public void AddModelsToBatch( BatchModelInfo info, Vector3 position, Quaternion orientation, Vector3 scale, Color colourVariation, bool flipX, int layer )
      {
         foreach( BatchSubmodelInfo submodelInfo in info.Submodels )
         {
            string batchName = submodelInfo.BatchName;
            GeometryBatcher batcher;
            if ( !m_batchers.ContainsKey( batchName ) )
            {
               batcher = new GeometryBatcher( submodelInfo.BatchMaterial, GroupNode, ClientRealm.RealmSettings.BatchMaxVertexCount, layer, m_queueAlpha );
               m_batchers.Add( batchName, batcher );
            }
            else
            {
               batcher = m_batchers[batchName];
               batcher.Layer |= layer;
            }
            batcher.AddModel(submodelInfo, position, orientation, scale, colourVariation, flipX);
         }
      }

      /// <summary>
      /// Same as the overload below with no terrain tilt.
      /// </summary>
      public void AddModelsToBatch(BatchModelInfo info, Vector3 position, float antiClockwiseRotation, Vector3 scale, Color colourVariation, bool flipX, int layer)
      {
         AddModelsToBatch( info, position, antiClockwiseRotation, scale, colourVariation, flipX, layer, Vector2.zero );
      }

      /// <summary>
      /// Builds each submodel's rotation from degrees: X is the submodel's own Euler.x plus the
      /// tilt terrainAng.y, Y is the negated rotation so positive values turn anticlockwise, and Z
      /// is terrainAng.x. terrainAng is in radians; a terrainAng of (0.1, 0) gives about 5.73
      /// degrees of roll.
      /// </summary>
      public void AddModelsToBatch(BatchModelInfo info, Vector3 position, float antiClockwiseRotation, Vector3 scale, Color colourVariation, bool flipX, int layer, Vector2 terrainAng)
      {
         foreach (BatchSubmodelInfo submodelInfo in info.Submodels)
         {
            string batchName = submodelInfo.BatchName;
            GeometryBatcher batcher;
            if ( !m_batchers.ContainsKey( batchName ) )
            {
               batcher = new GeometryBatcher( submodelInfo.BatchMaterial, GroupNode, ClientRealm.RealmSettings.BatchMaxVertexCount, layer, m_queueAlpha );
               m_batchers.Add( batchName, batcher );
            }
            else
            {
               batcher = m_batchers[batchName];
               batcher.Layer |= layer;
            }

            Quaternion orientation =
               Quaternion.Euler( submodelInfo.Euler.x + terrainAng.y * Mathf.Rad2Deg, -antiClockwiseRotation, terrainAng.x * Mathf.Rad2Deg );
            batcher.AddModel(submodelInfo, position, orientation, scale, colourVariation, flipX);
         }
      }

      /// <summary>
      /// Reflection batchers get -1 instead of m_queueAlpha, and unlike AddModelsToBatch an
      /// existing reflection batcher keeps the layer it was created with.
      /// </summary>
      public void AddModelsToReflectionBatch( BatchModelInfo info, Vector3 position, float antiClockwiseRotation, Vector3 scale, Color colourVariation, bool flipX, int layer )
      {
         foreach( BatchSubmodelInfo submodelInfo in info.Submodels )
         {
            string batchName = submodelInfo.BatchName;
            GeometryBatcher batcher;
            if ( !m_reflectionBatchers.ContainsKey( batchName ) )
            {
               batcher = new GeometryBatcher( submodelInfo.BatchMaterial, GroupNode, ClientRealm.RealmSettings.BatchMaxVertexCount, layer, -1 );
               m_reflectionBatchers.Add( batchName, batcher );
            }
            else
            {
               batcher = m_reflectionBatchers[batchName];
            }
            Quaternion orientation = antiClockwiseRotation == 0f ? Quaternion.Euler(submodelInfo.Euler.x, 0f, 0f) : Quaternion.Euler(submodelInfo.Euler.x, -antiClockwiseRotation, 0f);
            batcher.AddModel(submodelInfo, position, orientation, scale, colourVariation, flipX);
         }
      }

      /// <summary>
      /// True while this section's model batches still need rebuilding.
      /// </summary>
      public bool DirtyBatches
      {
         get { return m_dirtyBatches; }
      }

      /// <summary>
      /// Marks this section and the section of each non-null neighbour of cell. A null cell marks
      /// only this section.
      /// </summary>
      public void SetBatchesDirty( KingdomsRealm.GridCell cell )
      {
         m_dirtyBatches = true;
         if ( cell != null )
         {
            foreach ( ClientGridCell neighbour in cell.Neighbours )
            {
               if ( neighbour != null )
               {
                  neighbour.RenderingSection.m_dirtyBatches = true;
               }
            }
         }
      }

      /// <summary>
      /// Applies one cell's change to the rendering state; the old* arguments and flags describe
      /// the cell before the change. oldType None means the cell is being filled for the first
      /// time. Ends by clearing cell.Dirty.
      /// </summary>
      public void OnCellChanged( ClientGridCell cell, GridCellType oldType, int oldProductionRank, int oldLevel, int oldLocalWaterLevel, int oldGrassLevel, bool oldWetLand, bool wasRuined, bool structureChanged )
      {
         // First fill: displace the terrain to the cell's level, set its surface texture and
         // register it with the water or wetland renderer. A cell with water is never also added
         // to wetland here. Only this section's flags are set in this branch.
         if (oldType == GridCellType.None)
         {
            m_realmRendering.MasterGrid.Displace( cell.X, cell.Y, TerrainTriangle.DisplacementType.Power, cell.Level );
            TextureType cellTexture = TerrainRendering.GetCellTextureType( cell.CellType, cell.Level, cell.IsWetLand );
            SetTextureSurfaces( cell, cellTexture );
            if ( cell.HasWater )
            {
               m_realmRendering.WaterRenderer.AddWaterToPools( cell );
            }
            else if ( cell.IsWetLand )
            {
               m_realmRendering.WetlandRendering.AddCell( cell );
               m_dirtyWet = true;
            }
            if ( Client.PlatformQualitySettings.WheatHighQuality && cell.CellType == GridCellType.Crop )
            {
               m_realmRendering.WheatRendering.AddCell( cell );
               m_dirtyWheat = true;
            }
            m_dirtyBatches = true;
         }
         else
         {
            // A level change moves the terrain vertices, which also forces texture, batch and,
            // through surfaceTextureChanged, terrain updates below.
            bool displacement = oldLevel != cell.Level;
            if ( displacement )
            {
               m_realmRendering.MasterGrid.Displace( cell.X, cell.Y, TerrainTriangle.DisplacementType.Power, cell.Level );
            }

            bool surfaceTextureChanged = false;
            // The water test compares only whether the count is zero, so a change from 2 to 3 does
            // not count here but a change from 0 to 1 does.
            if ( oldType != cell.CellType || displacement || cell.GrassLevel != oldGrassLevel || (( cell.WaterCount == 0 ) != ( oldLocalWaterLevel == 0 )) || oldWetLand != cell.IsWetLand )
            {
               // Any surface-related change is treated as a structure change, so the batches are
               // rebuilt at the end.
               structureChanged = true;
               TextureType oldTexture = TerrainRendering.GetCellTextureType( oldType, oldLevel, oldWetLand );
               TextureType newTexture = TerrainRendering.GetCellTextureType( cell.CellType, cell.Level, cell.IsWetLand );
               // The texture is rewritten only when the texture type or the grass level really
               // differs, which keeps unneeded terrain rebuilds away.
               surfaceTextureChanged = oldTexture != newTexture || oldGrassLevel != cell.GrassLevel;
               if ( surfaceTextureChanged )
               {
                  SetTextureSurfaces( cell, newTexture );
               }
            }

            if ( Client.PlatformQualitySettings.WheatHighQuality )
            {
               if ( cell.CellType == GridCellType.Crop ||
                  oldType == GridCellType.Crop )
               {
                  // A cell becoming or ceasing to be Crop is added to or removed from the wheat
                  // renderer. A Crop cell that stays Crop is re-dirtied only when its production
                  // rank changes or it is decaying (DecayNormal > 0).
                  if ( cell.CellType != oldType  )
                  {
                     if ( cell.CellType == GridCellType.Crop )
                     {
                        m_realmRendering.WheatRendering.AddCell( cell );
                     }
                     else
                     {
                        m_realmRendering.WheatRendering.RemoveCell( cell );
                     }

                     SetWheatDirty( cell );
                  }
                  else if ( cell.ProductionRank != oldProductionRank || cell.DecayNormal > 0f )
                  {
                     SetWheatDirty( cell );
                  }
               }
            }

            // Water transitions: 0 to positive adds the cell to the pools, positive to a different
            // positive count only marks the water renderer dirty, and positive to 0 removes it.
            bool waterChanged = oldLocalWaterLevel != cell.WaterCount;
            if ( waterChanged )
            {
               if ( cell.WaterCount > 0 )
               {
                  if ( oldLocalWaterLevel == 0 )
                  {
                     m_realmRendering.WaterRenderer.AddWaterToPools( cell );
                  }
                  else
                  {
                     m_realmRendering.WaterRenderer.Dirty = true;
                  }
               }
               else
               {
                  m_realmRendering.WaterRenderer.RemoveWaterFromPools( cell );
               }
               SetWaterDirty( cell );
            }

            if ( oldWetLand != cell.IsWetLand )
            {
               if ( cell.IsWetLand )
               {
                  m_realmRendering.WetlandRendering.AddCell( cell );
               }
               else
               {
                  m_realmRendering.WetlandRendering.RemoveCell( cell );
               }
               SetWetDirty( cell );
            }

            if ( surfaceTextureChanged )
            {
               SetTerrainDirty( cell );
            }

            // Batches are rebuilt for any visual change, including ruin state and production rank,
            // which do not touch terrain or water.
            if ( wasRuined != cell.IsRuined || cell.ProductionRank != oldProductionRank || displacement || cell.GrassLevel != oldGrassLevel || waterChanged || surfaceTextureChanged || structureChanged )
            {
               SetBatchesDirty( cell );
            }
         }

         cell.Dirty = false;
      }

       /// <summary>
       /// Marks terrain dirty here and on each neighbour's section. Neighbours holding water also
       /// get their water marked, since the water surface follows the terrain.
       /// </summary>
       public void SetTerrainDirty( KingdomsRealm.GridCell cell )
       {
          m_dirtyTerrain = true;
          if ( cell != null )
          {
             foreach ( ClientGridCell neighbour in cell.Neighbours )
             {
                if ( neighbour != null )
                {
                   if (neighbour.HasWater)
                   {
                      neighbour.RenderingSection.m_dirtyWater = true;
                   }
                   neighbour.RenderingSection.m_dirtyTerrain = true;
                }
             }
          }
       }

       /// <summary>
       /// Notifies the water renderer of the changed cell, then marks water dirty here and on each
       /// neighbour's section. cell must be a ClientGridCell or the cast fails.
       /// </summary>
       public void SetWaterDirty( KingdomsRealm.GridCell cell )
       {
          m_dirtyWater = true;
          if ( cell != null )
          {
              m_realmRendering.WaterRenderer.ChangeWaterCell( (ClientGridCell)cell );
             foreach ( ClientGridCell neighbour in cell.Neighbours )
             {
                if ( neighbour != null )
                {
                   neighbour.RenderingSection.m_dirtyWater = true;
                }
             }
          }
       }

       /// <summary>
       /// Returns how much of the secondary texture a grass-textured cell shows, in 0 to 1. Listed
       /// types use fixed values. Other types derive it from grass level: with 4 grass levels,
       /// level 1 gives (4 - 1) / 4 = 0.75 and level 4 gives 0.
       /// </summary>
       float GetSecondaryMaterialAmount( KingdomsRealm.GridCell cell )
       {
          switch (cell.CellType)
          {
             case GridCellType.NaturalFood:
                return 0.7f;
             case GridCellType.NaturalSilver:
                return 0.98f;
             case GridCellType.Church:
                return 0.4f;
             case GridCellType.Barracks:
                return 0.97f;
             case GridCellType.ArcheryRange:
                return 0.8f;
             case GridCellType.Stables:
                return 0.75f;
             case GridCellType.Farm:
             case GridCellType.WoodCutter:
             case GridCellType.Quarry:
             case GridCellType.SheepFarm:
             case GridCellType.CattleFarm:
                return 0.5f;
             case GridCellType.PineForest:
             case GridCellType.DecidForest:
             case GridCellType.Path:
                return 0f;
             default:
                return
                   (float)
                   (ClientRealm.GrassSettings.NumGrassLevels - cell.GrassLevel)/
                   ClientRealm.GrassSettings.NumGrassLevels;
          }
       }

       /// <summary>
       /// Writes the cell's primary and secondary terrain textures to the master grid. Texture
       /// types not listed here leave the grid unchanged.
       /// </summary>
       void SetTextureSurfaces( KingdomsRealm.GridCell cell, TextureType newSurfaceTextureIndex )
       {
          switch (newSurfaceTextureIndex)
          {
             case TextureType.DirtDark:
             case TextureType.Sand:
             case TextureType.Cobbles:
             {
                m_realmRendering.MasterGrid.CleanSecondaryTexture( cell.X, cell.Y );
                m_realmRendering.MasterGrid.SetTexture( cell.X, cell.Y, newSurfaceTextureIndex, TextureType.Mud );
                break;
             }

             // Mud amount is random but seeded by the cell's RandomSeed, so the same cell gets the
             // same value every time. With MinMaxMudRandom (0.2, 0.6) and a draw of 0.5, the
             // amount is 0.2 + 0.5 * 0.4 = 0.4.
             case TextureType.Dirt1:
             case TextureType.Dirt2:
             case TextureType.Dirt3:
             case TextureType.Dirt4:
             case TextureType.Dirt5:
             {
                System.Random rand = new System.Random( cell.RandomSeed );
                float range = ClientRealm.TerrainMaterialSettings.MinMaxMudRandom.x +
                              (float)rand.NextDouble() *
                              ( ClientRealm.TerrainMaterialSettings.MinMaxMudRandom.y -
                                ClientRealm.TerrainMaterialSettings.MinMaxMudRandom.x );
                m_realmRendering.MasterGrid.SetSecondaryTexture( cell.X, cell.Y, range );
                m_realmRendering.MasterGrid.SetTexture( cell.X, cell.Y, newSurfaceTextureIndex, TextureType.Mud );
                break;
             }

             case TextureType.Grass1:
             case TextureType.Grass2:
             case TextureType.Grass3:
             case TextureType.Grass4:
             case TextureType.Grass5:
             {
                // Cells whose terrain type is DirtLight get full secondary coverage (1) no matter
                // what GetSecondaryMaterialAmount returns.
                bool wantMud = ( TerrainRendering.GetCellTerrainType( cell.CellType ) == TerrainType.DirtLight );
                float secondaryMaterialAmount = GetSecondaryMaterialAmount( cell );
                // With low-quality grass, a cell mostly covered by the secondary texture (above
                // 0.5) is drawn as plain Barren texture for both slots, and the secondary amount
                // is not written.
                if ( Client.PlatformQualitySettings.GrassLowQA && secondaryMaterialAmount > 0.5f)
                {
                   m_realmRendering.MasterGrid.SetTexture( cell.X, cell.Y, TerrainRendering.GetCellTextureType( GridCellType.Barren, cell.Level, cell.IsWetLand ), TerrainRendering.GetCellTextureType( GridCellType.Barren, cell.Level, cell.IsWetLand ) );
                }
                else
                {
                   m_realmRendering.MasterGrid.SetTexture( cell.X, cell.Y, newSurfaceTextureIndex, TerrainRendering.GetCellTextureType( GridCellType.Barren, cell.Level, cell.IsWetLand ) );
                   m_realmRendering.MasterGrid.SetSecondaryTexture( cell.X, cell.Y, wantMud ? 1f : secondaryMaterialAmount );
                }
                break;
             }
             
             // The Highest texture uses the Barren texture for the secondary slot but sets its
             // amount to 0, so it does not show.
             case TextureType.Highest:
                m_realmRendering.MasterGrid.SetTexture( cell.X, cell.Y, newSurfaceTextureIndex, TerrainRendering.GetCellTextureType( GridCellType.Barren, cell.Level, cell.IsWetLand ) );
                m_realmRendering.MasterGrid.SetSecondaryTexture( cell.X, cell.Y, 0f );
                break;
          }
       }

       /// <summary>
       /// Re-adds one cell's models. The random generator is seeded by the cell's RandomSeed, so
       /// vegetation placement comes out the same on every rebuild. Every cell gets town and
       /// bank-contour updates; vegetation only for the listed types, and Riverbed only while dry.
       /// </summary>
       void UpdateCellBatches( ClientGridCell cell )
        {
               System.Random rand = new System.Random( cell.RandomSeed );
               
               m_realmRendering.TownRenderer.Update( cell );
               m_realmRendering.TerrainBankContourRenderer.Update( cell );
               switch ( cell.CellType )
               {
                  case GridCellType.Barren:
                  case GridCellType.Grass:
                  case GridCellType.Sand:
                     m_realmRendering.VegetationRenderer.Update( this, cell, rand );
                     break;
                  case GridCellType.PineForest:
                  case GridCellType.DecidForest:
                  case GridCellType.Crop:
                  case GridCellType.DecidStumps:
                  case GridCellType.PineStumps:
                     m_realmRendering.VegetationRenderer.Update( this, cell, rand );
                     break;
                  case GridCellType.Riverbed:
                     if ( !cell.HasWater )
                     {
                        m_realmRendering.VegetationRenderer.Update( this, cell, rand );
                     }
                     break;
                  case GridCellType.Path:
                     m_realmRendering.VegetationRenderer.Update( this, cell, rand );
                     break;
               }
         }

      /// <summary>
      /// Creates an empty mesh on the Terrain layer with shadow casting off; the mesh is filled by
      /// the terrain update methods.
      /// </summary>
      void CreateTerrain()
      {
         m_terrainGameObject = new GameObject("Terrain " + m_x + ", " + m_y);
         m_terrainGameObject.transform.parent = GroupNode;
         m_terrainGameObject.layer = LayerMask.NameToLayer("Terrain");

         MeshFilter meshFilter = m_terrainGameObject.AddComponent<MeshFilter>();
         meshFilter.mesh = new Mesh();

         MeshRenderer meshRenderer = m_terrainGameObject.AddComponent<MeshRenderer>();
         meshRenderer.material = ClientRealm.TerrainMaterialSettings.TerrainMaterial;
         meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

	  }

      /// <summary>
      /// Marks wetland dirty here and on each non-null neighbour's section.
      /// </summary>
      void SetWetDirty( KingdomsRealm.GridCell cell )
       {
          m_dirtyWet = true;
          if ( cell != null )
             foreach ( ClientGridCell neighbour in cell.Neighbours )
       {
                if ( neighbour != null )
                   neighbour.RenderingSection.m_dirtyWet = true;
       }
       }

       /// <summary>
       /// Marks wheat dirty here and on each non-null neighbour's section; the flag is acted on
       /// only when high-quality wheat is enabled.
       /// </summary>
       void SetWheatDirty( KingdomsRealm.GridCell cell )
       {
          m_dirtyWheat = true;
          if ( cell != null )
             foreach ( ClientGridCell neighbour in cell.Neighbours )
             {
                if ( neighbour != null )
                   neighbour.RenderingSection.m_dirtyWheat = true;
             }
       }
   }
}
