/*
 * Builds a row of buttons from one template child named "Button". The template becomes the first
 * button, and each further button is a clone placed 150 units further left. Artillery buttons are
 * added before power buttons, each list walked from its last element. Every click goes through
 * ButtonClicked, which tracks a single selected button and raises OnButtonClicked. Recharge
 * progress and power visibility go to matching buttons by power type or artillery.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsBattle;

namespace KingdomsClient
{
	/// <summary>
	/// A series of buttons used for unit actions (such as orders) and battle strategies (as a battle panel) in the Battle screen.
	/// See the Inspector comments in ButtonsBattlePanelButton for requirements/descriptions of how this system works.
	/// </summary>
	public class ButtonsBattlePanel : BattlePanel
	{
		public delegate void ButtonClickedCallback(ButtonsBattlePanelButton button);

		private readonly List<ButtonsBattlePanelButton> m_buttons = new List<ButtonsBattlePanelButton>();

		//----------------------------------------------------------------------

		public event ButtonClickedCallback OnButtonClicked;

		public ButtonsBattlePanelButton SelectedButton { get; private set; }

		//----------------------------------------------------------------------

		public ButtonsBattlePanel(GameObject panelObject, ArmyView army) : base(panelObject)
		{
			//----------------------------------------------------------------------
			// Unit buttons

			Transform masterButtonTransform = TransformHelpers.FindIncludingInactive(GameObject.transform, "Button");

			// Reverse iteration plus leftward placement makes the row read left to right as
			// Powers[0], Powers[1] and so on, then Artilleries[0], Artilleries[1] and so on.
			for (int i = army.Artilleries.Length - 1; i >= 0; i--)
			{
				ArtilleryView artillery = army.Artilleries[i];
				AddButton(masterButtonTransform, artillery);
			}

			//----------------------------------------------------------------------
			// Power buttons

			for (int i = army.Model.Powers.Length - 1; i >= 0; i--)
			{
				AddButton(masterButtonTransform, army.Model.Powers[i].Type, army);
			}

			// With no artillery and no powers, the unused template is destroyed.
			if (m_buttons.Count == 0)
			{
				Object.Destroy(masterButtonTransform.gameObject);
			}
		}

		//----------------------------------------------------------------------

		/// <summary>
		/// The button index folllow the representation in the editor, from left to right.
		/// </summary>
		public void ToggleButton(int buttonIndex)
		{
			// Index 0 is the leftmost button. With 4 buttons, index 0 maps to m_buttons[3] and
			// index 3 to m_buttons[0].
			if (buttonIndex < m_buttons.Count)
			{
				// masterButton is the last button
				m_buttons[m_buttons.Count - 1 - buttonIndex].Execute();
			}
		}

		public void SetPowerRechargeProgress(PowerType powerType, float progress)
		{
			foreach (ButtonsBattlePanelButton button in m_buttons)
			{
				if (button.PowerType == powerType)
				{
					button.RechargeProgress = progress;
				}
			}
		}

		public void SetArtilleryRechargeProgress(ArtilleryView artillery, float progress)
		{
			foreach (ButtonsBattlePanelButton button in m_buttons)
			{
				if (button.Artillery == artillery)
				{
					button.RechargeProgress = progress;
				}
			}
		}

		public void Deselect()
		{
			if (SelectedButton != null)
			{
				SelectedButton.Deselect();
				SelectedButton = null;
			}
		}

		/// <summary>
		/// Count shows every power button. Any other value shows only the matching one and hides
		/// the rest, and buttons whose PowerType is None are left unchanged.
		/// </summary>
		public void ShowPower(PowerType powerType = PowerType.Count)
		{
			foreach (ButtonsBattlePanelButton button in m_buttons)
			{
				if (button.PowerType != PowerType.None)
				{
					button.Show(powerType == PowerType.Count || powerType == button.PowerType);
				}
			}
		}

		//----------------------------------------------------------------------

		private void AddButton(Transform masterButtonTransform, PowerType powerType, ArmyView army)
		{
			ButtonsBattlePanelButton button = CreateButton(masterButtonTransform);
			KingdomsBattle.Power power = army.Model.GetPower(powerType);
			button.PowerType = power.Type;
			button.name = "PowerButton " + button.PowerType;

			button.Army = army;
			button.SetPower(army, powerType);
		}

		private void AddButton(Transform masterButtonTransform, ArtilleryView artillery)
		{
			ButtonsBattlePanelButton button = CreateButton(masterButtonTransform);
			button.Artillery = artillery;
			button.name = "UnitButton " + artillery.Model.Type + " " + artillery.Model.ID;
		}

		private ButtonsBattlePanelButton CreateButton(Transform masterButtonTransform)
		{
			Transform buttonTransform = masterButtonTransform;
			// Example: the third button, added with Count 2, sits 300 units left of the template.
			if (m_buttons.Count > 0)
			{
				buttonTransform = Object.Instantiate(masterButtonTransform.gameObject).transform;
				buttonTransform.parent = masterButtonTransform.parent;
				buttonTransform.localPosition = masterButtonTransform.localPosition - 
					new Vector3(m_buttons.Count * 150, 0, 0);
				buttonTransform.localScale = masterButtonTransform.localScale;
			}

			ButtonsBattlePanelButton button = buttonTransform.GetComponent<ButtonsBattlePanelButton>();
			// The same handler serves enabled and disabled clicks, so ButtonClicked also runs for
			// disabled buttons.
			InitialiseButton(button, ButtonClicked, ButtonClicked);

			m_buttons.Add(button);
			button.Awake();

			return button;
		}

		private void ButtonClicked(GameObject buttonObject)
		{
			ButtonsBattlePanelButton button = buttonObject.GetComponent<ButtonsBattlePanelButton>();

			// Switching to a different button deselects the previous one. If the clicked button is
			// not Selected by this point, nothing stays selected.
			if (button != SelectedButton)
			{
				if (SelectedButton != null)
				{
					SelectedButton.Deselect();
				}

				SelectedButton = button;
			}

			if (!button.Selected)
			{
				SelectedButton = null;
			}

			OnButtonClicked(button);
		}
	}
}
