using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// One button of the ButtonsBattlePanel: a power of the army or one artillery. Inspector
	/// requirements: a child "Icon" (UISprite), a child "Recharge" (UIProgressBar, filled from 0
	/// when used to 1 when ready) and a child "Selected" (shown while the button is selected).
	/// The panel clones the first button for the others and calls Awake itself.
	/// </summary>
	public class ButtonsBattlePanelButton : BattleButton
	{
		private UISprite m_icon;
		private UIProgressBar m_recharge;
		private GameObject m_selectedObject;
		private float m_rechargeProgress = 1.0f;
		private ArtilleryView m_artillery;

		public PowerType PowerType { get; set; }
		public ArmyView Army { get; set; }

		/// <summary>
		/// Setting the artillery shows its engine on the icon.
		/// </summary>
		public ArtilleryView Artillery
		{
			get { return m_artillery; }
			set
			{
				m_artillery = value;
				m_icon.spriteName = UnitTypeInfo.GetArtilleryButtonSpriteName(value.Model.Type);
			}
		}

		public bool Selected { get; private set; }

		/// <summary>
		/// A button becomes usable at 1. Reaching 1 again after a use flashes the button.
		/// </summary>
		public float RechargeProgress
		{
			get { return m_rechargeProgress; }
			set
			{
				bool becameReady = m_rechargeProgress < 1.0f && value >= 1.0f;
				m_rechargeProgress = value;
				if (m_recharge != null)
				{
					m_recharge.value = value;
				}
				if (becameReady)
				{
					StartFlash();
				}
			}
		}

		public void Awake()
		{
			m_icon = TransformHelpers.FindIncludingInactive(transform, "Icon").GetComponent<UISprite>();
			m_recharge = TransformHelpers.FindIncludingInactive(transform, "Recharge").GetComponent<UIProgressBar>();
			m_selectedObject = TransformHelpers.FindIncludingInactive(transform, "Selected").gameObject;
			Deselect();
		}

		public void SetPower(ArmyView army, PowerType powerType)
		{
			Army = army;
			PowerType = powerType;
			// The tutorial highlights power buttons by their power type.
			ID = (int)powerType;
			m_icon.spriteName = PowerTypeInfo.GetBattlePowerSpriteName(powerType);
		}

		public void Deselect()
		{
			Selected = false;
			NGUITools.SetActive(m_selectedObject, false);
		}

		/// <summary>
		/// A click toggles the selection, but only a recharged button can be selected; the click is
		/// passed on either way, so the battle can tell why nothing happened.
		/// </summary>
		public override void Execute()
		{
			Selected = !Selected && RechargeProgress >= 1.0f;
			NGUITools.SetActive(m_selectedObject, Selected);
			if (Selected)
			{
				StopFlash();
			}
			base.Execute();
		}

		public void Show(bool show)
		{
			if (!show)
			{
				Deselect();
			}
			SetActive(show);
		}
	}
}
