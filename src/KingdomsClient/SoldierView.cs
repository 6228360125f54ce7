using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// View of one soldier: its own copy of the unit's soldier model (none with sprite soldiers,
	/// which are queued on the unit's sprite mesh instead), placed at the model's position and
	/// facing, and animated with the clips of the unit's animation group chosen from the soldier's
	/// and the unit's state. Once disabled it no longer follows the model, so cinematics can place
	/// it freely.
	/// </summary>
	public class SoldierView
	{
		private const float MovingSpeed = 0.5f;
		private const float RunningSpeed = 3.0f;
		private const float SpineAngleLimit = 60.0f;

		private readonly UnitView m_unit;
		private readonly BattleAnimGroup m_animations;
		private readonly SkinnedMeshRenderer[] m_renderers;
		private readonly Material[] m_sourceMaterials;
		private readonly Material[] m_fresnelMaterials;

		private bool m_enabled = true;
		private bool m_victory;
		private BattleAnimCategoryType m_category = BattleAnimCategoryType.None;
		private float m_categoryTime;
		private float m_deadTime;
		private float m_spineAngle;
		private Vector3 m_lastPosition;

		public SoldierView(SoldierModel model, UnitView unit, Transform parentNode)
		{
			Model = model;
			m_unit = unit;
			m_animations = unit.Model.Army.Battlefield.Simulation.GetSoldierAnimations(unit.Model);

			GameObject soldierObject = (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
				? new GameObject()
				: unit.Army.GetSoldierPrefabInstance(unit.Model);
			soldierObject.name = "Soldier " + model.ID;
			Transform = soldierObject.transform;
			Transform.parent = parentNode;
			Animation = soldierObject.GetComponent<Animation>();
			Spine2Transform = TransformHelpers.FindIncludingInactive(Transform, "Bip01 Spine2") ?? Transform;

			m_renderers = soldierObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			m_sourceMaterials = new Material[m_renderers.Length];
			m_fresnelMaterials = new Material[m_renderers.Length];
			for (int i = 0; i < m_renderers.Length; i++)
			{
				m_sourceMaterials[i] = m_renderers[i].material;
			}

			PlaceAtModel();
			m_lastPosition = Transform.localPosition;
			PlayCategory(BattleAnimCategoryType.LocomoIdle);
		}

		public SoldierModel Model { get; private set; }
		public Transform Transform { get; private set; }
		public Animation Animation { get; private set; }
		public Transform Spine2Transform { get; private set; }

		public Vector3 GlobalPosition
		{
			get { return Transform.position; }
		}

		public void Enable()
		{
			m_enabled = true;
			Transform.gameObject.SetActive(true);
		}

		/// <summary>
		/// Stops following the model; visible keeps the soldier on show (for a cinematic).
		/// </summary>
		public void Disable(bool visible)
		{
			m_enabled = false;
			Transform.gameObject.SetActive(visible);
		}

		/// <summary>
		/// Shows the soldier's own meshes, which the unit's single mesh otherwise stands in for.
		/// </summary>
		public void EnableMesh(bool enable)
		{
			foreach (SkinnedMeshRenderer meshRenderer in m_renderers)
			{
				meshRenderer.gameObject.SetActive(enable);
			}
		}

		/// <summary>
		/// The material used while a fresnel glow runs on renderer index; made on first use.
		/// </summary>
		public Material GetMaterialFresnel(int index)
		{
			if (m_fresnelMaterials[index] == null)
			{
				m_fresnelMaterials[index] = new Material(m_sourceMaterials[index]);
			}
			return m_fresnelMaterials[index];
		}

		public Material GetMaterialSource(int index)
		{
			return m_sourceMaterials[index];
		}

		public void FramestepUpdate(bool timeLineJumpOccurred)
		{
			if (!m_enabled || m_victory)
			{
				return;
			}

			Vector3 previousPosition = Transform.localPosition;
			PlaceAtModel();
			float speed = (timeLineJumpOccurred || Time.deltaTime <= 0.0f) ? 0.0f : (Transform.localPosition - previousPosition).magnitude / Time.deltaTime;

			PlayCategory(ChooseCategory(speed));
			m_categoryTime += Time.deltaTime;

			if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
			{
				AddSprite();
			}
		}

		/// <summary>
		/// Only the placement, for the frames a unit skips its full update on.
		/// </summary>
		public void FramestepUpdateMinimum(bool timeLineJumpOccurred)
		{
			if (m_enabled && !m_victory)
			{
				PlaceAtModel();
			}
		}

		/// <summary>
		/// Turns the upper body towards the unit's range target, after the animation has posed it:
		/// angle is the target's direction relative to the unit's facing (anticlockwise degrees).
		/// The turn follows at SoldierRangeSpineRotationSpeed degrees a second; fleeing and dead
		/// soldiers turn back.
		/// </summary>
		public void FrameStepPostUpdate(float angle)
		{
			float target = (Model.IsAlive && !Model.IsFleeing) ? Mathf.Clamp(Mathf.DeltaAngle(0.0f, angle), -SpineAngleLimit, SpineAngleLimit) : 0.0f;
			float step = ClientBattle.BattleSettings.SoldierRangeSpineRotationSpeed * Time.deltaTime;
			m_spineAngle += Mathf.Clamp(target - m_spineAngle, -step, step);
			if (m_spineAngle != 0.0f && Spine2Transform != Transform)
			{
				Spine2Transform.Rotate(Vector3.up, -m_spineAngle, Space.World);
			}
		}

		/// <summary>
		/// The soldier stops following the model and celebrates where it stands.
		/// </summary>
		public void StartVictoryState()
		{
			m_victory = true;
			PlayCategory(BattleAnimCategoryType.LocomoAggro);
		}

		/// <summary>
		/// Faces the given direction (battlefield coordinates) and strikes a pose.
		/// </summary>
		public void StrikeVictoryPose(Vector2D direction)
		{
			m_victory = true;
			Model.CurrentState.Rotation = (int)direction.GetAngle();
			Transform.localRotation = FacingRotation(Model.CurrentState.Rotation);
			PlayCategory(BattleAnimCategoryType.LocomoMeleeAggro);
		}

		public void Destroy()
		{
			foreach (Material material in m_fresnelMaterials)
			{
				if (material != null)
				{
					Object.Destroy(material);
				}
			}
			Object.Destroy(Transform.gameObject);
		}

		/// <summary>
		/// Model facing is anticlockwise from +x; the soldier models face +z.
		/// </summary>
		private Quaternion FacingRotation(int modelAngle)
		{
			return Quaternion.Euler(0.0f, 90.0f - modelAngle, 0.0f);
		}

		/// <summary>
		/// Dead soldiers stay where they fell for SoldierDeadNonKeepSinkTime, then sink into the
		/// ground at SoldierDeadNonKeepSinkSpeed.
		/// </summary>
		private void PlaceAtModel()
		{
			Vector3 position = m_unit.Army.GetLocalTerrainPosition(Model.Position.ToVector3());
			if (!Model.IsAlive)
			{
				ClientBattleSetup settings = ClientBattle.BattleSettings;
				m_deadTime += Time.deltaTime;
				position.y -= settings.SoldierDeadNonKeepSinkSpeed * Mathf.Max(0.0f, m_deadTime - settings.SoldierDeadNonKeepSinkTime);
			}
			Transform.localPosition = position;
			Transform.localRotation = FacingRotation(Model.CurrentState.Rotation);
		}

		private BattleAnimCategoryType ChooseCategory(float speed)
		{
			UnitModel unit = m_unit.Model;
			if (!Model.IsAlive)
			{
				return unit.InRangeMode ? BattleAnimCategoryType.RangeDieArrowFront : BattleAnimCategoryType.DefendDieMid;
			}
			if (Model.IsFleeing)
			{
				return BattleAnimCategoryType.LocomoFleeRun;
			}
			if (speed > MovingSpeed)
			{
				if (unit.IsCharging)
				{
					return BattleAnimCategoryType.LocomoSprint;
				}
				return (speed > RunningSpeed) ? BattleAnimCategoryType.LocomoRun : BattleAnimCategoryType.LocomoWalk;
			}
			if (unit.CurrentState.State == UnitModel.StateType.Melee)
			{
				return BattleAnimCategoryType.LocomoMeleeFightAggro;
			}
			if (unit.InRangeMode && unit.CurrentState.RangeEnemy != null)
			{
				return BattleAnimCategoryType.RangeAim;
			}
			return (unit.CurrentState.State == UnitModel.StateType.MeleeWait) ? BattleAnimCategoryType.LocomoMeleeIdle : BattleAnimCategoryType.LocomoIdle;
		}

		/// <summary>
		/// Picks one of the category's clips at random; a category the unit's group lacks falls back
		/// to idle.
		/// </summary>
		private void PlayCategory(BattleAnimCategoryType category)
		{
			if (category == m_category)
			{
				return;
			}
			m_category = category;
			m_categoryTime = 0.0f;

			if (Animation == null)
			{
				return;
			}
			BattleAnimGroup.Category clips = m_animations.Categories[(int)category] ?? m_animations.Categories[(int)BattleAnimCategoryType.LocomoIdle];
			if (clips != null && clips.Animations.Length > 0)
			{
				Animation.CrossFade(clips.Animations[Random.Range(0, clips.Animations.Length)]);
			}
		}

		/// <summary>
		/// Sprite soldiers: the frame of the category's sprite animation, turned to one of the four
		/// sprite views by the soldier's facing; dead soldiers fade with the sink.
		/// </summary>
		private void AddSprite()
		{
			int[] frames = m_unit.SpriteAnims[(int)UnitView.BattleAnimCategorySprite(m_category)];
			if (frames.Length == 0)
			{
				return;
			}
			int frame = (int)(m_categoryTime / UnitView.SpriteFrameRate) % frames.Length;
			int view = ((Model.CurrentState.Rotation % 360 + 360 + 45) / 90) % 4;
			float alpha = Model.IsAlive ? 1.0f : Mathf.Clamp01(1.0f - Mathf.Max(0.0f, m_deadTime - ClientBattle.BattleSettings.SoldierDeadNonKeepSinkTime));
			m_unit.AddSprite(GlobalPosition, frames[frame] + view, alpha);
		}
	}
}
