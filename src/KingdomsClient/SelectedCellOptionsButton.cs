/*
 * Wraps one NGUI option button and drives child widgets found by name under it: "Label" for the
 * name, "CountLabel" for a number, a "Sprite" under "Ring" for the type icon, and "Padlock" and
 * "Resource" for the lock and resource images. Each setter writes only to children that exist, so
 * a prefab without a given child ignores that property. The Active and Enabled setters act only on
 * a real change and mark the widget as changed so NGUI redraws it. Changing Active also disables
 * the button, so callers set Enabled afterwards.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class SelectedCellOptionsButton
	{
		/// <summary>
		/// Written only by the Locked setter; the padlock child's active state mirrors it.
		/// </summary>
		private bool m_locked;
		private readonly UIButton m_button;
		private readonly UILabel m_nameLabel;
		private readonly UILabel m_countLabel;
		private SelectionOptionsButtonType m_buttonType;

		public SelectedCellOptionsButton(GamePanel panel, GameObject button, SelectionOptionsButtonType buttonType = SelectionOptionsButtonType.Generic) 
		{
			m_button = button.GetComponent<UIButton>();
			ButtonType = buttonType;
			
			// The labels are looked up once and cached. An absent child leaves its field null, and
			// the Name and Count setters check for that before writing.
			m_nameLabel = (TransformHelpers.FindIncludingInactive(button.transform, "Label") != null) ?
				TransformHelpers.FindIncludingInactive(button.transform, "Label").GetComponent<UILabel>() : null;
			
			m_countLabel = (TransformHelpers.FindIncludingInactive(button.transform, "CountLabel") != null) ?
				TransformHelpers.FindIncludingInactive(button.transform, "CountLabel").GetComponent<UILabel>() : null;	

			// The count starts blank and hidden, and it stays hidden until Count is set to a
			// positive value.
			if(m_countLabel != null)
			{
				m_countLabel.GetComponent<UILabel>().text = string.Empty;
				NGUITools.SetActive(m_countLabel.gameObject, false);
			}	
		}

		/// <summary>
		/// Action identifier kept as an int so each panel can cast it back to its own enum, as
		/// GrazerOptionsPanel does with GrazerCapability.
		/// </summary>
		public int Capability
		{
			get; set;
		}

		public UIButton UIButton
		{
			get {return GameObject.GetComponent<UIButton>();}
		}

		public GameObject GameObject
		{
			get {return m_button.gameObject;}
		}

		public bool Active
		{
			get { return NGUITools.GetActive(m_button.gameObject);}
			set 
			{  
				// Only a real change toggles the GameObject, marks the widget as changed and
				// forces Enabled to false. Setting the current value again leaves Enabled
				// untouched.
				if (Active != value) 
				{
					NGUIHelpers.SetActive(m_button.gameObject, value);
					m_button.GetComponent<UIWidget>().MarkAsChanged();
					Enabled = false;
				}
			}
		}
	
		public bool Enabled
		{
			get
			{
				return m_button.isEnabled;
			}
			set
			{
				// Recursive colour tweening is switched on before isEnabled changes, so the
				// enabled or disabled colour transition also reaches child widgets.
				if(m_button.isEnabled != value)
				{
					m_button.recursiveChildColorTweening = true;
					m_button.GetComponent<UIWidget>().MarkAsChanged();
					
					m_button.isEnabled = value;
				}
			}
		}

		public bool Locked
		{
			set
			{
				m_locked = value;
				// Without a padlock child, the lock state is stored but not shown.
				Transform padlockTransform = TransformHelpers.FindIncludingInactive(m_button.transform, "Padlock");
				if(padlockTransform != null)
				{
					NGUITools.SetActive(TransformHelpers.FindIncludingInactive(m_button.transform, "Padlock").gameObject, m_locked);
				}
			}
		}

		public string Name
		{
			set
			{
				if(m_nameLabel != null)
				{
					m_nameLabel.text = value;
				}
			}
		}

		public ResourceType ResourceType
		{
			set
			{
				Transform resourceTransform = TransformHelpers.FindIncludingInactive(m_button.transform, "Resource");
				if(resourceTransform != null)
				{
					UISprite resourceComponent = resourceTransform.GetComponent<UISprite>();
					resourceComponent.enabled = true;
					resourceComponent.spriteName = IconTypeInfo.GetIconSpriteName(value);
				}
			}
		}

		public SelectionOptionsButtonType ButtonType
		{
			set
			{
				m_buttonType = value;

				// The icon is looked for only under the Ring child. If either one is absent, only
				// m_buttonType changes.
				Transform ringButtonTransform = TransformHelpers.FindIncludingInactive(m_button.transform, "Ring");

				Transform buttonIconTransform = (ringButtonTransform != null) ? TransformHelpers.FindIncludingInactive(ringButtonTransform, "Sprite") : null;
				if(buttonIconTransform != null)
				{
					// Generic buttons hide the icon's parent object entirely. Every other type
					// sets the icon sprite and shows that parent; for example, Cancel shows it
					// with "RE_icon_cross".
					if(m_buttonType == SelectionOptionsButtonType.Generic)
						NGUITools.SetActive(buttonIconTransform.parent.gameObject, false);
					else
					{
						UISprite ringButtonSprite = buttonIconTransform.GetComponent<UISprite>();
						ringButtonSprite.spriteName = ButtonTypeSpriteName(m_buttonType);
						NGUITools.SetActive(buttonIconTransform.parent.gameObject, true);
					}
				}
			}
		}

		public int Count
		{
			set
			{
				if(m_countLabel != null)
				{
					// The text is written every time, but the label is visible only for values
					// above zero, so a count of 0 or below hides it.
					m_countLabel.text = value.ToString();
					NGUITools.SetActive(m_countLabel.gameObject, value > 0);
				}
			}
		}
		
		/// <summary>
		/// Maps a button type to its ring icon sprite name. Several types share one sprite, such as
		/// AddWorker and ReplaceWorker, or Complete and PayTributeGold. A type not listed returns
		/// null.
		/// </summary>
		private static string ButtonTypeSpriteName(SelectionOptionsButtonType buttonType)
		{			
			switch (buttonType)
			{
				case SelectionOptionsButtonType.Generic:{return string.Empty;}
				case SelectionOptionsButtonType.Upgrade:{return "RE_icon_upgrade";}
				case SelectionOptionsButtonType.Masters:{return "RE_icon_masters";}
				case SelectionOptionsButtonType.TrainWorkers:{return "RE_icon_train_worker";}
				case SelectionOptionsButtonType.Advisors:{return "RE_advisor_quest";}
                case SelectionOptionsButtonType.AddWorker:
                case SelectionOptionsButtonType.ReplaceWorker:{return "RE_icon_add_worker";}
                case SelectionOptionsButtonType.AddSkilledWorker:
                case SelectionOptionsButtonType.ReplaceSkilledWorker:{return "RE_icon_add_skilled";}
				case SelectionOptionsButtonType.Exchange:{return "RE_icon_exchange";}
				case SelectionOptionsButtonType.BuildWall:{return "RE_icon_wall_build";}
				case SelectionOptionsButtonType.DestroyWall:{return "RE_icon_wall_destroy";}
				case SelectionOptionsButtonType.Demolish:{return "RE_icon_demolish";}
				case SelectionOptionsButtonType.Complete:{return "RE_resource_gold";}
				case SelectionOptionsButtonType.Harvest:{return "RE_icon_harvesting";}
				case SelectionOptionsButtonType.RushedHarvest:{return "RE_icon_rushed_harvesting";}
				case SelectionOptionsButtonType.Fell:{return "RE_icon_felling";}	
				case SelectionOptionsButtonType.RushedFelling:{return "RE_icon_rushed_felling";}
				case SelectionOptionsButtonType.Mine:{return "RE_icon_mining";}
				case SelectionOptionsButtonType.Dig:{return "RE_icon_rushed_mining";}
				case SelectionOptionsButtonType.Prospect:{return "RE_icon_prospect";}
				case SelectionOptionsButtonType.BuySheep:{return "RE_icon_sheep";}
				case SelectionOptionsButtonType.Shear:{return "RE_icon_shearing";}
				case SelectionOptionsButtonType.Butcher:{return "RE_icon_butchering";}
				case SelectionOptionsButtonType.BuyCattle:{return "RE_icon_cattle";}
				case SelectionOptionsButtonType.Trade:{return "RE_icon_trade";}
				case SelectionOptionsButtonType.Skin:{return "RE_icon_skinning";}
				case SelectionOptionsButtonType.Connect:{return "RE_icon_connect";}
				case SelectionOptionsButtonType.Clear:{return "RE_icon_clear";}
				case SelectionOptionsButtonType.ExploreTomb:{return "RE_icon_tomb_explore";}
				case SelectionOptionsButtonType.DestroyTomb:{return "RE_icon_tomb_destroy";}
				case SelectionOptionsButtonType.Fish:{return "RE_icon_fishing";}
				case SelectionOptionsButtonType.Trawl:{return "RE_icon_trawling";}
				case SelectionOptionsButtonType.PayTributeGold:{return "RE_resource_gold";}
				case SelectionOptionsButtonType.PayTributeSilver:{return "RE_resource_silver";}
				case SelectionOptionsButtonType.PayTributeFood:{return "RE_resource_food";}
				case SelectionOptionsButtonType.PayTributeStone:{return "RE_resource_stone";}
				case SelectionOptionsButtonType.PayTributeWood:{return "RE_resource_wood";}
				case SelectionOptionsButtonType.Battle:{return "RE_icon_battle";}
				case SelectionOptionsButtonType.Cancel:{return "RE_icon_cross";}
				case SelectionOptionsButtonType.CustomiseUnit:{return "RE_icon_soldier";}
				case SelectionOptionsButtonType.Power:{return "RE_icon_church";}
				case SelectionOptionsButtonType.CollectNaturalFood:{return "RE_icon_resource_deer_collect";}
				case SelectionOptionsButtonType.CollectAllNaturalFood:{return "RE_icon_resource_deer_collect_all";}
				case SelectionOptionsButtonType.CollectNaturalSilver:{return "RE_icon_resource_merchant_collect";}
				case SelectionOptionsButtonType.CollectAllNaturalSilver:{return "RE_icon_resource_merchant_collect_all";}
				case SelectionOptionsButtonType.CollectNaturalStone:{return "RE_icon_resource_stones_collect";}
				case SelectionOptionsButtonType.CollectAllNaturalStone:{return "RE_icon_resource_stones_collect_all";}
				case SelectionOptionsButtonType.CollectNaturalWood:{return "RE_icon_resource_deadwood_collect";}
				case SelectionOptionsButtonType.CollectAllNaturalWood:{return "RE_icon_resource_deadwood_collect_all";}
				case SelectionOptionsButtonType.Track:{return "RE_icon_hunt_track";}
				case SelectionOptionsButtonType.Hunt:{return "RE_icon_hunt";}
				case SelectionOptionsButtonType.FillDam:{return "RE_icon_land";}
				case SelectionOptionsButtonType.CraftingMenu:{return "RE_icon_blacksmith";}
				case SelectionOptionsButtonType.PledgingMenu:{return "RE_icon_pledge";}
			}

			return null;
		}
	}
}
