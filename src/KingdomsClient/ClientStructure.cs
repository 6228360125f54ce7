/*
 * Builds and keeps up to date the Unity scene objects for one structure on a grid cell: its model,
 * scaffolding, particle effects, master banner, burning effects and progress bar. The static
 * Create factory picks a subclass from the cell type, and Initialise or CreateDisplay then
 * instantiates the model chosen from ruined or normal structure settings. Each frame
 * FrameStepUpdate asks the realm state for the cell's current action and progress, which drives
 * the progress bar and, for raids and castle looting, the burning shader and fire particles. The
 * model, scaffolding, effects, burning objects and progress bar are fields shared across these
 * methods, and ChangeModel and DestroySelf tear them down together. InitialiseStates parses the
 * shared per-structure state objects from a token stream.
 */
using KingdomsRealm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Client-side base for every structure type; subclasses change behaviour through the virtual
	/// hooks ProgressIndex, PositionModel, UpdateProgressDisplay, OnConstructionComplete and
	/// OnPostRealmDeserialize.
	/// </summary>
	public abstract class ClientStructure : KingdomsRealm.SharedStructure
	{
		protected ClientStructure(RealmState realmState, GridCell gridCell) : base(realmState, gridCell)
		{
		}

		/// <summary>
		/// World units the flags child is lowered while scaffolding is up; UpdateFlagPosition
		/// raises it back afterwards.
		/// </summary>
		const float FlagMoveDistance = 6f;
		/// <summary>
		/// Colour multiplier for the darkened look; SetDarkenedLook divides by the same factor to
		/// undo it, so 0.33 and then 1/0.33 restore the original colour.
		/// </summary>
		const float ConstructionDarkenFactor = 0.33f;

		public ClientGridCell ClientGridCell { get { return GridCell as ClientGridCell; } }
		public ClientRealmState ClientRealmState { get { return RealmState as ClientRealmState; } }

		public GameObject Model { get; private set; }

		/// <summary>
		/// Scaffolding instance; non-null exactly while the under-construction display is shown,
		/// and CreateDisplay uses that to decide whether to create or destroy it.
		/// </summary>
		protected GameObject m_scaffolding;
		/// <summary>
		/// Action type of the bar last shown, so RemoveProgressDisplay can tell whether a
		/// construction bar has just ended.
		/// </summary>
		private CellActionType m_progressAction;
		/// <summary>
		/// The model's child whose name ends in "_flags", found when scaffolding is created.
		/// </summary>
		private Transform m_flags;
		private GridCellProgressBar m_progressDisplay;

		/// <summary>
		/// Added to the cell position by PositionModel; subclasses can set it to shift the model.
		/// </summary>
		protected Vector3 m_modelOffset = Vector3.zero;
		/// <summary>
		/// Two cached lists of spawned effect objects, indexed by the ShowCondition value cast to
		/// int; GenerateEffectsFromModelDesc fills slot 0 and RemoveEffects destroys and clears a
		/// slot.
		/// </summary>
		private readonly List<GameObject>[] m_effectsLists = new List<GameObject>[2];

		/// <summary>
		/// Burning state set up by SetProgressUnderAttack and cleared by DestroyBurningUnderAttack:
		/// the spawned fire particles, the matching reference layout, the object that is burning,
		/// the model's original material with its burning replacement, and the mean height of the
		/// reference's children.
		/// </summary>
		List<GameObject> m_burningParticles;
		GameObject m_burningRef;
		GameObject m_burningModel;
		Material m_burningKeepSourceMaterial;
		Material m_burningMaterial;
		float m_burningHeight;

		public GameObject BurningRef { get { return m_burningRef; } }
		public Transform BurningTransform { get; private set; }
		/// <summary>
		/// Latched true the first time the cell reports ShowIdle; nothing here clears it.
		/// </summary>
		public bool HasBeenIdleBefore { get; private set; }
		/// <summary>
		/// Set when states are parsed in InitialiseStates; nothing here clears it.
		/// </summary>
		public bool Dirty { get; private set; }

		public virtual void OnPostRealmDeserialize()
		{
		}

		public override ConstructionCost UpgradeCost(int tier)
		{
			// The cost is looked up for the given tier, while UpgradeSeconds below passes tier + 1
			// to the seconds lookup.
			return ClientRealmState.GetUpgradeCost((GridCell).CellType, tier);
		}

		public override int UpgradeSeconds(int tier)
		{
			return ClientRealmState.GetConstructionSeconds((GridCell).CellType, tier + 1);
		}

		/// <summary>
		/// Swaps the displayed model; passing null only tears the current one down, which
		/// DestroySelf relies on.
		/// </summary>
		protected void ChangeModel(GameObject newModel)
		{
			// Bridge connections are removed before the old model goes.
			if (ClientGridCell.IsBridge)
			{
				ClientRealmState.RemoveAllBridgeConnection(ClientGridCell);
			}

			if (Model != null)
			{
				// The old model's effects, in both cached slots, are destroyed with it so they are
				// not left in the scene.
				GameObject.Destroy(Model);
				RemoveEffects(ShowCondition.WhenBurning);
				RemoveEffects(ShowCondition.None);
			}
			Model = newModel;
			ClientRealmState.ClientRealm.MaterialSetAlphaMode(Model);

			// A fresh instance has undarkened materials, so the flag is reset to let
			// SetDarkenedLook apply the factor again.
			Darkened = false;

			ReflectionLayer();

			// Burning effects belong to the previous model, so they are cleared;
			// SetProgressUnderAttack rebuilds them against the new model when needed.
			DestroyBurningUnderAttack();
		}

		/// <summary>
		/// Only with reflection water quality: castles that pass CanReflection(1), any structure on
		/// a water cell, and harbours are put on the "Reflection" layer, all others on "Default".
		/// </summary>
		public void ReflectionLayer()
		{
			if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection && Model != null)
			{
				if ((ClientGridCell.CanReflection(1) && this is ClientCastleStructure) || ClientGridCell.HasWater || this is ClientHarbourStructure)
				{
					Model.SetLayerRecursively(LayerMask.NameToLayer("Reflection"));
				}
				else
				{
					Model.SetLayerRecursively(LayerMask.NameToLayer("Default"));
				}
			}
		}

        public virtual void Initialise()
		{
			CreateDisplay();
		}

		/// <summary>
		/// Rebuilds the display to match the cell's current state and can be called again at any
		/// time; each part is created, updated or removed by comparing what exists with what the
		/// cell needs.
		/// </summary>
		public virtual void CreateDisplay()
		{

			var settings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

			var justLoaded = false;
			var index = ProgressIndex;
			// The prefab depends on ProgressIndex, type, tier, season, cell key and the
			// fishing-hut flag, so a change in any of them can select a different prefab.
			var newModel = settings.GetStructureModel(index, GridCell.CellType, GridCell.Tier, ClientRealmState.Season, GridCell.Key, GridCell.IsFishingHut);
			if (newModel != null)
			{
				// The model is replaced only when the prefab name changes; the instance is renamed
				// to the prefab's name below, dropping Unity's "(Clone)" suffix, so this
				// comparison matches on the next call.
				if (Model == null || Model.name != newModel.name)
				{
					ChangeModel((GameObject)GameObject.Instantiate(newModel));
					if (Model != null)
					{
						Model.name = newModel.name;

						// Parented under the cell's group node, so the model goes with the cell's
						// group in the hierarchy.
						Model.transform.parent = ClientGridCell.GroupNode;

						justLoaded = true;
					}
				}

				if (Model != null)
				{
					Model.SetActive(!GridCell.IsDam || !GridCell.IsBeingConstructed); // Don't display dams when under construction
				}
			}


			PositionModel();
			ShowEffects(Model);

			// The render-queue change is applied only to a freshly instantiated model, so it is
			// not repeated on every refresh.
			if (justLoaded)
			{
				if (GridCell.IsCompleteEnemyTower)
				{
					TransformHelpers.Visit(Model.transform, CreateCompleteEnemyTowerDisplayVisitor);
				}
			}

			// Construction, upgrading, demolition, pledging and any raise or lower structure count
			// as under construction, but forest-type cells never get scaffolding.
			var underConstruction = (GridCell.IsBeingConstructed || GridCell.IsBeingUpgraded || GridCell.IsBeingDemolished || (this is ClientRaiseLowerStructure) || GridCell.IsPledging) && !GridCell.IsForestType;
			if (underConstruction && m_scaffolding == null)
			{
				// Create under construction display
				CreateUnderConstructionDisplay();
			}
			else if (!underConstruction && m_scaffolding != null)
			{
				DestroyUnderConstructionDisplay();
			}


			// With a douse action on this cell, icons are shown between its source and target
			// cells and the water closest to the target; the distance from FindClosestWater is
			// discarded.
			var extinguishAction = ClientRealmState.GetCellAction(GridCell, CellActionType.Douse);
			if (extinguishAction != null)
			{
				int _;
				var water = extinguishAction.TargetCell.FindClosestWater(out _);
				ClientRealmState.ShowExtinguishedStructureIcons(extinguishAction.TargetCell, extinguishAction.SourceCell, water);
			}
			else
			{
				ClientRealmState.HideExtinguishedStructureIcons(GridCell);
			}


			// The banner is found by name, including when inactive, which is why the new instance
			// is named "MastersBanner".
			var banner = Model != null ? Model.transform.FindIncludingInactive("MastersBanner") : null;
			if (GridCell.HasAssignedMaster)
			{
				if (banner == null && Model != null)
				{
					GameObject settingsBanner = null;
					var banner2 = (GameObject)GameObject.Instantiate(ClientRealm.MasterBannerSettings.MasterBanner);
					// Reference banner names are the master banner prefab's name, one separator
					// character, then a suffix; skipping that many characters leaves the suffix to
					// match against the model name.
					var len = ClientRealm.MasterBannerSettings.MasterBanner.name.Length + 1;

					// Every reference is checked and the last one whose suffix appears in the
					// model name wins, giving the banner's local position and scale; with no match
					// the banner keeps its instantiated defaults.
					foreach (var settingsGO in ClientRealm.MasterBannerSettings.MasterBannersRef)
					{
						var cropped = settingsGO.name.Substring(len);
						if (Model.name.Contains(cropped))
						{
							settingsBanner = settingsGO;
						}
					}

					banner2.name = "MastersBanner";
					banner2.transform.parent = Model.transform;
					banner2.transform.rotation = Quaternion.Euler(0, 0, 0);
					if (settingsBanner != null)
					{
						banner2.transform.localPosition = settingsBanner.transform.localPosition;
						banner2.transform.localScale = settingsBanner.transform.localScale;
					}
				}
			}
            else
            {
                if (banner != null)
				{
					GameObject.Destroy(banner.gameObject);
				}
			}
		}


		/// <summary>
		/// Visitor run over each transform of a complete enemy tower; returning true keeps the
		/// visit going.
		/// </summary>
		private static bool CreateCompleteEnemyTowerDisplayVisitor(Transform transform)
		{
			if (transform.gameObject.GetComponent<Renderer>() != null)
			{
				// Check for flag or side of tower to re-order render queue so flat cloud shader doesn't cover them
				if (transform.gameObject.name == "RE_watchtower" || transform.gameObject.name == "RE_watchtower_flag")
				{
					if (Client.PlatformQualitySettings.CloudSlices == 1)
					{
						// Only with a single cloud slice; a particle-system object gets a queue
						// one above the plain mesh, so it draws after it.
						int renderQueueValue = 9001 + (transform.gameObject.GetComponent<ParticleSystem>() == null ? 0 : 1);
						transform.gameObject.GetComponent<Renderer>().material.renderQueue = renderQueueValue;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Idempotent: the Darkened flag keeps repeated calls from darkening or brightening twice;
		/// does nothing when there is no model.
		/// </summary>
		protected void SetDarkenedLook(bool set)
		{
			if (Model == null)
			{
				return;
			}

			if (set && !Darkened)
			{
				Model.transform.MultiplyMeshMaterialMainColour(ConstructionDarkenFactor);
				Darkened = true;
			}
			else if (!set && Darkened)
			{
				Model.transform.MultiplyMeshMaterialMainColour(1f / ConstructionDarkenFactor);
				Darkened = false;
			}
		}

		/// <summary>
		/// Effects are built from the model only when the cell is not under construction and this
		/// is not a raise or lower structure; during construction the marker nodes are just hidden.
		/// </summary>
		void ShowEffects(GameObject model)
		{
			if (model != null)
			{
				RemoveEffects(ShowCondition.WhenBurning);
				if (!GridCell.IsBeingConstructed && (this is ClientRaiseLowerStructure || this is ClientRaiseLowerStructure) == false)
				{
					GenerateEffectsFromModelDesc(model);
				}
				else if (GridCell.IsBeingConstructed)
				{
					RemoveEffectNodeRenderers(model);
				}
			}
		}

		/// <summary>
		/// Destroys every cached effect object in the given slot and drops the list, so the next
		/// GenerateEffectsFromModelDesc call spawns fresh ones.
		/// </summary>
		void RemoveEffects(ShowCondition showCondition)
		{
			if (m_effectsLists[(int)showCondition] != null)
			{
				foreach (var obj in m_effectsLists[(int)showCondition])
				{
					GameObject.Destroy(obj);
				}
				m_effectsLists[(int)showCondition] = null;
			}
		}

		/// <summary>
		/// Only the model's direct children are checked; any whose name is a key in
		/// ParticleEffectsInfo has its renderer turned off.
		/// </summary>
		void RemoveEffectNodeRenderers(GameObject model)
		{
			if (model != null)
			{
				foreach (Transform node in model.transform)
				{
					if (ClientRealm.ParticleEffectsInfo.ContainsKey(node.name))
					{
						node.GetComponent<Renderer>().enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// On the first call each direct child named in ParticleEffectsInfo is replaced by a random
		/// prefab from that entry, placed at the marker's world position; later calls only
		/// reactivate the cached effects.
		/// </summary>
		void GenerateEffectsFromModelDesc(GameObject model)
		{
			var effectsList = m_effectsLists[0];

			if (effectsList != null)
			{
				// Just re-activate previous effects
				foreach (var effect in effectsList)
				{
					effect.SetActive(true);
				}
			}
			else
			{
				m_effectsLists[0] = new List<GameObject>();

				var originalNodesToDelete = new List<GameObject>();
				foreach (Transform node in model.transform)
				{
					if (ClientRealm.ParticleEffectsInfo.ContainsKey(node.name))
					{
						var info = ClientRealm.ParticleEffectsInfo[node.name];
						// Unity's integer Random.Range excludes the upper bound, so every prefab
						// index from 0 to Length - 1 can be picked.
						var prefabIndex = UnityEngine.Random.Range(0, info.Prefabs.Length);
						var prefab = info.Prefabs[prefabIndex];

						var effect = GameObject.Instantiate(prefab) as GameObject;
						effect.layer = LayerMask.NameToLayer("Particles");
						effect.transform.parent = model.transform;
						effect.transform.position = node.transform.position;

						m_effectsLists[0].Add(effect);
						originalNodesToDelete.Add(node.gameObject);
					}
				}


				// The marker nodes are destroyed after the loop, since removing children while
				// iterating model.transform would change the collection being iterated.
				foreach (var item in originalNodesToDelete)
				{// Remove duplicate effects from model
					GameObject.Destroy(item);
				}
			}
		}

		/// <summary>
		/// Passed to GetStructureModel; subclasses override it to select a different model variant.
		/// </summary>
		protected virtual int ProgressIndex { get { return 0; } }

		/// <summary>
		/// Maps a cell type to its client structure subclass; a type with no case returns null, and
		/// deposit types and both forest types share one class each.
		/// </summary>
		public static ClientStructure Create(ClientGridCell cell, GridCellType type, ClientRealmState realmState, bool userConstruction)
		{
			ClientStructure structure = null;
			switch (type)
			{
			case GridCellType.StoneDeposit:
			case GridCellType.CoalDeposit:
			case GridCellType.SilverDeposit:
			case GridCellType.GoldDeposit:
				structure = new ClientDepositStructure(realmState, cell);
				break;

			case GridCellType.Tomb:
				structure = new ClientTombStructure(realmState, cell);
				break;

			case GridCellType.Base:
				structure = new ClientCastleStructure(realmState, cell);
				break;
			case GridCellType.EnemyTowerBase:
				structure = new ClientIncompleteEnemyTowerStructure(realmState, cell);
				break;
			case GridCellType.EnemyTower:
				structure = new ClientEnemyTowerStructure(realmState, cell);
				break;
			case GridCellType.BanditCamp:
				structure = new ClientBanditCampStructure(realmState, cell);
				break;
			case GridCellType.InvaderCamp:
				structure = new ClientInvaderCampStructure(realmState, cell);
				break;
			case GridCellType.RaiderCamp:
				structure = new ClientRaiderCampStructure(realmState, cell);
				break;

			case GridCellType.Slums:
				structure = new ClientSlumsStructure(realmState, cell);
				break;
			case GridCellType.Houses:
				structure = new ClientHousesStructure(realmState, cell);
				break;
			case GridCellType.Mansions:
				structure = new ClientMansionStructure(realmState, cell);
				break;
			case GridCellType.Market:
				structure = new ClientMarketStructure(realmState, cell);
				break;
			case GridCellType.Blacksmith:
				structure = new ClientBlacksmithStructure(realmState, cell);
				break;
			case GridCellType.Tavern:
				structure = new ClientTavernStructure(realmState, cell);
				break;

			case GridCellType.Crop:
				structure = new ClientCropStructure(realmState, cell);
				break;
			case GridCellType.Farm:
				structure = new ClientFarmStructure(realmState, cell);
				break;

			case GridCellType.SheepFarm:
				structure = new ClientSheepFarmStructure(realmState, cell);
				break;

			case GridCellType.CattleFarm:
				structure = new ClientCattleFarmStructure(realmState, cell);
				break;

			case GridCellType.PineForest:
			case GridCellType.DecidForest:
				structure = new ClientForestStructure(realmState, cell);
				break;

			case GridCellType.WoodCutter:
				structure = new ClientWoodCutterStructure(realmState, cell);
				break;

			case GridCellType.Digsite:
				structure = new ClientDigsiteStructure(realmState, cell);
				break;
			case GridCellType.Quarry:
				structure = new ClientQuarryStructure(realmState, cell);
				break;

			case GridCellType.Lowering:
				structure = new ClientRaiseLowerStructure(realmState, cell, false);
				break;
			case GridCellType.Raising:
				structure = new ClientRaiseLowerStructure(realmState, cell, true);
				break;

			case GridCellType.Dam:
				structure = new ClientDamStructure(realmState, cell);
				break;

			case GridCellType.Path:
				structure = new ClientPathStructure(realmState, cell);
				break;
			case GridCellType.Bridge:
				structure = new ClientBridgeStructure(realmState, cell);
				break;
			case GridCellType.Harbour:
				structure = new ClientHarbourStructure(realmState, cell);
				break;
			case GridCellType.Fish:
				structure = new ClientFishStructure(realmState, cell);
				break;


			case GridCellType.Barracks:
				structure = new ClientBarrackStructure(realmState, cell);
				break;

			case GridCellType.ArcheryRange:
				structure = new ClientArcheryRangeStructure(realmState, cell);
				break;

			case GridCellType.Stables:
				structure = new ClientStableStructure(realmState, cell);
				break;

			case GridCellType.KnightsQuarters:
				structure = new ClientKnightsQuarterStructure(realmState, cell);
				break;

			case GridCellType.Workshop:
				structure = new ClientWorkshopStructure(realmState, cell);
				break;


			case GridCellType.Church:
				structure = new ClientChurchStructure(realmState, cell);
				break;



			case GridCellType.NaturalFood:
				structure = new ClientNaturalFoodStructure(realmState, cell);
				break;

			case GridCellType.NaturalWood:
				structure = new ClientNaturalWoodStructure(realmState, cell);
				break;

			case GridCellType.NaturalStone:
				structure = new ClientNaturalStoneStructure(realmState, cell);
				break;

			case GridCellType.NaturalSilver:
				structure = new ClientNaturalSilverStructure(realmState, cell);
				break;


			case GridCellType.HuntingBears:
				structure = new ClientHuntingBearsStructure(realmState, cell);
				break;

			case GridCellType.HuntingBoars:
				structure = new ClientHuntingBoarsStructure(realmState, cell);
				break;
			case GridCellType.HuntingWolves:
				structure = new ClientHuntingWolvesStructure(realmState, cell);
				break;
			}

			// For a structure the user just placed, progress and model are built at once rather
			// than waiting for the next frame update.
			if (userConstruction && structure != null)
			{
				structure.SetImmediateDisplayState();
			}

			return structure;
		}

		public virtual void PositionModel()
		{
			if (Model != null)
			{
				Model.transform.position = ((ClientGridCell)GridCell).Position + m_modelOffset;
			}
		}


		/// <summary>
		/// Tears down everything this structure created; each step checks for null, so calling it
		/// again is harmless.
		/// </summary>
		public virtual void DestroySelf()
		{
			if (Model != null)
			{
				ChangeModel(null);
			}

			if (m_progressDisplay != null)
			{
				m_progressDisplay.Destroy();
				m_progressDisplay = null;
			}

			if (m_scaffolding != null)
			{
				DestroyUnderConstructionDisplay();
			}

			DestroyBurningUnderAttack();
			RemoveEffects(ShowCondition.WhenBurning);
			RemoveEffects(ShowCondition.None);
		}

		public void UpdateProgressBarPosition()
		{
			if (m_progressDisplay != null)
			{
				Vector3 progressPosition = ClientGridCell.NGUIPosition(UIAnchor.Side.Center);

				// The bar is offset by 40 on y whenever the cell has active pickups, an action
				// icon or an options icon.
				if (ClientGridCell.HasActivePickups || ClientRealmState.UIManager.CellHasActionIcon(ClientGridCell, string.Empty) || ClientRealmState.UIManager.CellHasOptionsIcon(ClientGridCell))
				{
					progressPosition.y -= 40f;
				}

				m_progressDisplay.Position = progressPosition;
			}
		}

		bool Darkened { get; set; }


		/// <summary>
		/// Called each frame step; the progress update may create or remove the bar and
		/// scaffolding-related burning, then the flags are animated.
		/// </summary>
		public virtual void FrameStepUpdate()
		{
			if (GridCell.ShowIdle)
			{
				HasBeenIdleBefore = true;
			}

			UpdateProgressDisplay();
			UpdateFlagPosition();
		}

		protected virtual void OnConstructionComplete()
		{
		}

		/// <summary>
		/// Reads single-character tokens until StatesEnd; each recognised token builds a fresh
		/// state object and lets it read its own data from the same reader, except Common, which
		/// reuses the existing common state.
		/// </summary>
		public override bool InitialiseStates(RealmState realmState, GridCell cell, TextReader reader)
		{
			Dirty = true;

			for (;;)
			{
				var token = (Token)ParsingHelpers.ReadTokenChar<Token>(reader);
				switch (token)
				{
				case Token.Common:
					m_commonState.Initialise(realmState, reader, null);
					break;

				case Token.Collectable:
				// Collectable and Extractable data both go into the extractable state.
				case Token.Extractable:
					m_extractableState = new ExtractableState();
					m_extractableState.Initialise(reader, null, null);
					break;

				case Token.Constructable:
					m_constructableState = new ConstructableState();
					m_constructableState.Initialise(realmState, reader, null);
					break;

				case Token.Collector:
					m_collectorState = new CollectorState();
					m_collectorState.Initialise(realmState, cell, reader, null);
					break;

				case Token.Producer:
					m_producerState = new ProducerState();
					m_producerState.Initialise(cell, reader, null);
					break;

				case Token.Propagator:
					m_propagatorState = new PropagatorState();
					m_propagatorState.Initialise(reader, null);
					break;

				case Token.TownCastle:
					m_townCastleState = new TownCastleState();
					m_townCastleState.Initialise(realmState, reader, null);
					break;
				case Token.TownBuilding:
					m_townBuildingState = new TownBuildingState();
					m_townBuildingState.Initialise(realmState, cell, reader, null);
					break;
				
				case Token.Path:
					m_pathState = new PathState();
					m_pathState.Initialise(realmState, reader);
					break;

				// The only way out of the loop; tokens without a case are skipped and reading
				// continues.
				case Token.StatesEnd:
					return true;
				}
			}
		}

		/// <summary>
		/// Runs only once scaffolding is gone: flags lowered by CreateUnderConstructionDisplay rise
		/// 7 units per second while their local y is still negative.
		/// </summary>
		void UpdateFlagPosition()
		{
			// Move Flag of structures that are being created
			if (m_flags != null && m_scaffolding == null)
			{
				if (m_flags.localPosition.y < 0)
				{
					m_flags.Translate(0, Time.deltaTime * 7f, 0);
				}
			}
		}

		/// <summary>
		/// Skipped while a grazing mobile is on the cell. If the cell is locked by an invader that
		/// is a raider camp, the camp cell's action is used instead, so a raid on this cell shows
		/// its bar here.
		/// </summary>
		protected virtual void UpdateProgressDisplay()
		{
			var grazerState = GridCell.Mobile != null ? GridCell.Mobile.Grazer : null;
			if (grazerState == null)
			{
				float roundsRemaining;
				CellActionType cellActionType;
				var cell = GridCell;
				if (GridCell.HasInvaderLock)
				{
					var invader = GridCell.HexGrid.GetCell((uint)GridCell.Invader);
					if (invader.IsRaiderCamp)
						cell = invader;
				}


				var progress = ClientRealmState.CellActionProgress(cell, out cellActionType, out roundsRemaining);
				// A raider camp's own action is not shown on the camp itself, only on the cells it
				// attacks.
				if (cellActionType != CellActionType.None && (!cell.IsRaiderCamp || cell != GridCell))
				{
					CreateCellActionProgressBar(progress, roundsRemaining, cellActionType);
				}
				else if (m_progressDisplay != null)
				{
					RemoveProgressDisplay();
				}


			// Burning effects last only while the shown action is raiding or looting; any other
			// action removes them.
			if (m_burningRef && cellActionType != CellActionType.Raiding && cellActionType != CellActionType.Looting)
				DestroyBurningUnderAttack();
			}
		}



		/// <summary>
		/// Sorts actions into those that show a bar, those that also drive the burning effect, and
		/// background actions that hide the bar; unlisted actions leave the current bar unchanged.
		/// </summary>
		void CreateCellActionProgressBar(float progress, float timeRemaining, CellActionType cellActionType)
		{
			switch (cellActionType)
			{
			case CellActionType.Clearing:
			case CellActionType.Construct:
			case CellActionType.Demolish:
			case CellActionType.Collecting:
			case CellActionType.Digging:
			case CellActionType.Prospecting:
			case CellActionType.Decay:
			case CellActionType.Ruin:
			case CellActionType.Douse:
			case CellActionType.Extracting:
			case CellActionType.Pledging:
			case CellActionType.Upgrading:
			case CellActionType.FillDam:
			case CellActionType.BuyingSheep:
			case CellActionType.BuyingCattle:
			case CellActionType.Freezing:
			case CellActionType.Shearing:
			case CellActionType.Butchering:
			case CellActionType.Trading:
			case CellActionType.Skinning:
			case CellActionType.Grazing:
			case CellActionType.ClearingGrazers:
			case CellActionType.Tracking:
			case CellActionType.Crafting:
				SetProgressDisplay(progress, timeRemaining, cellActionType);
			break;

				// A burning bar is hidden while the cell is being doused.
				case CellActionType.Burning:
				if (!GridCell.IsBeingDoused)
					SetProgressDisplay(progress, timeRemaining, cellActionType);
				break;

				// Looting drives the burning effect only on castles, but always shows the bar.
				case CellActionType.Looting:
				if (GridCell.IsCastle)
					SetProgressUnderAttack(progress);
				SetProgressDisplay(progress, timeRemaining, cellActionType);
			break;

			case CellActionType.Raiding:
				SetProgressUnderAttack(progress);
				SetProgressDisplay(progress, timeRemaining, cellActionType);
			break;

			case CellActionType.Propagate:
			case CellActionType.Producing:
			case CellActionType.CreatingWorker:
			case CellActionType.FireImmune:
			case CellActionType.WorkerLifetime:
			case CellActionType.SkilledWorkerLifetime:
			case CellActionType.Cursing:
			case CellActionType.BeingCursed:
			RemoveProgressDisplay();
			break;

			default:
			break;
			}
		}

		/// <summary>
		/// Picks what burns: the wall model between this cell and its invader when one exists,
		/// otherwise this model. Progress is remapped first: with a wall it is doubled (0.3 becomes
		/// 0.6); with a raider camp that is a wall it becomes 2p - 1 (0.75 becomes 0.5).
		/// </summary>
		private void SetProgressUnderAttack(float progress)
		{
			GameObject wall = null;
			var enemy = GridCell.HexGrid.GetCell((uint)GridCell.Invader);
			var perimeterType = GridCell.HexGrid.GetPerimeter(GridCell, enemy);
			if (perimeterType == PerimeterType.OuterWall || perimeterType == PerimeterType.InnerWall)
			{
				var wallKey = HexGrid.GetUniqueIndexOfCells(GridCell, enemy);
				var clientGrid = (ClientHexGrid)GridCell.HexGrid;
				wall = clientGrid.ClientPerimeterRenderer.GetWallModel(wallKey);
			}

			if (wall)
			{
				progress *= 2f;
			}
			else if (((ClientRaiderCampStructure)enemy.Structure).IsWall)
			{
				progress = progress * 2f - 1f;
			}

			// If the target changed, for example a wall appeared or was destroyed, the old burning
			// objects are removed and rebuilt below.
			if (m_burningModel)
			{
				if (m_burningModel != (wall ?? Model))
					DestroyBurningUnderAttack();
			}

			if (m_burningParticles == null)
			{
				m_burningParticles = new List<GameObject>();
				var wallName = wall ? wall.name : string.Empty;
				foreach (var burnModel in ClientRealm.BurningSettings.BurningRef)
				{
					// Reference names are "RE_Burning", one separator character, then a suffix
					// matched against the wall or model name; each match overwrites the chosen
					// reference, so the last one wins.
					var name = burnModel.name.Substring("RE_Burning".Length + 1);
					var doit = (wall && wallName.Contains(name)) || (!wall && Model.name.Contains(name));
					if (doit)
					{
						m_burningRef = burnModel;
						m_burningModel = wall ?? Model;
						BurningTransform = m_burningModel.transform;

						// The shader swap applies only to non-castle structures burning without a
						// wall; its height is the mean local y of the reference's children.
						if (!GridCell.IsCastle && !wall)
						{
							m_burningHeight = 0;
							for (int  i = 0; i < m_burningRef.transform.childCount; i++)
							{
								m_burningHeight += m_burningRef.transform.GetChild(i).localPosition.y;
							}
							m_burningHeight /= m_burningRef.transform.childCount;

							// The material is taken from the model's child with the same name as
							// the model; without such a child only particles are shown.
							var child = Model.transform.FindChild(Model.name);
							if (child)
							{
								m_burningMaterial = GameObject.Instantiate(child.GetComponent<MeshRenderer>().material) as Material;
								m_burningMaterial.shader = ClientRealm.BurningSettings.Shader;
								m_burningMaterial.SetTexture("_NoiseFire", ClientRealm.BurningSettings.NoiseFire);
								m_burningMaterial.SetTexture("_NoiseBlack", ClientRealm.BurningSettings.NoiseBlack);
								m_burningMaterial.SetFloat("_Height", m_burningHeight);
								m_burningMaterial.SetFloat("_Size", m_burningHeight * 0.5f * progress);

								// Keep this material to set it back when the building stop burning
								m_burningKeepSourceMaterial = child.GetComponent<MeshRenderer>().material;
								child.GetComponent<MeshRenderer>().material = m_burningMaterial;
							}
						}
					}
				}
			}

			if (m_burningMaterial)
			{
				// _Amount reaches 1 at half progress: 0.3 gives 0.6, 0.6 gives 1.
				var amount = Mathf.Min(1, progress * 2);
				m_burningMaterial.SetFloat("_Size", m_burningHeight * 0.5f * progress);
				m_burningMaterial.SetFloat("_Amount", amount);
			}

			if (m_burningRef)
			{
				// Child i of the reference spawns a fire once min(1, progress + 0.25) reaches i /
				// childCount. With 4 children and progress 0.3 the value is 0.55, so children 0, 1
				// and 2 burn and child 3 waits for 0.75. Particles are added in order, so the list
				// count marks the next child to spawn.
				var value = Mathf.Min(1, progress + 0.25f);
				for (int i = 0; i < m_burningRef.transform.childCount; i++)
				{
					if (value >= (1f / m_burningRef.transform.childCount * i) && i >= m_burningParticles.Count)
					{
						var model = m_burningRef.transform.GetChild(i);
						var obj = GameObject.Instantiate(ClientRealm.BurningSettings.Particles[UnityEngine.Random.Range(0, ClientRealm.BurningSettings.Particles.Length)]) as GameObject;
						obj.transform.parent = wall ? wall.transform : Model.transform;
						obj.transform.localPosition = model.localPosition;
						m_burningParticles.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Restores the model's original material and destroys the burning copy, then removes all
		/// fire particles and the chosen reference; safe to call when nothing is burning.
		/// </summary>
		void DestroyBurningUnderAttack()
		{
			if (Model && m_burningMaterial)
			{
				var child = Model.transform.FindChild(Model.name);
				if (child) // Set back the source material
				{
					child.GetComponent<MeshRenderer>().material = m_burningKeepSourceMaterial;
					m_burningKeepSourceMaterial = null;

					GameObject.Destroy(m_burningMaterial);
					m_burningMaterial = null;
				}
			}

			m_burningHeight = 0;
			if (m_burningParticles != null)
			{
				foreach (var obj in m_burningParticles)
				{
					GameObject.Destroy(obj);
				}
				m_burningParticles.Clear();

				m_burningRef = null;
				m_burningParticles = null;
			}
			m_burningModel = null;
		}

		/// <summary>
		/// Removing a bar whose last action was Construct fires OnConstructionComplete; without a
		/// bar nothing happens, so the hook fires once per construction bar.
		/// </summary>
		void RemoveProgressDisplay()
		{
			if (m_progressDisplay != null)
			{
				if (m_progressAction == CellActionType.Construct)
				{
					OnConstructionComplete();
				}

				m_progressDisplay.Destroy();
				m_progressDisplay = null;
				m_progressAction = CellActionType.None;
			}
		}

		void SetProgressDisplay(float progress, float timeRemaining, CellActionType actionType)
		{
			m_progressAction = actionType;

			var uiSettings = ClientRealm.RealmUISettings;
			var uiBarDefaultPixelWidth = uiSettings.UIConstructionProgressBarWidth;

			if (m_progressDisplay == null)
			{
				m_progressDisplay = new GridCellProgressBar(null);
			}

			m_progressDisplay.PixelWidth = uiBarDefaultPixelWidth;
			// The value never drops below 4 pixels' worth: with a 200-pixel bar the minimum is 4 /
			// 200 = 0.02, so a just-started action still shows a sliver.
			m_progressDisplay.Value = Mathf.Max(4f / uiSettings.UIConstructionProgressBarWidth, progress);
			// The colour is chosen by the realm state from the time remaining.
			m_progressDisplay.Colour = ClientRealmState.ProgressBarColor(ClientRealm.RealmUISettings, timeRemaining, false);

			UpdateProgressBarPosition();
		}


		/// <summary>
		/// Adds scaffolding at the cell, darkens the model and drops its first "_flags" child by
		/// FlagMoveDistance; does nothing if scaffolding already exists.
		/// </summary>
		void CreateUnderConstructionDisplay()
		{
			if (m_scaffolding != null)
			{
				return;
			}

			var settings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;
			m_scaffolding = (GameObject)GameObject.Instantiate(settings.GetScaffolding(GridCell));
			m_scaffolding.transform.parent = ClientGridCell.GroupNode;
			m_scaffolding.transform.position = ((ClientGridCell)GridCell).Position;

			if (Model != null)
			{
				SetDarkenedLook(true);

				foreach (Transform child in Model.transform)
				{
					if (child.name.EndsWith("_flags"))
					{
						m_flags = child;
						m_flags.transform.Translate(0, -FlagMoveDistance, 0);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes the scaffolding and undoes the darkening; the flags are left for
		/// UpdateFlagPosition to raise.
		/// </summary>
		void DestroyUnderConstructionDisplay()
		{
			// Destroy under construction display
			if (m_scaffolding != null)
			{
				GameObject.Destroy(m_scaffolding);
				m_scaffolding = null;
	
				if (Model != null)
				{
					SetDarkenedLook(false);
				}
			}
		}

		/// <summary>
		/// Progress runs first so the bar and burning state exist before CreateDisplay builds the
		/// model and scaffolding.
		/// </summary>
		void SetImmediateDisplayState()
		{
			UpdateProgressDisplay();
			CreateDisplay();
		}
	}
}
