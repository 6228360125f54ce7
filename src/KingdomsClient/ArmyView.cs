/*
 * Builds and drives the client-side view of one army. The constructor creates a UnitView for each
 * unit model and an ArtilleryView for each artillery model, and the per-frame update calls pass
 * down to those children in array order. The army also holds the shared soldier look: it caches
 * one coloured, crest-textured template per unit type and hands out clones of it. It also places
 * an optional scout target projector. Lookups search the child arrays one by one, by id or by
 * position, and Destroy sets both arrays to null, so the army must not be used afterwards.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// View implementation of an army, supporting arbitrary amounts of units
    /// Note: this is a view of an ArmyModel and not a UnitModel
    /// </summary>
    public class ArmyView
    {
        /// <summary>
        /// Template soldier per unit type, indexed by the integer value of UnitType, so any type
        /// passed to GetSoldierPrefabInstance must have a value below 35. Entries start null and
        /// are filled on first request.
        /// </summary>
        private readonly GameObject[] m_soldierPrefabs = new GameObject[35];

        /// <summary>
        /// Crest image put into the _ShieldDiffuseTex slot of soldier shield materials;
        /// SetCrestTexture replaces it.
        /// </summary>
        RenderTexture m_crestTexture;
        Color m_soldierColour;
        /// <summary>
        /// Projector marking the scout power's target; it stays null when the army has no Scout
        /// power, and every use checks for that.
        /// </summary>
        GameObject m_scoutTargetIcon;

        public ArmyView(ArmyModel model, BattlefieldView battlefield, Transform parentNode, RenderTexture crestTexture, Color colour, Color soldierColour)
        {
            // Model and Battlefield must be set before the scout block below, because
            // IsPlayerArmy, read there to pick the prefab, uses both.
            Model = model;
            Battlefield = battlefield;
            m_crestTexture = crestTexture;
            Colour = colour;
            m_soldierColour = soldierColour;

            // ready a child view for each unit
            Units = new UnitView[model.Units.Length];
            for (int i = 0; i != model.Units.Length; ++i)
            {
                Units[i] = new UnitView(model.Units[i], this, parentNode);
            }

            // destroy the soldier prefabs
            for (int i = 0; i != m_soldierPrefabs.Length; ++i)
            {
                // Any templates already cached at this point are destroyed and their slots
                // cleared, so a later GetSoldierPrefabInstance call rebuilds that type's template
                // from the resource.
                if (m_soldierPrefabs[i] != null)
                {
                    Object.Destroy(m_soldierPrefabs[i]);
                    m_soldierPrefabs[i] = null;
                }
            }
            // ready a child view for each artillery
            Artilleries = new ArtilleryView[model.Artilleries.Length];
            for (int i = 0; i != Artilleries.Length; ++i)
            {
                Artilleries[i] = new ArtilleryView(model.Artilleries[i], this, parentNode);
            }

            // The scout icon exists only when the model has a Scout power; it starts hidden and
            // FramestepUpdate shows it while the power runs.
            if (Model.GetPower(PowerType.Scout) != null)
            {
                m_scoutTargetIcon = Object.Instantiate(ClientBattle.BattleSettings.GetScoutTargetPrefab(IsPlayerArmy)) as GameObject;
                // Projector size is the scout radius scaled by 16/15; a radius of 15 gives an
                // orthographic size of 16.
                m_scoutTargetIcon.GetComponent<Projector>().orthographicSize = (float)Model.Battlefield.Simulation.RangeSettings.ScoutRadius * 16.0f / 15.0f;
                m_scoutTargetIcon.transform.parent = ClientBattle.UI3DGroup.transform;
                m_scoutTargetIcon.SetActive(false);
            }
            // Both boost prefabs are looked up by name under the UI root, including inactive
            // objects, so they are found even while hidden.
            UnitBoostIconPrefab = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ChargeBoostIcon").gameObject;
            UnitBoostSpritePrefab = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ChargeBoostBorder").gameObject;
        }

        #region Properties

        public UnitView[] Units { get; private set; } // the respective units of this army

        public ArtilleryView[] Artilleries { get; private set; } // the respective artilleries of this army

        /// <summary>
        /// Underlying model
        /// </summary>
        public ArmyModel Model { get; private set; }

        /// <summary>
        /// The battlefield this army resides
        /// </summary>
        public BattlefieldView Battlefield { get; private set; }

        /// <summary>
        /// Whether or not this is the user's side of the battlefield
        /// </summary>
        public bool IsPlayerArmy { get { return Battlefield.PlayerSide == Model.Side; } }

        /// <summary>
        /// The colour of this army
        /// </summary>
        public Color Colour { get; private set; }

        /// <summary>
        /// The prefab for the boost icon above units
        /// </summary>
        public GameObject UnitBoostIconPrefab { get; private set; }

        /// <summary>
        /// The prefab of the boost sprite above units
        /// </summary>
        public GameObject UnitBoostSpritePrefab { get; private set; }

        #endregion

        /// <summary>
        /// Destroys every unit view, artillery view and the scout icon. The arrays become null, so
        /// a later update, lookup or SetCrestTexture call on this army would throw.
        /// </summary>
        public void Destroy()
        {
            foreach (UnitView view in Units)
            {
                view.Destroy();
            }
            Units = null;

            foreach (ArtilleryView view in Artilleries)
            {
                view.Destroy();
            }
            Artilleries = null;

            if (m_scoutTargetIcon != null)
            {
                Object.Destroy(m_scoutTargetIcon);
                m_scoutTargetIcon = null;
            }
        }

        /// <summary>
        /// Update the view to match the current model state
        /// </summary>
        public void FramestepUpdate(bool timeLineJumpOccurred)
        {
            // Units are updated before artillery; the flag tells each unit view whether the
            // timeline jumped instead of advancing one step.
            foreach (UnitView view in Units)
            {
                view.FramestepUpdate(timeLineJumpOccurred);
            }

            foreach (ArtilleryView view in Artilleries)
            {
                view.FramestepUpdate();
            }

            if (m_scoutTargetIcon != null)
            {
                // The icon shows only while scout time is above zero and the army has not
                // finished; otherwise it is hidden and not moved.
                bool usingScout = Model.CurrentState.ScoutPowerTimeLeft > Fixed32.Zero && !Model.IsFinished;
                m_scoutTargetIcon.SetActive(usingScout);
                if (usingScout)
                {
                    // Tracks the target unit's alive centre each frame, converted to local terrain
                    // coordinates and lifted by the shared projector offset.
                    Vector3 targetPosition = GetLocalTerrainPosition(Model.CurrentState.ScoutPowerTargetUnit.AliveCentrePosition.ToVector3());
                    m_scoutTargetIcon.transform.localPosition = targetPosition + ClientBattle.ProjectorOffset;
                }
            }
        }

        /// <summary>
        /// Update the view to match the current model state
        /// </summary>
        public void FrameStepPostUpdate()
        {
            // Only unit views take part in the post step; artillery views are not visited.
            foreach (UnitView view in Units)
            {
                view.FrameStepPostUpdate();
            }
        }

        #region Lookup methods

        /// <summary>
        /// Find a unit by unique id
        /// </summary>
        public UnitView GetUnit(int uniqueID)
        {
            // Returns the first view whose UniqueID matches, or null when none does.
            foreach (UnitView view in Units)
            {
                if (view.Model.UniqueID == uniqueID)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// Find a soldier by id
        /// </summary>
        public SoldierView GetSoldier(int soldierID)
        {
            // Asks each unit in turn and returns the first non-null soldier, so one lookup may
            // search every unit.
            foreach (UnitView unitView in Units)
            {
                SoldierView soldierView = unitView.GetSoldier(soldierID);
                if (soldierView != null)
                {
                    return soldierView;
                }
            }
            return null;
        }

        /// <summary>
        /// Find an artillery by id
        /// </summary>
        public ArtilleryView GetArtillery(int artilleryID)
        {
            foreach (ArtilleryView view in Artilleries)
            {
                if (view.Model.ID == artilleryID)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// Find the unit which contains a given 3D position
        /// If multiple units, find the one with the closest centre to the position
        /// </summary>
        public UnitView GetBestAliveContainingUnit(Vector3 position, float padding)
        {
            // 9999 is a starting distance; a unit whose centre is that far or farther from the
            // position is never chosen.
            float bestDistance = 9999.0f;
            UnitView best = null;
            Vector2 position2D = position.XZ();
            foreach (UnitView view in Units)
            {
                // Containment is tested in the XZ plane with padding, but overlapping units are
                // ranked by full 3D distance to their centres; dead units are skipped.
                if (view.Model.IsAlive && view.Contains2DPosition(position2D, padding))
                {
                    float distance = (view.CentrePosition - position).magnitude;
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = view;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Finds the closest artillery containing the given position within tolerance
        /// </summary>
        public ArtilleryView GetBestContainingArtillery(Vector3 position)
        {
            float bestDistance = 9999.0f;
            ArtilleryView best = null;
            // Converts to the simulation's fixed-point 2D type so distance is measured in
            // battlefield X and Z against the model position.
            Vector2D position2D = new Vector2D((Fixed32)position.x, (Fixed32)position.z);

            foreach (ArtilleryView view in Artilleries)
            {
                float distance = (float)(view.Model.Position - position2D).Magnitude;
                // An artillery qualifies only within 0.75 of the unit width; with UnitSizeX of 4
                // the position must be closer than 3. The nearest qualifier wins, and null is
                // returned when none qualify.
                if (distance < bestDistance && distance < (0.75f * Model.Battlefield.Simulation.GlobalSettings.UnitSizeX))
                {
                    bestDistance = distance;
                    best = view;
                }
            }
            return best;
        }

        #endregion

        /// <summary>
        /// Gets a permanent instance of the soldier of the unit type requested
        /// </summary>
        public GameObject GetSoldierPrefabInstance(UnitModel unitModel)
        {
	        // One template per unit type is built on the first request and kept; each call returns
	        // a new clone of it.
	        var previewSoldier = m_soldierPrefabs [(int)unitModel.Type];
	        if (!previewSoldier)
	        {
				var source = LoadUnitResource(unitModel.Type);
		        previewSoldier = Object.Instantiate(source) as GameObject;
		        // Instantiate appends a clone suffix to names, so the resource name is copied back
		        // onto both the template and each clone.
		        previewSoldier.name = source.name;

				// Colour and crest go onto the template once, so every clone inherits them without
				// further material work.
				SetSoldierColour(previewSoldier);
                SetSoldierTexture(previewSoldier);
                if (previewSoldier.GetComponent<Animation>() != null)
                {
                    // AlwaysAnimate keeps the animation running even when the soldier is off
                    // screen.
                    previewSoldier.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
                }

	            m_soldierPrefabs[(int)unitModel.Type] = previewSoldier;
	        }
			var instance = Object.Instantiate(previewSoldier) as GameObject;
			instance.name = previewSoldier.name;
	        return instance;
        }

        /// <summary>
        /// Sets _CharacterColor on the material of each direct child that has a
        /// SkinnedMeshRenderer; deeper descendants are not visited. Reading .material gives the
        /// renderer its own material instance, so other objects sharing the asset are unaffected.
        /// </summary>
        public void SetSoldierColour(GameObject soldierObject)
        {
            foreach (Transform shield in soldierObject.transform)
            {
                SkinnedMeshRenderer shieldMeshRenderer = shield.GetComponent<SkinnedMeshRenderer>();
                if (shieldMeshRenderer != null)
                {
                    Material shieldMaterial = shieldMeshRenderer.material;
                    shieldMaterial.SetColor("_CharacterColor", m_soldierColour);
                }
            }
        }

        /// <summary>
        /// Stores the new crest for later SetSoldierTexture calls, then reapplies it to every
        /// soldier already in every unit.
        /// </summary>
        public void SetCrestTexture(RenderTexture cresTexture)
        {
            m_crestTexture = cresTexture;
            foreach (UnitView unit in Units)
            {
                foreach (SoldierView soldier in unit.Soldiers)
                {
                    SetSoldierTexture(soldier.Transform.gameObject);
                }
            }
        }

        /// <summary>
        /// Maps a unit type to the shared part of its resource name. Several types reuse one model:
        /// VikingMercenaries and VikingAxemen both give axeman_viking. Types not listed give null.
        /// </summary>
        public static string NameUnitResource(UnitType unitType)
        {
            string partResourceName = null;
            switch (unitType)
            {
                case UnitType.Levies: partResourceName = "peasant_generic"; break;
                case UnitType.Hunters: partResourceName = "hunter_generic"; break;
                case UnitType.SaxonMercenaries: partResourceName = "mercenary_generic"; break;
                case UnitType.Swordsmen: partResourceName = "swordsman_generic"; break;
                case UnitType.Macemen: partResourceName = "maceman_generic"; break;
                case UnitType.Axemen: partResourceName = "axeman_generic"; break;
                case UnitType.Spearmen: partResourceName = "spearman_generic"; break;
                case UnitType.LongswordKnights: partResourceName = "lsknight_generic"; break;
                case UnitType.GreatswordKnights: partResourceName = "gsknight_generic"; break;
                case UnitType.GreataxeKnights: partResourceName = "gaknight_generic"; break;
                case UnitType.LightCavalry: partResourceName = "lcavalry_generic"; break;
                case UnitType.MediumCavalry: partResourceName = "mcavalry_generic"; break;
                case UnitType.KnightsCavalry: partResourceName = "kcavalry_generic"; break;
                case UnitType.LongbowArchers: partResourceName = "lbarcher_generic"; break;
                case UnitType.CompositeBowArchers: partResourceName = "cbarcher_generic"; break;
                case UnitType.Crossbowmen: partResourceName = "crossbowman_generic"; break;
                case UnitType.JavelinThrowers: partResourceName = "jthrower_generic"; break;
                case UnitType.Ballista: partResourceName = "ballista7_generic"; break;
                case UnitType.Mangonel: partResourceName = "mangonel_generic"; break;
                case UnitType.Trebuchet: partResourceName = "trebuchet_generic"; break;
                case UnitType.Marauders: partResourceName = "marauder_generic"; break;
                case UnitType.Poachers: partResourceName = "poacher_generic"; break;
                case UnitType.Deserters: partResourceName = "deserter_generic"; break;
                case UnitType.Plunderers: partResourceName = "plunderer_generic"; break;
                case UnitType.VikingAxemen: partResourceName = "axeman_viking"; break;
                case UnitType.VikingSwordsmen: partResourceName = "swordsman_viking"; break;
                case UnitType.VikingArchers: partResourceName = "archer_viking"; break;
                case UnitType.VikingHunters: partResourceName = "hunter_viking"; break;
                case UnitType.VikingLords: partResourceName = "lord_viking"; break;
                case UnitType.VikingMercenaries: partResourceName = "axeman_viking"; break;
                case UnitType.PictHunters: partResourceName = "hunter_pict"; break;
                case UnitType.PictLords: partResourceName = "lord_pict"; break;
                case UnitType.PictWarriors: partResourceName = "warrior_pict"; break;
                case UnitType.PictMercenaries: partResourceName = "warrior_pict"; break;
            }
            return partResourceName;
        }

        /// <summary>
        /// Builds the Resources path from the name and the platform's soldier quality tier;
        /// Swordsmen at High loads Battle/BA_character/pc/BA_swordsman_generic01_pc. An
        /// unrecognised tier returns null, and Resources.Load yields null when no asset is at the
        /// path.
        /// </summary>
        public static GameObject LoadUnitResource(UnitType unitType)
        {
            string partResourceName = NameUnitResource(unitType);

            switch (Client.PlatformQualitySettings.SoldiersQuality)
            {
                case PlatformQualitySettings.ESoldiersQuality.High:
                    {
                        string resourceName = "Battle/BA_character/pc/BA_" + partResourceName + "01_pc";
                        GameObject resource = Resources.Load(resourceName) as GameObject;
                        return resource;
                    }
                case PlatformQualitySettings.ESoldiersQuality.Medium:
                    {
                        string resourceName = "Battle/BA_character/tab_MQ/BA_" + partResourceName + "01_tab_MQ";
                        GameObject resource = Resources.Load(resourceName) as GameObject;
                        return resource;
                    }
                case PlatformQualitySettings.ESoldiersQuality.Low:
                    {
                        string resourceName = "Battle/BA_character/tab/BA_" + partResourceName + "01_tab";
                        GameObject resource = Resources.Load(resourceName) as GameObject;
                        return resource;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Convert position from battlefield coords to local (to us) terrain coords
        /// </summary>
        public Vector3 GetLocalTerrainPosition(Vector3 localPosition)
        {
            // Every terrain conversion for this army goes through here, always passing true to the
            // battlefield.
            return Battlefield.GetTerrainPosition(localPosition, true);
        }

        /// <summary>
        /// Only materials that declare _ShieldDiffuseTex get the crest; other direct-child skinned
        /// meshes are left as they are.
        /// </summary>
        private void SetSoldierTexture(GameObject soldierObject)
        {
            foreach (Transform shield in soldierObject.transform)
            {
                SkinnedMeshRenderer shieldMeshRenderer = shield.GetComponent<SkinnedMeshRenderer>();
                if (shieldMeshRenderer != null)
                {
                    Material shieldMaterial = shieldMeshRenderer.material;
                    if (shieldMaterial.HasProperty("_ShieldDiffuseTex"))
                    {
                        shieldMaterial.SetTexture("_ShieldDiffuseTex", m_crestTexture);
                    }
                }
            }
        }
    }
}
