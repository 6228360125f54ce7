/*
 * Presents one battle unit on the client. It builds a SoldierView per soldier of the UnitModel.
 * Depending on the platform's soldier technique, it either merges the soldiers' skinned renderers
 * into one or two combined meshes, or batches camera-facing sprites into one mesh each frame.
 * FramestepUpdate is the per-frame driver: it reads the model's current state and keeps the
 * soldiers, charge-boost icon and label, highlight, banner pennants and swarm effects in step with
 * it, caching last-seen values so pennant materials change only when something differs.
 * FrameStepPostUpdate runs afterwards to aim soldiers, and Destroy tears down the meshes,
 * soldiers, swarm objects and charge label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KingdomsBattle;

namespace KingdomsClient
{
	/// <summary>
	/// IsAlive, Type and ID below forward to the model, so code holding the TroopView base sees
	/// model values; ID narrows UniqueID to int.
	/// </summary>
	public class UnitView : TroopView
	{
		/// <summary>
		/// Ids of the unit option buttons that are no power (the swap and taunt buttons use
		/// PowerType.Swap and PowerType.Taunt), past every PowerType value.
		/// </summary>
		public enum Button
		{
			ShootMode = (int)PowerType.Taunt + 1,
			ActiveSkill
		}

		/// <summary>
		/// Commands for ParticlesAction: Play starts each system, PlayLoop turns looping on and
		/// then starts it, and Unloop only clears looping, so a running system stops after its
		/// current cycle rather than at once.
		/// </summary>
		private enum ParticleAction
		{
			Play,
			PlayLoop,
			Unloop
		}

		/// <summary>
		/// One billboard queued by AddSprite for the current frame: where to draw it, which entry
		/// of m_sprites to use, and a value that CreateSpriteMesh writes into the vertex colour
		/// alpha.
		/// </summary>
		private struct SpriteIndex
		{
			public Vector3 Pos;

			public int Index;

			public float Dead;
		}

		/// <summary>
		/// One atlas frame read by CreateSprites. Coords holds the UV corners and Distances the
		/// corner offsets from the sprite position, both in the order low-low, low-high, high-high,
		/// high-low, so CreateSpriteMesh can pair them by index.
		/// </summary>
		private class Sprite
		{
			public Vector3 Offset;

			public Vector2 Size;

			public readonly Vector2[] Coords = new Vector2[4];

			public readonly Vector2[] Distances = new Vector2[4];
		}

		/// <summary>
		/// Height of the local bounds given to combined skinned meshes, used both at creation and
		/// when the bounds are enlarged.
		/// </summary>
		private const float DefaultBoundsHeight = 4f;

		public const float SpriteFrameRate = 0.1f;

		/// <summary>
		/// One frame list per BattleAnimCategoryType, indexed by the category's integer value;
		/// filled only in sprite mode, and each entry is the frame number from the data file
		/// multiplied by 4.
		/// </summary>
		public readonly List<int[]> SpriteAnims = new List<int[]>();

		/// <summary>
		/// Guard for Enable and Disable, so repeated calls in the same direction do nothing; starts
		/// true.
		/// </summary>
		private bool m_enable = true;

		/// <summary>
		/// Centre seen on the previous FramestepUpdate, compared with the current one to detect a
		/// teleport while the unit waits.
		/// </summary>
		private Vector2D m_lastCentrePosition;

		/// <summary>
		/// Root object for this unit; its active state follows the model's Enabled flag through
		/// m_transformEnabled.
		/// </summary>
		private readonly Transform m_transform;

		/// <summary>
		/// This field and the three after it hold the last power, used-power count, frightened flag
		/// and active-skill flag seen by FramestepUpdate. Any difference from the model refreshes
		/// the pennants, and a change of power or count also restarts the swarm effect.
		/// </summary>
		private PowerType m_activePower;

		private int m_usedPowerCount;

		private bool m_activeSkill;

		private bool m_frightened;

		private Transform m_highlightIcon;

		private Transform m_bannerTransform;

		private Transform m_bannerPoleTransform;

		private GameObject m_bannerPennant;

		private GameObject m_bannerSkillPennant;

		private Material m_bannerPennantMaterial;

		private Material m_bannerSkillPennantMaterial;

		private Material m_bannerFlagMaterial;

		/// <summary>
		/// Projector icon at the unit's front while a charge boost is possible; created on demand
		/// in FramestepUpdate, for the player army only.
		/// </summary>
		private Transform m_chargingIcon;

		/// <summary>
		/// Starts as the opposite of the model's Enabled, so the first FramestepUpdate always sees
		/// a difference and sets the root's active state.
		/// </summary>
		private bool m_transformEnabled;

		private bool m_highlightEnabled;

		private UILabel m_chargeBoostLabel;

		private UISprite m_chargeBoostSprite;

		/// <summary>
		/// Charge attack value frozen when the label fade starts. While it is 0, the label falls
		/// back to the live ChargeBoost.
		/// </summary>
		private float m_chargeAttackValue;

		/// <summary>
		/// Fade timers: 0 means not fading. Setting a tiny positive value starts a fade, and
		/// UpdateChargeBoostLabel then advances it every frame.
		/// </summary>
		private float m_chargeAttackValueFadeTime;

		private float m_chargeIconValueFadeTime;

		/// <summary>
		/// Pulse timer for the projector size; it only advances while ChargeBoost is positive.
		/// </summary>
		private float m_chargeIconValueStartTime;

		/// <summary>
		/// Projector size of the prefab, used as the base that the pulse adds to.
		/// </summary>
		private float m_chargeIconScale;

		/// <summary>
		/// Gap from the icon to its target this frame. While the fade time is 0 it is added in
		/// full, so the icon lands exactly on the target.
		/// </summary>
		private Vector3 m_chargeIconVel;

		/// <summary>
		/// World position of the charge label, updated only until the fade starts, so a fading
		/// label stays where the charge ended.
		/// </summary>
		private Vector3 m_labelPos;

		private GameObject m_swarmBees;

		private GameObject m_goSwarmExplosion;

		private GameObject m_goSwarmProjectile;

		/// <summary>
		/// Where the swarm projectile starts its flight; SwarmUpdate interpolates from here to the
		/// unit.
		/// </summary>
		private Vector3 m_swarmStartPosition;

		/// <summary>
		/// Time left on the swarm power when it began, the reference for SwarmUpdate's phases.
		/// </summary>
		private float m_swarmTotalTime;

		/// <summary>
		/// Set by CameraActualizePos and not cleared anywhere in this class. Once true,
		/// FramestepUpdate no longer moves the combined mesh to the model centre and skips the
		/// half-frame throttle.
		/// </summary>
		private bool m_isCameraPos;

		/// <summary>
		/// Sequence number drawn from ms_unitIndexCount by units that use a combined mesh; in
		/// half-frame mode its parity picks the battle steps on which the unit animates fully.
		/// </summary>
		private int m_unitIndex;

		private GameObject m_goMesh;

		private GameObject m_goSubMesh;

		/// <summary>
		/// Shared by every UnitView and only ever incremented, so each combined-mesh unit gets a
		/// distinct index.
		/// </summary>
		private static int ms_unitIndexCount = 0;

		private string[] m_categoryNames;

		/// <summary>
		/// Default bounds footprint: the global unit size plus 4 in x and plus 2 in the other axis.
		/// </summary>
		private readonly float m_defaultBoundsX;

		private readonly float m_defaultBoundsY;

		/// <summary>
		/// True until the combined-mesh bounds have been enlarged, which happens at most once.
		/// </summary>
		private bool m_hasDefaultBounds;

		private UnitView.Sprite[] m_sprites;

		/// <summary>
		/// Number of sprites queued by AddSprite since the last CreateSpriteMesh, which resets it
		/// to zero.
		/// </summary>
		private int m_spriteIndexIndex;

		/// <summary>
		/// Fixed capacity of 512 queued sprites per frame. AddSprite writes without checking, so a
		/// 513th sprite in one frame throws IndexOutOfRangeException.
		/// </summary>
		private readonly UnitView.SpriteIndex[] m_spriteIndex = new UnitView.SpriteIndex[512];

		public SoldierView[] Soldiers
		{
			get;
			private set;
		}

		public UnitModel Model
		{
			get;
			private set;
		}

		public float TimeAlive
		{
			get;
			private set;
		}

		/// <summary>
		/// Source renderer objects merged into a combined mesh. After merging they are destroyed in
		/// SingleMesh mode and deactivated in SingleMeshEffect mode.
		/// </summary>
		private readonly List<GameObject> m_disableObjects = new List<GameObject>();

		public override bool IsAlive
		{
			get
			{
				return this.Model.IsAlive;
			}
		}

		public override UnitType Type
		{
			get
			{
				return this.Model.Type;
			}
		}

		public override int ID
		{
			get
			{
				return (int)this.Model.UniqueID;
			}
		}

		/// <summary>
		/// Corners of the whole unit's box from the model's current state, mapped to global space
		/// by the battlefield's GlobalPosition. The Alive variants below use the model's alive box
		/// instead.
		/// </summary>
		public Vector3 BoundingBoxGlobalMin
		{
			get
			{
				return base.Army.Battlefield.GlobalPosition(this.Model.CurrentState.BoundingBoxMin.ToVector3());
			}
		}

		public Vector3 BoundingBoxGlobalMax
		{
			get
			{
				return base.Army.Battlefield.GlobalPosition(this.Model.CurrentState.BoundingBoxMax.ToVector3());
			}
		}

		private Vector3 AliveBoundingBoxGlobalMin
		{
			get
			{
				return base.Army.Battlefield.GlobalPosition(this.Model.CurrentState.AliveBoundingBoxMin.ToVector3());
			}
		}

		private Vector3 AliveBoundingBoxGlobalMax
		{
			get
			{
				return base.Army.Battlefield.GlobalPosition(this.Model.CurrentState.AliveBoundingBoxMax.ToVector3());
			}
		}

		private Vector3 FrontPositionGlobal
		{
			get
			{
				return base.Army.Battlefield.GlobalPosition(this.Model.CurrentState.FrontPosition.ToVector3());
			}
		}

		public Vector3 AliveCentrePositionGlobal
		{
			get
			{
				return base.Army.Battlefield.GlobalPosition(this.Model.AliveCentrePosition.ToVector3());
			}
		}

		/// <summary>
		/// Order matters. The soldier views must exist before CreateUniqueMesh, which reads their
		/// renderers. Disable runs after the merge, so with a combined mesh it hides only that mesh
		/// and not each soldier.
		/// </summary>
		public UnitView(UnitModel model, ArmyView army, Transform parentNode) : base(army)
		{
			this.Model = model;
			BattleSimulationGlobalSetup globalSettings = this.Model.Army.Battlefield.Simulation.GlobalSettings;
			this.m_transform = new GameObject("Unit " + model.Type + " " + model.UniqueID).transform;
			this.m_transform.parent = parentNode;
			this.m_transform.localPosition = Vector3.zero;
			this.m_transform.localRotation = Quaternion.identity;
			this.m_transformEnabled = !model.CurrentState.Enabled;
			// Example: a global unit size of 10 by 6 gives default bounds of 14 by 8.
			this.m_defaultBoundsX = globalSettings.UnitSizeX + 4;
			this.m_defaultBoundsY = globalSettings.UnitSizeY + 2;
			this.m_hasDefaultBounds = true;
			// Sprite data and the sprite mesh object are set up before any soldier view exists.
			if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
			{
				this.CreateSprites();
			}
			int numSoldiers = model.Soldiers.Length;
			this.Soldiers = new SoldierView[numSoldiers];
			for (int i = 0; i < numSoldiers; i++)
			{
				this.Soldiers[i] = new SoldierView(model.Soldiers[i], this, this.m_transform);
			}
			PlatformQualitySettings.ESoldiersTech soldiersTech = Client.PlatformQualitySettings.SoldiersTech;
			// Both single-mesh techniques merge meshes; they differ only in how
			// CreateUniqueMeshDisableSoldiers treats the source renderers.
			if (soldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMesh || soldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMeshEffect)
			{
				this.CreateUniqueMesh();
				if (!this.Model.CurrentState.Enabled)
				{
					this.Disable();
				}
			}
			// The centre starts exactly at the model's alive centre; later frames ease it.
			this.CentrePosition = this.Model.AliveCentrePosition.ToVector3();
			this.CreateHighlight();
			this.CreateBanner();
		}

		/// <summary>
		/// Merges the renderer at position index of every soldier into one skinned mesh. Bone
		/// weights are shifted by the bone count of the renderers before it, so they index the
		/// concatenated bone array; e.g. if the first renderer has 20 bones, bone 3 of the second
		/// renderer becomes 23. The first soldier's material is used for the whole mesh, and with
		/// no soldiers the renderers[0] read throws.
		/// </summary>
		private GameObject CreateUniqueMesh(int index)
		{
			List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
			List<Transform> allBones = new List<Transform>();
			List<BoneWeight> allBoneWeights = new List<BoneWeight>();
			List<CombineInstance> combineInstances = new List<CombineInstance>();
			SoldierView[] soldiers = this.Soldiers;
			for (int i = 0; i < soldiers.Length; i++)
			{
				SoldierView soldierView = soldiers[i];
				// An inactive soldier is still merged; it is first placed 10 units down from its
				// parent.
				if (!NGUIHelpers.GetActive(soldierView.Transform.gameObject))
				{
					soldierView.Transform.localPosition = Vector3.up * -10f;
				}
				// GetComponentsInChildren skips inactive objects, so an inactive soldier is
				// switched on just long enough to read its renderers and then switched back off.
				bool active = NGUIHelpers.GetActive(soldierView.Transform.gameObject);
				if (!active)
				{
					soldierView.Transform.gameObject.SetActive(true);
				}
				SkinnedMeshRenderer[] soldierRenderers = soldierView.Transform.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				// Each soldier must have more than index skinned renderers, or this indexing
				// throws.
				renderers.Add(soldierRenderers[index]);
				if (!active)
				{
					soldierView.Transform.gameObject.SetActive(false);
				}
			}
			Material sharedMaterial = renderers[0].sharedMaterial;
			int boneOffset = 0;
			foreach (SkinnedMeshRenderer renderer in renderers)
			{
				BoneWeight[] boneWeights = renderer.sharedMesh.boneWeights;
				for (int j = 0; j < boneWeights.Length; j++)
				{
					BoneWeight boneWeight = boneWeights[j];
					boneWeight.boneIndex0 += boneOffset;
					boneWeight.boneIndex1 += boneOffset;
					boneWeight.boneIndex2 += boneOffset;
					boneWeight.boneIndex3 += boneOffset;
					allBoneWeights.Add(boneWeight);
				}
				// The offset grows by this renderer's bone count after its weights have been
				// shifted, so the next renderer starts after these bones.
				boneOffset += renderer.bones.Length;
				Transform[] bones = renderer.bones;
				for (int j = 0; j < bones.Length; j++)
				{
					allBones.Add(bones[j]);
				}
				CombineInstance combineInstance = default(CombineInstance);
				combineInstance.mesh = renderer.sharedMesh;
				// Passing the world matrix bakes each soldier's current world placement into the
				// combined vertices.
				combineInstance.transform = renderer.transform.localToWorldMatrix;
				combineInstances.Add(combineInstance);
				// Recorded so the source renderer can be destroyed or hidden once every merge is
				// done.
				this.m_disableObjects.Add(renderer.gameObject);
			}
			GameObject meshObject = new GameObject(this.m_transform.gameObject.name + "SingleMesh");
			List<Matrix4x4> bindposes = new List<Matrix4x4>();
			// One bind pose is built per bone, in the same order as allBones, so that bone i matches
			// bind pose i.
			foreach (Transform bone in allBones)
			{
				bindposes.Add(bone.worldToLocalMatrix * meshObject.transform.worldToLocalMatrix);
			}
			SkinnedMeshRenderer skinnedMeshRenderer = meshObject.AddComponent<SkinnedMeshRenderer>();
			// The renderer keeps fixed local bounds, centred one unit up and sized from the
			// defaults, rather than updating them off screen; SetEnlargedBounds widens them later.
			skinnedMeshRenderer.updateWhenOffscreen = false;
			skinnedMeshRenderer.localBounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(this.m_defaultBoundsX, DefaultBoundsHeight, this.m_defaultBoundsY));
			skinnedMeshRenderer.sharedMesh = new Mesh();
			// Merging into a single submesh with transforms applied yields one draw with the
			// single shared material.
			skinnedMeshRenderer.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
			skinnedMeshRenderer.sharedMaterial = sharedMaterial;
			skinnedMeshRenderer.bones = allBones.ToArray();
			skinnedMeshRenderer.sharedMesh.boneWeights = allBoneWeights.ToArray();
			skinnedMeshRenderer.sharedMesh.bindposes = bindposes.ToArray();
			skinnedMeshRenderer.sharedMesh.RecalculateBounds();
			return meshObject;
		}

		/// <summary>
		/// SingleMesh destroys the merged source renderers; SingleMeshEffect only deactivates them.
		/// </summary>
		private void CreateUniqueMeshDisableSoldiers()
		{
			foreach (GameObject sourceObject in this.m_disableObjects)
			{
				if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMesh)
				{
					UnityEngine.Object.Destroy(sourceObject);
				}
				else
				{
					sourceObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Cavalry get a second combined mesh from each soldier's renderer at position 1, parented
		/// to the first, so hiding or moving the first carries it along. The sources are disabled
		/// only after both merges, because destroying them earlier would take away the renderers
		/// the second merge reads.
		/// </summary>
		private void CreateUniqueMesh()
		{
			this.m_unitIndex = UnitView.ms_unitIndexCount;
			UnitView.ms_unitIndexCount++;
			if (UnitTypeInfo.IsCavalry(this.Model.Type))
			{
				this.m_goMesh = this.CreateUniqueMesh(0);
				this.m_goSubMesh = this.CreateUniqueMesh(1);
				this.m_goSubMesh.transform.parent = this.m_goMesh.transform;
			}
			else
			{
				this.m_goMesh = this.CreateUniqueMesh(0);
			}
			this.CreateUniqueMeshDisableSoldiers();
		}

		/// <summary>
		/// Maps each animation category onto the smaller set used by sprite animations. Turns and
		/// transitions fall back to idle forms, directional variants collapse to one side or the
		/// front, and range transitions become RangeAim. Any category not listed, including Count,
		/// returns LocomoIdle.
		/// </summary>
		public static BattleAnimCategoryType BattleAnimCategorySprite(BattleAnimCategoryType type)
		{
			switch (type)
			{
			case BattleAnimCategoryType.LocomoIdle:
				return BattleAnimCategoryType.LocomoIdle;
			case BattleAnimCategoryType.LocomoAggro:
				return BattleAnimCategoryType.LocomoAggro;
			case BattleAnimCategoryType.LocomoSwap:
				return BattleAnimCategoryType.LocomoSwap;
			case BattleAnimCategoryType.LocomoWalk:
				return BattleAnimCategoryType.LocomoWalk;
			case BattleAnimCategoryType.LocomoRun:
				return BattleAnimCategoryType.LocomoRun;
			case BattleAnimCategoryType.LocomoSprint:
				return BattleAnimCategoryType.LocomoSprint;
			case BattleAnimCategoryType.LocomoTurnLeft90:
				return BattleAnimCategoryType.LocomoIdle;
			case BattleAnimCategoryType.LocomoTurnRight90:
				return BattleAnimCategoryType.LocomoIdle;
			case BattleAnimCategoryType.LocomoTurn180:
				return BattleAnimCategoryType.LocomoIdle;
			// Panic start and end both show the panic loop.
			case BattleAnimCategoryType.LocomoPanicStart:
				return BattleAnimCategoryType.LocomoPanic;
			case BattleAnimCategoryType.LocomoPanic:
				return BattleAnimCategoryType.LocomoPanic;
			case BattleAnimCategoryType.LocomoPanicEnd:
				return BattleAnimCategoryType.LocomoPanic;
			case BattleAnimCategoryType.LocomoMeleeIdle:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoMeleeAggro:
				return BattleAnimCategoryType.LocomoMeleeAggro;
			case BattleAnimCategoryType.LocomoMeleeFightIdle:
				return BattleAnimCategoryType.LocomoMeleeFightIdle;
			case BattleAnimCategoryType.LocomoMeleeFightAggro:
				return BattleAnimCategoryType.LocomoMeleeFightAggro;
			case BattleAnimCategoryType.LocomoMeleeRun:
				return BattleAnimCategoryType.LocomoMeleeRun;
			// Melee turns, run-to-stand and the flee transitions all show melee idle; only the
			// flee run keeps its own category.
			case BattleAnimCategoryType.LocomoMeleeRunToStand:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoMeleeTurnLeft90:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoMeleeTurnRight90:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoMeleeTurn180:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoFleeDropWeapon:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoFleeTurnLeft90:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoFleeTurnRight90:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoFleeTurn180:
				return BattleAnimCategoryType.LocomoMeleeIdle;
			case BattleAnimCategoryType.LocomoFleeRun:
				return BattleAnimCategoryType.LocomoFleeRun;
			case BattleAnimCategoryType.DefendDieOnFire:
				return BattleAnimCategoryType.DefendDieOnFire;
			case BattleAnimCategoryType.LocomoDieOnFireMoving:
				return BattleAnimCategoryType.DefendDieOnFire;
			// Moving arrow and spear deaths reuse the stationary front arrow death.
			case BattleAnimCategoryType.LocomoDieArrowMoving:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.LocomoDieSpearMovingFront:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.LocomoDieSpearMovingLeft:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.LocomoDieSpearMovingRight:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.LocomoDieSpearMovingRear:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.CavalryChargeKillCavalry:
				return BattleAnimCategoryType.CavalryChargeKillCavalry;
			case BattleAnimCategoryType.ChargeKill:
				return BattleAnimCategoryType.ChargeKill;
			case BattleAnimCategoryType.ChargeDie:
				return BattleAnimCategoryType.ChargeDie;
			case BattleAnimCategoryType.ChargeDieStationary:
				return BattleAnimCategoryType.ChargeDie;
			// MidCentre and the left-named variants map to MidLeft; the right-named, HighCentre
			// and 180 variants map to MidRight.
			case BattleAnimCategoryType.AttackHitMidLeft:
				return BattleAnimCategoryType.AttackHitMidLeft;
			case BattleAnimCategoryType.AttackHitMidRight:
				return BattleAnimCategoryType.AttackHitMidRight;
			case BattleAnimCategoryType.AttackHitMidCentre:
				return BattleAnimCategoryType.AttackHitMidLeft;
			case BattleAnimCategoryType.AttackHitHighCentreRight90:
				return BattleAnimCategoryType.AttackHitMidRight;
			case BattleAnimCategoryType.AttackHitHighCentreLeft90:
				return BattleAnimCategoryType.AttackHitMidLeft;
			case BattleAnimCategoryType.AttackHitHighCentre180:
				return BattleAnimCategoryType.AttackHitMidRight;
			case BattleAnimCategoryType.AttackHitHighLeft:
				return BattleAnimCategoryType.AttackHitMidLeft;
			case BattleAnimCategoryType.AttackHitHighRight:
				return BattleAnimCategoryType.AttackHitMidRight;
			case BattleAnimCategoryType.AttackHitHighCentre:
				return BattleAnimCategoryType.AttackHitMidRight;
			// Front cavalry-on-infantry variants reuse the rear animation for the same side.
			// Misses, and cavalry-on-cavalry hits and kills, reuse the infantry hit or kill for
			// the same side.
			case BattleAnimCategoryType.CavalryAttackInfantryHitLeftFront:
				return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
			case BattleAnimCategoryType.CavalryAttackInfantryHitRightFront:
				return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
			case BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear:
				return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
			case BattleAnimCategoryType.CavalryAttackInfantryHitRightRear:
				return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
			case BattleAnimCategoryType.CavalryAttackInfantryKillLeftFront:
				return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
			case BattleAnimCategoryType.CavalryAttackInfantryKillRightFront:
				return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
			case BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear:
				return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
			case BattleAnimCategoryType.CavalryAttackInfantryKillRightRear:
				return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
			case BattleAnimCategoryType.CavalryAttackInfantryMissLeftFront:
				return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
			case BattleAnimCategoryType.CavalryAttackInfantryMissRightFront:
				return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
			case BattleAnimCategoryType.CavalryAttackInfantryMissLeftRear:
				return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
			case BattleAnimCategoryType.CavalryAttackInfantryMissRightRear:
				return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
			case BattleAnimCategoryType.CavalryAttackCavalryHitMidLeft:
				return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
			case BattleAnimCategoryType.CavalryAttackCavalryHitMidRight:
				return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
			case BattleAnimCategoryType.CavalryAttackCavalryHitHighLeft:
				return BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
			case BattleAnimCategoryType.CavalryAttackCavalryHitHighRight:
				return BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
			case BattleAnimCategoryType.CavalryAttackCavalryKillLeft:
				return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
			case BattleAnimCategoryType.CavalryAttackCavalryKillRight:
				return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
			case BattleAnimCategoryType.AttackMiss:
				return BattleAnimCategoryType.AttackMiss;
			case BattleAnimCategoryType.AttackKillMid:
				return BattleAnimCategoryType.AttackKillMid;
			// All high kills collapse to the mid kill, and cavalry mid hits and kills to the high
			// ones.
			case BattleAnimCategoryType.AttackKillHighLeft:
				return BattleAnimCategoryType.AttackKillMid;
			case BattleAnimCategoryType.AttackKillHighRight:
				return BattleAnimCategoryType.AttackKillMid;
			case BattleAnimCategoryType.AttackKillHighCentre:
				return BattleAnimCategoryType.AttackKillMid;
			case BattleAnimCategoryType.AttackCavalryHitMid:
				return BattleAnimCategoryType.AttackCavalryHitHigh;
			case BattleAnimCategoryType.AttackCavalryHitHigh:
				return BattleAnimCategoryType.AttackCavalryHitHigh;
			case BattleAnimCategoryType.AttackCavalryKillMid:
				return BattleAnimCategoryType.AttackCavalryKillHigh;
			case BattleAnimCategoryType.AttackCavalryKillHigh:
				return BattleAnimCategoryType.AttackCavalryKillHigh;
			// Blocks collapse the same way as hits: centre and left variants to MidLeft, right,
			// HighCentre and 180 variants to MidRight.
			case BattleAnimCategoryType.DefendBlockMidLeft:
				return BattleAnimCategoryType.DefendBlockMidLeft;
			case BattleAnimCategoryType.DefendBlockMidRight:
				return BattleAnimCategoryType.DefendBlockMidRight;
			case BattleAnimCategoryType.DefendBlockMidCentre:
				return BattleAnimCategoryType.DefendBlockMidLeft;
			case BattleAnimCategoryType.DefendBlockHighCentreLeft90:
				return BattleAnimCategoryType.DefendBlockMidLeft;
			case BattleAnimCategoryType.DefendBlockHighCentreRight90:
				return BattleAnimCategoryType.DefendBlockMidRight;
			case BattleAnimCategoryType.DefendBlockHighCentre180:
				return BattleAnimCategoryType.DefendBlockMidRight;
			case BattleAnimCategoryType.DefendBlockHighLeft:
				return BattleAnimCategoryType.DefendBlockMidLeft;
			case BattleAnimCategoryType.DefendBlockHighRight:
				return BattleAnimCategoryType.DefendBlockMidRight;
			case BattleAnimCategoryType.DefendBlockHighCentre:
				return BattleAnimCategoryType.DefendBlockMidRight;
			case BattleAnimCategoryType.DefendDodge:
				return BattleAnimCategoryType.DefendDodge;
			// High and mid deaths share DefendDieMid; arrow and spear deaths from every direction
			// share DefendDieArrowFront, and impact deaths share DefendDieImpactFront.
			case BattleAnimCategoryType.DefendDieMid:
				return BattleAnimCategoryType.DefendDieMid;
			case BattleAnimCategoryType.DefendDieHighLeft:
				return BattleAnimCategoryType.DefendDieMid;
			case BattleAnimCategoryType.DefendDieHighRight:
				return BattleAnimCategoryType.DefendDieMid;
			case BattleAnimCategoryType.DefendDieHighCentre:
				return BattleAnimCategoryType.DefendDieMid;
			case BattleAnimCategoryType.DefendDieArrowFront:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieArrowBack:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieArrowLeft:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieArrowRight:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieSpearFront:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieSpearBack:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieSpearLeft:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieSpearRight:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.DefendDieImpactFront:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.DefendDieImpactBack:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.DefendDieImpactLeft:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.DefendDieImpactRight:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.DefendDieImpaleFront:
				return BattleAnimCategoryType.DefendDieImpaleFront;
			// Every cavalry block, left or right, against infantry or cavalry, becomes
			// CavalryDefendInfantryBlockHighLeft.
			case BattleAnimCategoryType.CavalryDefendInfantryBlockMidLeft:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendInfantryBlockMidRight:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendInfantryBlockHighRight:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendInfantryDieLeft:
				return BattleAnimCategoryType.CavalryDefendInfantryDieLeft;
			case BattleAnimCategoryType.CavalryDefendInfantryDieRight:
				return BattleAnimCategoryType.CavalryDefendInfantryDieRight;
			case BattleAnimCategoryType.CavalryDefendCavalryBlockMidLeft:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendCavalryBlockMidRight:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendCavalryBlockHighLeft:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendCavalryBlockHighRight:
				return BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft;
			case BattleAnimCategoryType.CavalryDefendCavalryDieLeft:
				return BattleAnimCategoryType.CavalryDefendInfantryDieLeft;
			case BattleAnimCategoryType.CavalryDefendCavalryDieRight:
				return BattleAnimCategoryType.CavalryDefendInfantryDieRight;
			// Every aim transition and every weapon swap shows the steady aim.
			case BattleAnimCategoryType.RangeIdleToAim:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.RangeAim:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.RangeAimToIdle:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.RangeFireToAim:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.RangeFireToIdle:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.RangeToMeleeWeapon:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.RangeAimToMeleeWeapon:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.MeleeToRangeWeapon:
				return BattleAnimCategoryType.RangeAim;
			case BattleAnimCategoryType.MeleeToRangeAimWeapon:
				return BattleAnimCategoryType.RangeAim;
			// Ranged deaths reuse the defend deaths of the same kind.
			case BattleAnimCategoryType.RangeDieArrowFront:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieArrowBack:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieArrowLeft:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieArrowRight:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieSpearFront:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieSpearBack:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieSpearLeft:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieSpearRight:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieImpactFront:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.RangeDieImpactBack:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.RangeDieImpactLeft:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.RangeDieImpactRight:
				return BattleAnimCategoryType.DefendDieImpactFront;
			case BattleAnimCategoryType.RangeDieImpaleFront:
				return BattleAnimCategoryType.DefendDieImpaleFront;
			case BattleAnimCategoryType.RangeDieArrowMoving:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieSpearMoving:
				return BattleAnimCategoryType.DefendDieArrowFront;
			case BattleAnimCategoryType.RangeDieOnFire:
				return BattleAnimCategoryType.DefendDieOnFire;
			case BattleAnimCategoryType.RangeDieOnFireMoving:
				return BattleAnimCategoryType.DefendDieOnFire;
			}
			return BattleAnimCategoryType.LocomoIdle;
		}

		/// <summary>
		/// Loads the unit type's animation data and atlas texture from Resources paths built from
		/// the type name. Animations holds a frame list for each category name, Size the atlas
		/// size, and Sprites one row per frame: x and y offset, then a UV rectangle as min x, min
		/// y, max x, max y. A missing animations asset leaves textAsset null, and reading its text
		/// throws.
		/// </summary>
		private void CreateSprites()
		{
			UnitType type = this.Model.Type;
			string typeName = type.ToString();
			TextAsset textAsset = Resources.Load("Battle/BA_character/sprite/" + typeName + "/" + typeName + "_Animations") as TextAsset;
			DataBlock dataBlock = new DataBlock(null, textAsset.text);
			this.m_categoryNames = new string[(int)BattleAnimCategoryType.Count];
			for (int i = 0; i < (int)BattleAnimCategoryType.Count; i++)
			{
				string categoryName = ((BattleAnimCategoryType)i).ToString();
				DataBlock categoryFrames = dataBlock["Animations"][categoryName];
				int[] frames = new int[categoryFrames.Count];
				for (int j = 0; j < frames.Length; j++)
				{
					// Frame numbers are multiplied by 4, e.g. frame 3 from the data is stored as
					// 12.
					frames[j] = categoryFrames[j].AsInt(0) * 4;
				}
				this.SpriteAnims.Add(frames);
				this.m_categoryNames[i] = categoryName;
			}
			Vector2 atlasSize = new Vector2(dataBlock["Size"][0].AsFloat(0f), dataBlock["Size"][1].AsFloat(0f));
			this.m_sprites = new UnitView.Sprite[dataBlock["Sprites"].Count];
			for (int j = 0; j < this.m_sprites.Length; j++)
			{
				UnitView.Sprite sprite = new UnitView.Sprite();
				DataBlock spriteData = dataBlock["Sprites"][j];
				// The x offset is negated and both offsets are scaled by 0.035, e.g. an offset of
				// (10, 20) becomes (-0.35, 0.7).
				sprite.Offset = new Vector3(-spriteData[0].AsFloat(0f), spriteData[1].AsFloat(0f), 0f) * 0.035f;
				Vector4 uvRect = new Vector4(spriteData[2].AsFloat(0f), spriteData[3].AsFloat(0f), spriteData[4].AsFloat(0f), spriteData[5].AsFloat(0f));
				// Size is the UV span times the atlas size, scaled the same way: a span of 0.25 on
				// a 512-wide atlas gives 128, then 4.48.
				sprite.Size = new Vector2((uvRect.z - uvRect.x) * atlasSize.x, (uvRect.w - uvRect.y) * atlasSize.y) * 0.035f;
				sprite.Coords[0] = new Vector2(uvRect.x, uvRect.y);
				sprite.Coords[1] = new Vector2(uvRect.x, uvRect.w);
				sprite.Coords[2] = new Vector2(uvRect.z, uvRect.w);
				sprite.Coords[3] = new Vector2(uvRect.z, uvRect.y);
				// Corner offsets are the sprite offset plus or minus half its size, in the same
				// corner order as Coords.
				sprite.Distances[0] = new Vector2(sprite.Offset.x - sprite.Size.x * 0.5f, sprite.Offset.y - sprite.Size.y * 0.5f);
				sprite.Distances[1] = new Vector2(sprite.Offset.x - sprite.Size.x * 0.5f, sprite.Offset.y + sprite.Size.y * 0.5f);
				sprite.Distances[2] = new Vector2(sprite.Offset.x + sprite.Size.x * 0.5f, sprite.Offset.y + sprite.Size.y * 0.5f);
				sprite.Distances[3] = new Vector2(sprite.Offset.x + sprite.Size.x * 0.5f, sprite.Offset.y - sprite.Size.y * 0.5f);
				this.m_sprites[j] = sprite;
			}
			// In sprite mode m_goMesh is this plain MeshFilter object, so Enable and Disable
			// toggle it alone; CameraActualizePos and FramestepUpdate's single-mesh branch never
			// run in this mode.
			this.m_goMesh = new GameObject("UnitTest");
			this.m_goMesh.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = this.m_goMesh.AddComponent<MeshRenderer>();
			// Reading material gives this renderer its own material instance, so the shader and
			// texture set here affect only this unit.
			meshRenderer.material.shader = Shader.Find("TWD_Battle/UnlitSoldierColourCutout");
			Texture2D texture = Resources.Load("Battle/BA_character/sprite/" + typeName + "/" + typeName + "_Texture") as Texture2D;
			meshRenderer.material.SetTexture("_MainTex", texture);
		}

		/// <summary>
		/// The sub mesh is destroyed before the mesh it is parented to, then the unit root, then
		/// each soldier view's own resources. Swarm objects are removed at once with false, rather
		/// than left to let their particles finish.
		/// </summary>
		public void Destroy()
		{
			if (this.m_goSubMesh != null)
			{
				UnityEngine.Object.Destroy(this.m_goSubMesh);
				this.m_goSubMesh = null;
			}
			if (this.m_goMesh != null)
			{
				UnityEngine.Object.Destroy(this.m_goMesh);
				this.m_goMesh = null;
			}
			UnityEngine.Object.Destroy(this.m_transform.gameObject);
			SoldierView[] soldiers = this.Soldiers;
			for (int i = 0; i < soldiers.Length; i++)
			{
				SoldierView soldierView = soldiers[i];
				soldierView.Destroy();
			}
			this.DestroySwarmObjects(false);
			if (this.m_chargeBoostLabel != null)
			{
				UnityEngine.Object.Destroy(this.m_chargeBoostLabel.gameObject);
				this.m_chargeBoostLabel = null;
			}
			if (this.m_chargeBoostSprite != null)
			{
				UnityEngine.Object.Destroy(this.m_chargeBoostSprite.gameObject);
				this.m_chargeBoostSprite = null;
			}
		}

		/// <summary>
		/// With a combined or sprite mesh present, only that mesh is hidden and the soldier views
		/// are left untouched; otherwise each soldier view is disabled.
		/// </summary>
		public void Disable()
		{
			if (!this.m_enable)
			{
				return;
			}
			this.m_enable = false;
			if (this.m_goMesh != null)
			{
				this.m_goMesh.SetActive(false);
				return;
			}
			SoldierView[] soldiers = this.Soldiers;
			for (int i = 0; i < soldiers.Length; i++)
			{
				SoldierView soldierView = soldiers[i];
				soldierView.Disable(false);
			}
		}

		/// <summary>
		/// Mirrors Disable. It is called from FramestepUpdate while the model is enabled and the
		/// camera manager has not finished.
		/// </summary>
		private void Enable()
		{
			if (this.m_enable)
			{
				return;
			}
			this.m_enable = true;
			if (this.m_goMesh != null)
			{
				this.m_goMesh.SetActive(true);
				return;
			}
			SoldierView[] soldiers = this.Soldiers;
			for (int i = 0; i < soldiers.Length; i++)
			{
				SoldierView soldierView = soldiers[i];
				soldierView.Enable();
			}
		}

		/// <summary>
		/// With rotate set, the position goes through GlobalPosition, otherwise it is used as
		/// given. Setting m_isCameraPos stops FramestepUpdate from moving the mesh afterwards. In
		/// the other soldier techniques the call does nothing.
		/// </summary>
		public void CameraActualizePos(Vector3 pos, bool rotate = true)
		{
			switch (Client.PlatformQualitySettings.SoldiersTech)
			{
			case PlatformQualitySettings.ESoldiersTech.SingleMesh:
			case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
				this.m_isCameraPos = true;
				this.m_goMesh.transform.position = (rotate ? base.Army.Battlefield.GlobalPosition(pos) : pos);
				// The combined mesh object is created without a parent, so its local and world
				// positions are the same space here.
				this.m_goMesh.transform.localPosition = this.m_goMesh.transform.position;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Builds one camera-facing quad per sprite queued by AddSprite: each corner is the sprite
		/// position plus its Distances along the camera's right and up axes. Each quad uses four
		/// vertices and two triangles (0,1,2 and 0,2,3); e.g. the third sprite uses vertices 8 to
		/// 11 and triangle slots 12 to 17. The queue is then reset, so the next frame starts empty.
		/// </summary>
		private void CreateSpriteMesh()
		{
			Vector3[] vertices = new Vector3[this.m_spriteIndexIndex * 4];
			Vector2[] uvs = new Vector2[this.m_spriteIndexIndex * 4];
			Color[] colours = new Color[this.m_spriteIndexIndex * 4];
			int[] triangles = new int[this.m_spriteIndexIndex * 6];
			Transform cameraTransform = Camera.main.transform;
			Vector3 cameraUp = cameraTransform.up;
			Vector3 cameraRight = cameraTransform.right;
			for (int i = 0; i < this.m_spriteIndexIndex; i++)
			{
				UnitView.SpriteIndex spriteIndex = this.m_spriteIndex[i];
				UnitView.Sprite sprite = this.m_sprites[spriteIndex.Index];
				Vector3 spritePosition = spriteIndex.Pos;
				int vertexIndex = i * 4;
				int triangleIndex = i * 6;
				triangles[triangleIndex] = vertexIndex;
				triangles[triangleIndex + 1] = vertexIndex + 1;
				triangles[triangleIndex + 2] = vertexIndex + 2;
				triangles[triangleIndex + 3] = vertexIndex;
				triangles[triangleIndex + 4] = vertexIndex + 2;
				triangles[triangleIndex + 5] = vertexIndex + 3;
				vertices[vertexIndex] = spritePosition + sprite.Distances[0].x * cameraRight + sprite.Distances[0].y * cameraUp;
				vertices[vertexIndex + 1] = spritePosition + sprite.Distances[1].x * cameraRight + sprite.Distances[1].y * cameraUp;
				vertices[vertexIndex + 2] = spritePosition + sprite.Distances[2].x * cameraRight + sprite.Distances[2].y * cameraUp;
				vertices[vertexIndex + 3] = spritePosition + sprite.Distances[3].x * cameraRight + sprite.Distances[3].y * cameraUp;
				uvs[vertexIndex] = sprite.Coords[0];
				uvs[vertexIndex + 1] = sprite.Coords[1];
				uvs[vertexIndex + 2] = sprite.Coords[2];
				uvs[vertexIndex + 3] = sprite.Coords[3];
				// Every sprite takes the army colour, with alpha carrying the sprite's Dead value.
				Color colour = base.Army.Colour;
				colour.a = spriteIndex.Dead;
				colours[vertexIndex] = colour;
				colours[vertexIndex + 1] = colour;
				colours[vertexIndex + 2] = colour;
				colours[vertexIndex + 3] = colour;
			}
			this.m_spriteIndexIndex = 0;
			Mesh mesh = this.m_goMesh.GetComponent<MeshFilter>().mesh;
			mesh.Clear();
			mesh.vertices = vertices;
			// Normals are all zero vectors of the right count.
			mesh.normals = new Vector3[vertices.Length];
			mesh.uv = uvs;
			mesh.colors = colours;
			mesh.triangles = triangles;
			// A fixed box 100 units wide, reaching 50 units each way from the origin, replaces
			// computed bounds.
			mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 100f);
			MeshRenderer meshRenderer = this.m_goMesh.GetComponent<MeshRenderer>();
			// The camera's forward direction is handed to the shader's _Offset each time the mesh
			// is rebuilt.
			meshRenderer.material.SetVector("_Offset", Camera.main.transform.forward);
		}

		/// <summary>
		/// Per-frame sync with the model, in this order: detect a teleport, re-enable if needed,
		/// throttle animation in single-mesh modes (possibly returning early), ease the centre,
		/// update soldiers, charge UI, pennants, swarm, charge icon, highlight, root state and
		/// banner, then the sprite mesh. timeLineJumpOccurred and a detected teleport reach the
		/// soldiers as one flag.
		/// </summary>
		public void FramestepUpdate(bool timeLineJumpOccurred)
		{
			// While waiting, a centre move with squared length over 5 since the last frame counts
			// as a teleport; e.g. a move of (2, 1) has squared length 5 and does not, while (2, 2)
			// with 8 does.
			bool teleportWithoutAnimation = this.Model.CurrentState.State == UnitModel.StateType.Wait && (this.Model.AliveCentrePosition - this.m_lastCentrePosition).MagnitudeSquared > (Fixed32)5;
			this.m_lastCentrePosition = this.Model.AliveCentrePosition;
			// The unit is only ever re-enabled here; hiding happens through Disable.
			if (this.Model.CurrentState.Enabled)
			{
				ClientBattle clientBattle = (ClientBattle)Client.Instance.ActiveComponent;
				if (!clientBattle.CameraManager.IsFinish())
				{
					this.Enable();
				}
			}
			switch (Client.PlatformQualitySettings.SoldiersTech)
			{
			case PlatformQualitySettings.ESoldiersTech.SingleMesh:
			case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
				if (this.m_goMesh != null && !this.m_isCameraPos)
				{
					this.m_goMesh.transform.position = base.Army.Battlefield.GlobalPosition(this.Model.AliveCentrePosition.ToVector3());
					this.m_goMesh.transform.localPosition = this.m_goMesh.transform.position;
					// Bounds are enlarged once, when the state first reaches March or a later
					// value in enum order, or during a slot change: the footprint grows to 15
					// times the default in x and 10 times in the other axis.
					if ((this.m_hasDefaultBounds && this.Model.CurrentState.State >= UnitModel.StateType.March) || this.Model.CurrentState.InSlotChange)
					{
						this.SetEnlargedBounds(this.m_goMesh);
						this.SetEnlargedBounds(this.m_goSubMesh);
						this.m_hasDefaultBounds = false;
					}
					// Stride 2 animates the unit fully on every other battle step; stride 1 does
					// so on every step. Slot change, charge, TakeAim, or being the range enemy of
					// the army's scout target raise the rate. Idle, Wait, MeleeWait and Dead
					// outside a slot change force stride 2 again, overriding those.
					if (Client.PlatformQualitySettings.BattleAnimationHalfFrames)
					{
						int stride = 2;
						if (this.Model.CurrentState.InSlotChange || this.Model.CurrentState.State == UnitModel.StateType.Charge || this.Model.CurrentState.ActivePowerType == PowerType.TakeAim || (this.Model.Army.ScoutPowerActive && this.Model.Army.CurrentState.ScoutPowerTargetUnit == this.Model.CurrentState.RangeEnemy))
						{
							stride = 1;
						}
						if (!this.Model.CurrentState.InSlotChange && (this.Model.CurrentState.State == UnitModel.StateType.Idle || this.Model.CurrentState.State == UnitModel.StateType.Wait || this.Model.CurrentState.State == UnitModel.StateType.MeleeWait || this.Model.CurrentState.State == UnitModel.StateType.Dead))
						{
							stride = 2;
						}
						// Example: unit index 5 with stride 2 runs fully on odd step counts. On
						// even ones, soldiers get only the minimum update and the rest of this
						// method, including banner and charge UI, is skipped. With stride 1 both
						// sides are 0, so no step is skipped.
						if (this.m_unitIndex % stride != base.Army.Battlefield.StepCount % stride)
						{
							SoldierView[] soldiers = this.Soldiers;
							for (int i = 0; i < soldiers.Length; i++)
							{
								SoldierView soldierView = soldiers[i];
								// On skipped steps, soldier animation culling is set to follow
								// renderer visibility.
								soldierView.Animation.cullingType = AnimationCullingType.BasedOnRenderers;
								soldierView.FramestepUpdateMinimum(timeLineJumpOccurred || teleportWithoutAnimation);
							}
							return;
						}
					}
				}
				break;
			}
			// TimeAlive only counts while the unit is alive. The centre moves 5 × deltaTime of the
			// remaining gap per frame, about 8% at 60 fps, and snaps fully once deltaTime reaches
			// 0.2.
			if (this.Model.IsAlive)
			{
				this.TimeAlive += Time.deltaTime;
				this.CentrePosition += (this.Model.AliveCentrePosition.ToVector3() - this.CentrePosition) * Mathf.Min(1f, 5f * Time.deltaTime);
			}
			SoldierView[] soldiers2 = this.Soldiers;
			for (int i = 0; i < soldiers2.Length; i++)
			{
				SoldierView soldierView = soldiers2[i];
				soldierView.FramestepUpdate(timeLineJumpOccurred || teleportWithoutAnimation);
			}
			Vector3 localTerrainPosition = base.Army.GetLocalTerrainPosition(this.CentrePosition);
			// Charge icon and label exist only for the player's own army.
			if (base.Army.IsPlayerArmy)
			{
				// The projector material is instantiated so this icon's colour and strength
				// settings don't change other icons sharing the prefab's material.
				if (this.Model.CanChargeBoost && this.m_chargingIcon == null)
				{
					this.m_chargingIcon = (UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.ChargingUnitIconPrefab) as GameObject).transform;
					this.m_chargingIcon.parent = base.Army.Battlefield.ArmiesRootNode;
					Projector projector = this.m_chargingIcon.gameObject.GetComponentInChildren<Projector>();
					projector.material = (UnityEngine.Object.Instantiate(projector.material) as Material);
					this.m_chargeIconScale = projector.orthographicSize;
					this.m_chargingIcon.gameObject.SetActive(true);
					this.m_chargeIconValueStartTime = 0f;
					this.m_chargeIconValueFadeTime = 0f;
					this.m_chargeAttackValueFadeTime = 0f;
					this.m_chargeAttackValue = 0f;
				}
				// The label and sprite are cloned under their prefabs' parents when charging
				// begins, but only once the charging icon exists.
				if (this.Model.IsCharging && this.m_chargeBoostLabel == null && this.m_chargingIcon != null)
				{
					Transform labelPrefab = base.Army.UnitBoostIconPrefab.transform;
					Transform label = (UnityEngine.Object.Instantiate(labelPrefab.gameObject) as GameObject).transform;
					label.parent = labelPrefab.parent;
					label.localScale = labelPrefab.localScale;
					this.m_chargeBoostLabel = label.GetComponent<UILabel>();
					this.m_chargeBoostLabel.gameObject.SetActive(true);
					Transform spritePrefab = base.Army.UnitBoostSpritePrefab.transform;
					Transform sprite = (UnityEngine.Object.Instantiate(spritePrefab.gameObject) as GameObject).transform;
					sprite.parent = spritePrefab.parent;
					sprite.localScale = spritePrefab.localScale;
					this.m_chargeBoostSprite = sprite.GetComponent<UISprite>();
					this.m_chargeBoostSprite.gameObject.SetActive(true);
				}
				else if (this.m_chargeBoostLabel != null && (!this.Model.IsAlive || (!this.Model.IsCharging && this.m_chargeIconValueFadeTime > 1f) || (!this.Model.CanChargeBoost && this.Model.CurrentState.ChargePhase == UnitModel.ChargePhase.Finish)))
				{
					// Reached when the label exists and the unit is dead, or it stopped charging
					// with the icon fade past 1, or it can no longer charge boost with its charge
					// phase at Finish; the charging icon is removed along with them.
					UnityEngine.Object.Destroy(this.m_chargeBoostLabel.gameObject);
					this.m_chargeBoostLabel = null;
					UnityEngine.Object.Destroy(this.m_chargeBoostSprite.gameObject);
					this.m_chargeBoostSprite = null;
					if (this.m_chargingIcon != null)
					{
						UnityEngine.Object.Destroy(this.m_chargingIcon.gameObject);
						this.m_chargingIcon = null;
					}
				}
				if (this.m_chargeBoostLabel != null)
				{
					this.UpdateChargeBoostLabel(localTerrainPosition);
				}
			}
			// Pennant materials and visibility are touched only when one of the cached values
			// differs from the model.
			if (this.m_usedPowerCount != this.Model.CurrentState.UsedPowerCount || this.m_activePower != this.Model.CurrentState.ActivePowerType || this.m_frightened != this.Model.Frightened || this.m_activeSkill != this.Model.HasActiveActiveSkill)
			{
				// The swarm is restarted only for a new power or a new use count, not for fear or
				// skill changes.
				if (this.m_usedPowerCount != this.Model.CurrentState.UsedPowerCount || this.m_activePower != this.Model.CurrentState.ActivePowerType)
				{
					this.SwarmSwitch(this.Model.CurrentState.ActivePowerType);
				}
				this.m_activePower = this.Model.CurrentState.ActivePowerType;
				this.m_frightened = this.Model.Frightened;
				this.m_activeSkill = this.Model.HasActiveActiveSkill;
				this.m_usedPowerCount = this.Model.CurrentState.UsedPowerCount;
				ClientBattleSetup battleSettings = ClientBattle.BattleSettings;
				// WarCry shows the skill pennant rather than the power pennant. Fright shows the
				// power pennant in FrightenedColour even with no power. When both flags are true
				// only the power pennant's colour is updated here, and the skill pennant keeps its
				// previous colour while both are shown.
				bool showPowerPennant = (this.m_activePower != PowerType.None && this.m_activePower != PowerType.WarCry) || this.m_frightened;
				bool showSkillPennant = this.m_activeSkill || this.m_activePower == PowerType.WarCry;
				if (showPowerPennant)
				{
					Color powerColour = this.m_frightened ? battleSettings.FrightenedColour : battleSettings.GetPowerColour(this.m_activePower);
					this.m_bannerPennantMaterial.SetColor("_Colour", powerColour);
				}
				else if (showSkillPennant)
				{
					Color skillColour = (this.m_activePower == PowerType.WarCry) ? battleSettings.GetPowerColour(this.m_activePower) : battleSettings.GetSkillColour(this.Model.ActiveSkillType);
					this.m_bannerSkillPennantMaterial.SetColor("_Colour", skillColour);
				}
				// The pole is raised whenever either pennant is visible.
				this.SetBannerPolePosition(showPowerPennant || showSkillPennant);
				this.m_bannerPennant.SetActive(showPowerPennant);
				this.m_bannerSkillPennant.SetActive(showSkillPennant);
			}
			// Runs every frame but returns at once unless the cached power is Swarm.
			this.SwarmUpdate();
			// While the fade time is 0 the factor is 1, so the icon jumps straight to the unit's
			// front plus ProjectorOffset each frame; once fading starts, it stays where it was.
			if (this.m_chargingIcon != null && this.m_chargeIconValueFadeTime == 0f)
			{
				Vector3 frontPosition = this.Model.CurrentState.FrontPosition.ToVector3();
				frontPosition = base.Army.GetLocalTerrainPosition(frontPosition);
				Vector3 iconTarget = frontPosition + ClientBattle.ProjectorOffset;
				this.m_chargeIconVel = iconTarget - this.m_chargingIcon.localPosition;
				this.m_chargingIcon.localPosition += this.m_chargeIconVel * (1f - this.m_chargeIconValueFadeTime);
			}
			// The highlight is switched on or off only when the Highlight flag changes, and
			// repositioned every frame while shown.
			if (this.m_highlightEnabled != this.Highlight)
			{
				this.m_highlightEnabled = this.Highlight;
				this.m_highlightIcon.gameObject.SetActive(this.m_highlightEnabled);
			}
			if (this.m_highlightEnabled)
			{
				this.m_highlightIcon.localPosition = localTerrainPosition + ClientBattle.ProjectorOffset;
			}
			// On re-enable the centre snaps to the model, so the eased centre starts from the
			// current position instead of sliding from where the unit was hidden.
			if (this.m_transformEnabled != this.Model.CurrentState.Enabled)
			{
				this.m_transformEnabled = this.Model.CurrentState.Enabled;
				this.m_transform.gameObject.SetActive(this.m_transformEnabled);
				if (this.m_transformEnabled)
				{
					this.CentrePosition = this.Model.AliveCentrePosition.ToVector3();
				}
			}
			bool showBanner = this.ShowBanner;
			this.m_bannerTransform.gameObject.SetActive(showBanner);
			Vector3 bannerPosition = localTerrainPosition;
			// The banner is pushed along the army's forward axis by half the alive box width minus
			// 1; e.g. a box 8 wide moves it 3 units.
			bannerPosition.x += (float)(this.Model.Army.ForwardX * ((this.Model.CurrentState.AliveBoundingBoxMax.x - this.Model.CurrentState.AliveBoundingBoxMin.x) / Fixed32.Two - Fixed32.One));
			// Both banner points are shifted 1.2 sideways along the banner's right axis. If their
			// flat distance is under 3.2, this banner backs away from the enemy's by 40% of the
			// shortfall; e.g. at distance 2.2 it moves 0.4.
			if (this.Model.CurrentState.Enemy != null)
			{
				UnitModel enemy = this.Model.CurrentState.Enemy;
				Vector3 sideOffset;
				if (this.Model.Side == SideType.Left)
				{
					sideOffset = this.m_bannerTransform.right * 1.2f;
				}
				else
				{
					sideOffset = -this.m_bannerTransform.right * 1.2f;
				}
				Vector3 bannerPoint = bannerPosition - sideOffset;
				Vector3 enemyBannerPoint = enemy.AliveCentrePosition.ToVector3();
				enemyBannerPoint.x += (float)(enemy.Army.ForwardX * ((enemy.CurrentState.AliveBoundingBoxMax.x - enemy.CurrentState.AliveBoundingBoxMin.x) / Fixed32.Two - Fixed32.One));
				enemyBannerPoint += sideOffset;
				Vector3 toEnemy = enemyBannerPoint - bannerPoint;
				toEnemy.y = 0f;
				float distance = toEnemy.magnitude;
				if (distance < 3.2f)
				{
					Vector3 direction = toEnemy / distance;
					bannerPosition -= direction * (3.2f - distance) * 0.4f;
				}
			}
			// A shown banner eases toward its target at 7.5 × deltaTime of the gap; a hidden one
			// is placed directly, so it reappears in position.
			if (showBanner)
			{
				this.m_bannerTransform.localPosition += (bannerPosition - this.m_bannerTransform.localPosition) * Mathf.Min(1f, Time.deltaTime * 7.5f);
			}
			else
			{
				this.m_bannerTransform.localPosition = bannerPosition;
			}
			// Torn intensity is 0.95 minus the larger of the alive fraction and BannerTornMinimum;
			// e.g. alive 0.5 with a minimum of 0.2 gives 0.45.
			float lifePulse = Mathf.Max(ClientBattle.BattleSettings.BannerTornMinimum, (float)this.Model.AliveFraction);
			GameObject flagObject = this.m_bannerTransform.FindChild("BA_banner_flag").gameObject;
			MeshFilter flagMeshFilter = flagObject.GetComponent<MeshFilter>();
			flagMeshFilter.GetComponent<Renderer>().material.SetFloat("_TornIntens", 1f - lifePulse - 0.05f);
			// The torn direction is mirrored for the right side.
			flagMeshFilter.GetComponent<Renderer>().material.SetVector("_TornInvert"
				, this.Model.Army.Side == SideType.Left ? new Vector4(1f, 0.7f, 0, 0) : new Vector4(-1f, -0.7f, 0, 0));
			PlatformQualitySettings.ESoldiersTech soldiersTech = Client.PlatformQualitySettings.SoldiersTech;
			// The sprite mesh is built last, from whatever AddSprite queued since the previous
			// build.
			if (soldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
			{
				this.CreateSpriteMesh();
			}
		}

		/// <summary>
		/// The model enters victory first. Only living, non-fleeing soldiers then play it; dead or
		/// fleeing ones are disabled.
		/// </summary>
		public void StartVictoryState()
		{
			this.Model.StartVictoryState();
			SoldierView[] soldiers = this.Soldiers;
			for (int i = 0; i < soldiers.Length; i++)
			{
				SoldierView soldierView = soldiers[i];
				if (soldierView.Model.IsAlive && !soldierView.Model.IsFleeing)
				{
					soldierView.StartVictoryState();
				}
				else
				{
					soldierView.Disable(false);
				}
			}
		}

		/// <summary>
		/// Drives the charge-boost projector and label. The first frame on which the attack value
		/// changes, charging stops or the phase reaches End freezes the value and starts both
		/// fades; from then on the label shows that frozen value while it fades.
		/// </summary>
		private void UpdateChargeBoostLabel(Vector3 unitTerrainPosition)
		{
			Vector3 spriteScale = new Vector3(0.35f, 0.7f, 0.35f);
			float chargeAttackValue = (float)this.Model.CurrentState.ChargeAttackValue;
			if (this.m_chargeAttackValueFadeTime == 0f && (chargeAttackValue != this.m_chargeAttackValue || !this.Model.IsCharging || this.Model.CurrentState.ChargePhase == UnitModel.ChargePhase.End))
			{
				this.m_chargeAttackValue = chargeAttackValue;
				this.m_chargeAttackValueFadeTime = 0.001f;
				this.m_chargeIconValueFadeTime = 0.0001f;
			}
			// The frozen attack value wins when positive; otherwise the live ChargeBoost is shown.
			float amount = (this.m_chargeAttackValue > 0f) ? this.m_chargeAttackValue : ((float)this.Model.ChargeBoost);
			List<Color> colours = new List<Color>();
			// Colours come from ChargingColor when it has any entries, else a default ramp of
			// black, red, yellow and green.
			if (ClientBattle.BattleSettings.ChargingColor.Length > 0)
			{
				Color[] chargingColor = ClientBattle.BattleSettings.ChargingColor;
				for (int i = 0; i < chargingColor.Length; i++)
				{
					colours.Add(chargingColor[i]);
				}
			}
			else
			{
				colours.Add(Color.black);
				colours.Add(Color.red);
				colours.Add(Color.yellow);
				colours.Add(Color.green);
			}
			// With the four defaults and amount 0.6: 0.6 × 4 = 2.4, so the lower index is 2
			// (yellow), the upper is 3 (green) and t is 0.4, giving 60% yellow and 40% green.
			// Amount 1 gives index 4, clamped to 3, with t 1, so the last colour.
			int lowerIndex = Mathf.Min(colours.Count - 1, Mathf.Max(0, (int)(amount * (float)colours.Count)));
			int upperIndex = Mathf.Min(colours.Count - 1, lowerIndex + 1);
			float t = Mathf.Min(1f, amount * (float)colours.Count - (float)lowerIndex);
			Color powerColour = colours[lowerIndex] * (1f - t) + colours[upperIndex] * t;
			Projector projector = this.m_chargingIcon.GetComponentInChildren<Projector>();
			projector.material.SetFloat("_Amount", amount);
			projector.material.SetColor("_PowerColor", powerColour);
			projector.material.SetColor("_StartColor", colours[0]);
			// Strength falls from 1 to 0 as the icon fade time goes from 0 to 0.25, which takes
			// about 0.76 seconds at 0.33 per second.
			projector.material.SetFloat("_Strength", Mathf.Max(0f, 1f - 4f * this.m_chargeIconValueFadeTime));
			if (this.Model.ChargeBoost > Fixed32.Zero)
			{
				// The size rises linearly by up to 1.3 over the first half and falls back by the
				// time the timer reaches 1. The timer grows at 5 per second, so the whole pulse
				// takes 0.2 seconds, after which the base size stays.
				if (this.m_chargeIconValueStartTime < 0.5f)
				{
					projector.orthographicSize = this.m_chargeIconScale + this.m_chargeIconValueStartTime * 2f * 0.65f * 2f;
				}
				else
				{
					projector.orthographicSize = this.m_chargeIconScale + (1f - Mathf.Min(1f, (this.m_chargeIconValueStartTime - 0.5f) * 2f)) * 0.65f * 2f;
				}
				this.m_chargeIconValueStartTime += Time.deltaTime * 5f;
			}
			// The icon fade advances at 0.33 per second and the attack-value fade at 1 per second,
			// each only once started.
			if (this.m_chargeIconValueFadeTime > 0f)
			{
				this.m_chargeIconValueFadeTime += Time.deltaTime * 0.33f;
			}
			if (this.m_chargeAttackValueFadeTime > 0f)
			{
				this.m_chargeAttackValueFadeTime += Time.deltaTime;
			}
			// Amount 0.95 or more reads Perfect, exactly 0 reads Fail, and anything else picks by
			// amount × 4 truncated; e.g. 0.6 gives index 2, Good, and 0.94 gives 3, Great.
			if (amount >= 0.95f)
			{
				this.m_chargeBoostLabel.text = ClientBattle.LanguageManager.GetLocalizedString(LocalizedStringID.Charge_Perfect).ToUpper();
			}
			else if (amount == 0f)
			{
				this.m_chargeBoostLabel.text = ClientBattle.LanguageManager.GetLocalizedString(LocalizedStringID.Charge_Fail).ToUpper();
			}
			else
			{
				LocalizedStringID[] ratings = new LocalizedStringID[]
				{
					LocalizedStringID.Charge_Weak,
					LocalizedStringID.Charge_Okay,
					LocalizedStringID.Charge_Good,
					LocalizedStringID.Charge_Great
				};
				this.m_chargeBoostLabel.text = ClientBattle.LanguageManager.GetLocalizedString(ratings[(int)(amount * 4f)]).ToUpper();
			}
			if (this.m_chargeIconValueFadeTime > 0f)
			{
				// While fading, the alpha is Easing.Function with QuadraticIn applied to 1 − fade
				// (floored at 0), times 5. The scale uses ElasticOut over fade × 3, capped at 1.
				this.m_chargeBoostLabel.color = new Color(1f, 1f, 1f, Easing.Function(Easing.Equation.QuadraticIn, 1f - Mathf.Min(1f, this.m_chargeIconValueFadeTime * 1f), 0f, 1f, 1f) * 5f);
				this.m_chargeBoostLabel.transform.localScale = Vector3.one * 1f * Easing.Function(Easing.Equation.ElasticOut, Mathf.Min(1f, this.m_chargeIconValueFadeTime * 3f), 0f, 1f, 1f);
			}
			else
			{
				// Before the fade the label is fully transparent and its position tracks the unit;
				// once fading, m_labelPos is no longer updated.
				this.m_chargeBoostLabel.color = new Color(1f, 1f, 1f, 0f);
				this.m_labelPos = base.Army.Battlefield.GlobalPosition(unitTerrainPosition);
			}
			Vector3 localPosition = NGUIHelpers.WorldToScreenPosition(this.m_labelPos, false);
			// The screen position keeps x and y only.
			localPosition.z = 0f;
			this.m_chargeBoostLabel.transform.localPosition = localPosition;
			this.m_chargeBoostSprite.transform.localPosition = localPosition;
			// The sprite's x and z scale follow the label's x scale, while y stays at 0.7.
			this.m_chargeBoostSprite.transform.localScale = new Vector3(this.m_chargeBoostLabel.transform.localScale.x * spriteScale.x, 1f * spriteScale.y, this.m_chargeBoostLabel.transform.localScale.x * spriteScale.z);
			this.m_chargeBoostSprite.color = this.m_chargeBoostLabel.color;
			Transform backgroundTransform = this.m_chargeBoostSprite.gameObject.transform.FindChild("ChargeBoostBackground");
			UISprite backgroundSprite = backgroundTransform.gameObject.GetComponent<UISprite>();
			// The background takes the ramp colour at the label's alpha.
			backgroundSprite.color = new Color(powerColour.r, powerColour.g, powerColour.b, this.m_chargeBoostLabel.color.a);
		}

		/// <summary>
		/// Raised puts the pole at local height 0, lowered at -0.9; other axes are kept.
		/// </summary>
		private void SetBannerPolePosition(bool raised)
		{
			Vector3 localPosition = this.m_bannerPoleTransform.localPosition;
			localPosition.y = (raised ? 0f : -0.9f);
			this.m_bannerPoleTransform.localPosition = localPosition;
		}

		/// <summary>
		/// Does nothing in Sprites mode. In range mode, while the army is not finished, the aim
		/// angle is the direction to the range enemy minus the unit's forward angle, or 0 without
		/// an enemy; e.g. forward 90 and target 120 give 30. Living soldiers of ranged units
		/// receive it, and fleeing soldiers always do.
		/// </summary>
		public void FrameStepPostUpdate()
		{
			switch (Client.PlatformQualitySettings.SoldiersTech)
			{
			case PlatformQualitySettings.ESoldiersTech.None:
			case PlatformQualitySettings.ESoldiersTech.SingleMesh:
			case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
			{
				float relativeAngle = 0f;
				if (this.Model.InRangeMode && !base.Army.Model.Finished)
				{
					float targetAngle = this.Model.ForwardAngle;
					UnitModel rangeEnemy = this.Model.CurrentState.RangeEnemy;
					if (rangeEnemy != null)
					{
						targetAngle = (float)(rangeEnemy.AliveCentrePosition - this.Model.AliveCentrePosition).GetAngle();
					}
					relativeAngle = targetAngle - this.Model.ForwardAngle;
				}
				SoldierView[] soldiers = this.Soldiers;
				for (int i = 0; i < soldiers.Length; i++)
				{
					SoldierView soldierView = soldiers[i];
					if ((this.Model.HasRangeAttack && soldierView.Model.IsAlive) || soldierView.Model.IsFleeing)
					{
						soldierView.FrameStepPostUpdate(relativeAngle);
					}
				}
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// Tests the point against the model's whole box in fixed point, with padding added on
		/// every side; units that can charge boost get double padding. Example: a box spanning x 10
		/// to 20 with padding 1 accepts x from 9 to 21, or 8 to 22 when charge boosting. Points on
		/// an edge count as inside.
		/// </summary>
		public bool Contains2DPosition(Vector2 position2D, float padding)
		{
			if (this.Model.CanChargeBoost)
			{
				padding *= 2f;
			}
			Fixed32 fixedPadding = (Fixed32)padding;
			Vector2D fixedPosition = new Vector2D((Fixed32)position2D.x, (Fixed32)position2D.y);
			return this.Model.CurrentState.BoundingBoxMin.x - fixedPadding <= fixedPosition.x && fixedPosition.x <= this.Model.CurrentState.BoundingBoxMax.x + fixedPadding && this.Model.CurrentState.BoundingBoxMin.y - fixedPadding <= fixedPosition.y && fixedPosition.y <= this.Model.CurrentState.BoundingBoxMax.y + fixedPadding;
		}

		/// <summary>
		/// Linear scan returning the first soldier with a matching model ID, or null if none
		/// matches.
		/// </summary>
		public SoldierView GetSoldier(int soldierID)
		{
			SoldierView[] soldiers = this.Soldiers;
			for (int i = 0; i < soldiers.Length; i++)
			{
				SoldierView soldierView = soldiers[i];
				if (soldierView.Model.ID == soldierID)
				{
					return soldierView;
				}
			}
			return null;
		}

		/// <summary>
		/// A null object is accepted, which covers the missing sub mesh of non-cavalry units. The
		/// centre is kept and the footprint grows; e.g. defaults of 14 by 8 become 210 by 80.
		/// </summary>
		private void SetEnlargedBounds(GameObject meshObject)
		{
			if (meshObject != null)
			{
				SkinnedMeshRenderer skinnedMeshRenderer = meshObject.GetComponent<SkinnedMeshRenderer>();
				skinnedMeshRenderer.localBounds = new Bounds(skinnedMeshRenderer.localBounds.center, new Vector3(15f * this.m_defaultBoundsX, DefaultBoundsHeight, 10f * this.m_defaultBoundsY));
			}
		}

		/// <summary>
		/// Shown only while the model is enabled and alive, its state's X is at most 3, and the
		/// battle has banners turned on.
		/// </summary>
		private bool ShowBanner
		{
			get
			{
				ClientBattle clientBattle = ClientBattle.Instance;
				return this.Model.CurrentState.Enabled && this.Model.IsAlive && this.Model.CurrentState.X <= 3 && clientBattle.ShowBanners;
			}
		}

		/// <summary>
		/// Parented to the 3D UI group and hidden until FramestepUpdate sees the Highlight flag
		/// set.
		/// </summary>
		private void CreateHighlight()
		{
			this.m_highlightIcon = (UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.TargetedUnitValidIconPrefab) as GameObject).transform;
			this.m_highlightIcon.parent = ClientBattle.UI3DGroup.transform;
			this.m_highlightIcon.gameObject.name = this.Model.UniqueID + " Highlight";
			this.m_highlightIcon.gameObject.SetActive(false);
		}

		/// <summary>
		/// The banner is instantiated as a sibling of the unit root, so deactivating or destroying
		/// the root leaves it in place.
		/// </summary>
		private void CreateBanner()
		{
			GameObject bannerPrefab = this.GetBannerPrefab();
			ClientBattleSetup battleSettings = ClientBattle.BattleSettings;
			this.m_bannerTransform = (UnityEngine.Object.Instantiate(bannerPrefab) as GameObject).transform;
			this.m_bannerTransform.parent = this.m_transform.parent;
			// This name is replaced a few lines later by Banner_ plus the unique id.
			this.m_bannerTransform.gameObject.name = bannerPrefab.name + ((this.Model.Side == SideType.Left) ? " L" : " R");
			this.m_bannerTransform.localRotation = Quaternion.Euler(0f, (float)((this.Model.Side == SideType.Left) ? battleSettings.BannerLeftRotation : battleSettings.BannerRightRotation), 0f);
			this.m_bannerTransform.localScale = bannerPrefab.transform.localScale;
			this.m_bannerTransform.name = "Banner_" + this.Model.UniqueID;
			this.m_bannerPoleTransform = this.m_bannerTransform.FindChild("BA_banner_pole");
			GameObject flagObject = this.m_bannerTransform.FindChild("BA_banner_flag").gameObject;
			MeshRenderer flagRenderer = flagObject.GetComponent<MeshRenderer>();
			// The shader is cloned per banner and renamed with the unit id; reading material
			// already gives the flag its own material instance.
			flagRenderer.material.shader = UnityEngine.Object.Instantiate(flagRenderer.material.shader);
			flagRenderer.material.shader.name = "BannerShader_" + this.Model.UniqueID;
			this.m_bannerFlagMaterial = flagObject.GetComponent<MeshRenderer>().material;
			this.SetBannerFlagColour(base.Army.Colour);
			// Both pennants start hidden, and their material instances are kept so FramestepUpdate
			// can recolour them.
			this.m_bannerPennant = this.m_bannerTransform.FindChild("BA_banner_pennant").gameObject;
			this.m_bannerPennantMaterial = this.m_bannerPennant.GetComponent<MeshRenderer>().material;
			this.m_bannerPennant.SetActive(false);
			this.m_bannerSkillPennant = this.m_bannerTransform.FindChild("BA_banner_pennant02").gameObject;
			this.m_bannerSkillPennantMaterial = this.m_bannerSkillPennant.GetComponent<MeshRenderer>().material;
			this.m_bannerSkillPennant.SetActive(false);
			this.SetBannerPolePosition(false);
		}

		private void SetBannerFlagColour(Color colour)
		{
			this.m_bannerFlagMaterial.SetColor("_Colour", colour);
		}

		/// <summary>
		/// Picks a banner family by the first matching check: cavalry, javelin, other ranged, heavy
		/// melee, spear, otherwise melee. Javelin is tested before the general ranged check so
		/// javelin units get their own family. Side picks left or right, and an army colour
		/// brighter than BannerFlagLuminanceThreshold gets the dark prefab, otherwise the light
		/// one.
		/// </summary>
		private GameObject GetBannerPrefab()
		{
			ClientBattleSetup battleSettings = ClientBattle.BattleSettings;
			GameObject leftLight;
			GameObject leftDark;
			GameObject rightLight;
			GameObject rightDark;
			if (this.Model.IsCavalry)
			{
				leftLight = battleSettings.BannerCavalryLeftLightPrefab;
				leftDark = battleSettings.BannerCavalryLeftDarkPrefab;
				rightLight = battleSettings.BannerCavalryRightLightPrefab;
				rightDark = battleSettings.BannerCavalryRightDarkPrefab;
			}
			else if (this.Model.RangeWeapon == RangeWeaponType.Javelin)
			{
				leftLight = battleSettings.BannerJavelinLeftLightPrefab;
				leftDark = battleSettings.BannerJavelinLeftDarkPrefab;
				rightLight = battleSettings.BannerJavelinRightLightPrefab;
				rightDark = battleSettings.BannerJavelinRightDarkPrefab;
			}
			else if (this.Model.RangeWeapon != RangeWeaponType.None)
			{
				leftLight = battleSettings.BannerRangedLeftLightPrefab;
				leftDark = battleSettings.BannerRangedLeftDarkPrefab;
				rightLight = battleSettings.BannerRangedRightLightPrefab;
				rightDark = battleSettings.BannerRangedRightDarkPrefab;
			}
			else if (this.Model.MeleeType == MeleeType.HeavyMelee)
			{
				leftLight = battleSettings.BannerSwordLeftLightPrefab;
				leftDark = battleSettings.BannerSwordLeftDarkPrefab;
				rightLight = battleSettings.BannerSwordRightLightPrefab;
				rightDark = battleSettings.BannerSwordRightDarkPrefab;
			}
			else if (this.Model.ContactWeapon == ContactWeaponType.Spear)
			{
				leftLight = battleSettings.BannerPikeLeftLightPrefab;
				leftDark = battleSettings.BannerPikeLeftDarkPrefab;
				rightLight = battleSettings.BannerPikeRightLightPrefab;
				rightDark = battleSettings.BannerPikeRightDarkPrefab;
			}
			else
			{
				leftLight = battleSettings.BannerMeleeLeftLightPrefab;
				leftDark = battleSettings.BannerMeleeLeftDarkPrefab;
				rightLight = battleSettings.BannerMeleeRightLightPrefab;
				rightDark = battleSettings.BannerMeleeRightDarkPrefab;
			}
			GameObject lightPrefab = (this.Model.Side == SideType.Left) ? leftLight : rightLight;
			GameObject darkPrefab = (this.Model.Side == SideType.Left) ? leftDark : rightDark;
			return (ColourHelpers.Luminance(base.Army.Colour) > battleSettings.BannerFlagLuminanceThreshold) ? darkPrefab : lightPrefab;
		}

		/// <summary>
		/// Clears earlier swarm objects, letting looping bees wind down. For a new swarm it records
		/// the power's time left as the total and spawns the projectile at the alive centre's x,
		/// height 0 and z of -30.
		/// </summary>
		private void SwarmSwitch(PowerType newPower)
		{
			this.DestroySwarmObjects(true);
			if (newPower == PowerType.Swarm)
			{
				this.m_swarmTotalTime = (float)this.Model.CurrentState.ActivePowerTimeLeft;
				Vector3 unitCentre = (this.AliveBoundingBoxGlobalMin + this.AliveBoundingBoxGlobalMax) * 0.5f;
				this.m_goSwarmProjectile = (UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.SwarmProjectile) as GameObject);
				this.m_goSwarmProjectile.transform.parent = base.Army.Battlefield.UnitFXRootNode;
				this.m_goSwarmProjectile.transform.position = (this.m_swarmStartPosition = new Vector3(unitCentre.x, 0f, 0f) + new Vector3(0f, 0f, -30f));
			}
		}

		/// <summary>
		/// With finishParticleSystems the bees stop looping and are destroyed after 5 seconds;
		/// otherwise they go at once. The projectile and explosion are always removed immediately.
		/// </summary>
		private void DestroySwarmObjects(bool finishParticleSystems)
		{
			if (this.m_goSwarmProjectile != null)
			{
				UnityEngine.Object.Destroy(this.m_goSwarmProjectile);
				this.m_goSwarmProjectile = null;
			}
			if (this.m_goSwarmExplosion != null)
			{
				UnityEngine.Object.Destroy(this.m_goSwarmExplosion);
				this.m_goSwarmExplosion = null;
			}
			if (this.m_swarmBees != null)
			{
				if (finishParticleSystems)
				{
					UnitView.ParticlesAction(this.m_swarmBees, UnitView.ParticleAction.Unloop);
					UnityEngine.Object.Destroy(this.m_swarmBees, 5f);
				}
				else
				{
					UnityEngine.Object.Destroy(this.m_swarmBees);
				}
				this.m_swarmBees = null;
			}
		}

		/// <summary>
		/// Phases follow the power's time left. During the first second the projectile flies in an
		/// arc to above the unit. After that, while bees exist, they are unlooped every frame once
		/// under 6.5 seconds remain, and any remaining projectile sinks 3 units per second. When
		/// the flight ends with no bees, the impact spawns an explosion and the bee loop.
		/// </summary>
		private void SwarmUpdate()
		{
			if (this.m_activePower != PowerType.Swarm)
			{
				return;
			}
			float timeLeft = (float)this.Model.CurrentState.ActivePowerTimeLeft;
			// Example: with a total of 10, the flight phase covers time left above 9.
			if (timeLeft > this.m_swarmTotalTime - 1f)
			{
				if (this.m_goSwarmExplosion != null)
				{
					UnityEngine.Object.Destroy(this.m_goSwarmExplosion);
					this.m_goSwarmExplosion = null;
				}
				if (this.m_swarmBees != null)
				{
					UnityEngine.Object.Destroy(this.m_swarmBees);
					this.m_swarmBees = null;
				}
				Vector3 flightTarget = (this.AliveBoundingBoxGlobalMin + this.AliveBoundingBoxGlobalMax) * 0.5f;
				Vector3 swarmStartPosition = this.m_swarmStartPosition;
				flightTarget = base.Army.GetLocalTerrainPosition(flightTarget + Vector3.up * 5f);
				// Progress runs from 0 to 1 over the one-second flight.
				float progress = (this.m_swarmTotalTime - timeLeft) / 1f;
				// The arc is 0 at both ends and highest in the middle. At progress = 0.5 the lift factor
				// is 1 − 0.707 ≈ 0.29, multiplied by 0.6 times the z distance.
				float arc = Mathf.Sin(Mathf.PI * (0.25f + 0.5f * progress)) - Mathf.Sin(0.7853982f);
				// The lift scales with the z distance between start and target, so longer flights
				// rise higher.
				float arcHeight = 0.6f * Mathf.Abs(flightTarget.z - swarmStartPosition.z);
				// The position is a straight blend from start to target plus the vertical lift.
				Vector3 position = swarmStartPosition * (1f - progress) + flightTarget * progress + new Vector3(0f, arcHeight * arc, 0f);
				this.m_goSwarmProjectile.transform.position = position;
				return;
			}
			if (this.m_swarmBees != null)
			{
				if ((float)this.Model.CurrentState.ActivePowerTimeLeft < 6.5f)
				{
					UnitView.ParticlesAction(this.m_swarmBees, UnitView.ParticleAction.Unloop);
					return;
				}
				if (this.m_goSwarmProjectile != null)
				{
					this.m_goSwarmProjectile.transform.position += Vector3.up * -3f * Time.deltaTime;
				}
				return;
			}
			if (this.m_goSwarmProjectile != null)
			{
				// The projectile is left for half a second after impact before being destroyed.
				UnityEngine.Object.Destroy(this.m_goSwarmProjectile, 0.5f);
				this.m_goSwarmProjectile = null;
			}
			Vector3 impactPosition = (this.AliveBoundingBoxGlobalMin + this.AliveBoundingBoxGlobalMax) * 0.5f;
			impactPosition = base.Army.GetLocalTerrainPosition(impactPosition + Vector3.up * 5f);
			this.m_goSwarmExplosion = (UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.SwarmExplosion) as GameObject);
			this.m_goSwarmExplosion.transform.parent = base.Army.Battlefield.UnitFXRootNode;
			this.m_goSwarmExplosion.transform.position = impactPosition;
			UnitView.ParticlesAction(this.m_goSwarmExplosion, UnitView.ParticleAction.Play);
			// The explosion destroys itself after 5 seconds; the reference is dropped at once, so
			// later frames never touch it.
			UnityEngine.Object.Destroy(this.m_goSwarmExplosion, 5f);
			this.m_goSwarmExplosion = null;
			SoundEngine.TriggerOneShotSound("battle_projectile_bees_impact", impactPosition);
			this.m_swarmBees = (UnityEngine.Object.Instantiate(ClientBattle.BattleSettings.SwarmLoop) as GameObject);
			this.m_swarmBees.transform.parent = base.Army.Battlefield.UnitFXRootNode;
			this.m_swarmBees.transform.position = impactPosition;
			// The bees start looping and keep running until SwarmUpdate or DestroySwarmObjects
			// unloops them.
			UnitView.ParticlesAction(this.m_swarmBees, UnitView.ParticleAction.PlayLoop);
		}

		/// <summary>
		/// Acts on direct children only; the object itself and deeper descendants are not searched
		/// for particle systems.
		/// </summary>
		private static void ParticlesAction(GameObject gameObject, UnitView.ParticleAction particleAction)
		{
			foreach (Transform child in gameObject.transform)
			{
				ParticleSystem particleSystem = child.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					switch (particleAction)
					{
					case UnitView.ParticleAction.Play:
						particleSystem.Play();
						break;
					case UnitView.ParticleAction.PlayLoop:
						particleSystem.loop = true;
						particleSystem.Play();
						break;
					case UnitView.ParticleAction.Unloop:
						particleSystem.loop = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Appends to the per-frame sprite queue for CreateSpriteMesh; index selects an entry of
		/// m_sprites, and dead becomes the quad's alpha.
		/// </summary>
		public void AddSprite(Vector3 pos, int index, float dead)
		{
			this.m_spriteIndex[this.m_spriteIndexIndex].Pos = pos;
			this.m_spriteIndex[this.m_spriteIndexIndex].Index = index;
			this.m_spriteIndex[this.m_spriteIndexIndex].Dead = dead;
			this.m_spriteIndexIndex++;
		}
	}
}
