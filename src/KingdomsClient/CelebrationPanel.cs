/*
 * Drives a popup that celebrates one event at a time: gated-content unlocks, quest rewards,
 * purchases, gifts, daily tribute, master completion, duel rank and new regions, plus a lord
 * level-up shown as a stained-glass window. A Setup overload stores the event's inputs and usually
 * calls Initialise, which picks and places a 3D prize model, fills most labels and chooses the
 * first animation state. PanelFrameStepUpdate then runs a small state machine each frame.
 * StainedWait pulses the glass until a background click moves it to LoopInit, which finishes the
 * labels and shows the confirm button before Loop, LoopMap or LoopPVP animate the model.
 * GetComponent looks up child transforms and lazily instantiates prize prefabs, recording their
 * original transforms so each show can restore them. OnConfirmClicked sends acknowledgement
 * orders, destroys per-show objects, returns the state to Init and hides the panel.
 */
#region

using System.Collections.Generic;
using System.Linq;
using KingdomsRealm;
using UnityEngine;

#endregion

namespace KingdomsClient
{
	/// <summary>
	/// One instance is reused across shows; each Setup overwrites only the fields it takes, so
	/// inputs such as m_gift, m_sceneModel or m_cellPickup keep whatever the previous show left
	/// unless that show's path sets them again.
	/// </summary>
	public class CelebrationPanel : GamePanel
	{
		/// <summary>
		/// Caches the confirm button, glow, description panel and stained-glass material once, and
		/// wires both click handlers; every later lookup of these uses the cached references rather
		/// than searching again.
		/// </summary>
		public CelebrationPanel(PanelManager panelManager, DynamicTextureManager textureManager) : base(panelManager, GamePanelType.CelebrationPanel)
		{
			m_textureManager = textureManager;
			m_buildingLayout = new UIBuildingLayout(this);
			m_button = GetComponent("Confirm");
			m_button.GetComponent<UIButtonClick>().OnClicked = this.OnConfirmClicked;
			// Clicking anywhere on the panel root routes to OnBackgroundClicked, which only does
			// something while the stained glass is waiting to be broken.
			GetComponent("CelebrationPanel").GetComponent<UIButtonClick>().OnClicked = this.OnBackgroundClicked;
			m_glow = GetComponent("RE_celebration_glow");
			// Initialise shrinks the glow to almost nothing on every show, and the Loop state
			// restores this captured scale, so the glow only appears once the Loop state runs.
			m_glowScale = m_glow.localScale;

			// One material is shared by every glass shard (GetComponent assigns it as
			// sharedMaterial), so setting _GlowAmount on it in StainedWait lights the whole window
			// at once.
			m_stainedMaterial = Resources.Load<Material>("Realm/CelebrationComponents/RE_honour_stained_glass_mat");

			// The alpha of this panel is set to 0 for a level-up show and faded back in by the
			// Loop state; every other show sets it straight to 1.
			m_descPanel = GetComponent("Desc").gameObject.GetComponent<UIPanel>();
		}

		/// <summary>
		/// Value to say whether this panel, once open, can only be closed by the user (so panel manager references can't close this prematurely)
		/// </summary>
		public override bool UserMustClose
		{
			get { return true; }
		}

		/// <summary>
		/// Runs every frame while the panel is active: first the tutorial auto-dismiss, then the
		/// base update, then the animation for the current m_animState, and finally the model's
		/// visibility for that state.
		/// </summary>
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			// tutorial - auto dismiss after 2 seconds
			if (ClientRealmState.TutorialActive && !m_tutorialAutoClicked)
			{
				// m_timeShown is only stamped by Initialise when the tutorial is active, so the
				// two-second count runs from the last Initialise; m_tutorialAutoClicked makes the
				// simulated click fire once per show.
				float diff = Time.time - m_timeShown;
				if (diff >= 2.0f)
				{
					m_tutorialAutoClicked = true;
					OnBackgroundClicked(null);
				}
			}

			base.PanelFrameStepUpdate(deltaTime);

			switch (m_animState)
			{
				// Reaching Init here means no Initialise has run since construction or since
				// OnConfirmClicked reset the state, as after Setup(CelebrationType, Gift), which
				// does not call Initialise itself. The argument only matters to the Gated branch,
				// which reads m_contentType for its model choice anyway.
				case State.Init:
					Initialise(GatedContentType.AcornCrest01);
					break;

				// Two-phase glow: m_time rises at half speed and drives the glow directly up to
				// 0.4, which takes 0.8 seconds; then the glow pulses as 0.4 + 0.35·sin with time
				// at triple speed, so it swings between 0.05 and 0.75 (for example 0.75 at m_time
				// 0.4 + π/2).
				case State.StainedWait:
				{
					if (m_time > 0.4f)
					{
						m_stainedMaterial.SetFloat("_GlowAmount", (0.4f + Mathf.Sin(m_time - 0.4f) * 0.35f));
						m_time += deltaTime * 3.0f;
					}
					else
					{
						m_stainedMaterial.SetFloat("_GlowAmount", m_time);
						m_time += deltaTime * 0.5f;
					}
				}
				break;

				// Entered from Initialise when there is no level-up, or from OnBackgroundClicked
				// when the glass is broken. It switches to Loop first, so this block runs only
				// once, then fills labels for the types whose text was not set earlier.
				case State.LoopInit:
				{
					m_animState = State.Loop;

					if (m_celebrationType == CelebrationType.Gated)
					{
						SettingUpGated(m_contentType);

						// m_buildingScene is only non-null for building unlocks, since the Gated
						// branch of Initialise clears it and only the building cases create one,
						// so the construction panel highlight appears only for those.
						if (m_buildingScene != null && GatedContentTypeInfo.CanBeUnlocked(m_contentType))
						{
							var facilities = new List<GridCellType>();
							facilities.Add(GetContentPrimaryCellType(m_contentType));
							ClientRealmState.UIManager.ShowConstructionPanelUnlocks(facilities);
						}
						SoundEngine.TriggerUISound("realm_ui_new_building_available_popup");
					}
					else if (m_celebrationType == CelebrationType.GoldPurchased)
					{
						SettingUpItemsPurchased();
					}
					else if (m_celebrationType == CelebrationType.PlayerGift || m_celebrationType == CelebrationType.RegistrationGift)
					{
						SettingUpGoldGift(m_celebrationType == CelebrationType.RegistrationGift);
					}
					else if (m_celebrationType == CelebrationType.RealmResetCompensationGift)
					{
						SettingRealmResetCompensationGoldGift();
					}
					else if (m_celebrationType == CelebrationType.VoucherGift)
					{
						SettingUpVoucherGift();
					}
					else if (m_celebrationType == CelebrationType.HOTDGift)
					{
						SettingUpHOTDGift();
					}
					else if (m_celebrationType != CelebrationType.QuestReward && m_celebrationType != CelebrationType.MasterComplete)
					{
						SettingUpDailyReward();
					}
					// The button was hidden while the glass waited, and m_time restarts at 0 so
					// the Loop rotation begins at sin(0) with no sway.
					ShowComponent(m_button.name);

					m_time = 0.0f;
				}
				break;

				// Loop: the glow gets its full scale back; on a level-up the description fades in
				// over one second and the glass shatters outward from the centre, then the prize
				// model sways around its recorded rotation.
				case State.Loop:
				{
					m_glow.localScale = m_glowScale;
					if (m_showLevelUp == true)
					{
						m_descPanel.alpha = Mathf.Min(1.0f, m_descPanel.alpha + deltaTime);
						// The shatter front is a radius growing at StaindglassVel units per
						// second; only shards whose local position lies inside it start moving, so
						// the window breaks from the middle outward.
						m_stainedRadius += deltaTime * ClientRealm.CelebrationSettings.StaindglassVel;
						for (int i = 0; i < m_stained.childCount; i++)
						{
							Transform trans = m_stained.GetChild(i).transform;
							if (trans.localPosition.magnitude < m_stainedRadius)
							{
								Transform temp = m_stained.GetChild(i);
								// Column 2 of localToWorldMatrix is the shard's world-space z
								// axis; the dot with -Vector3.forward is positive only while that
								// axis points toward -z, so a shard stops moving once it has
								// turned away.
								Vector4 vec = temp.localToWorldMatrix.GetColumn(2);
								if (Vector3.Dot(-Vector3.forward, new Vector3(vec.x, vec.y, vec.z)) > 0)
								{
									// The spin uses the shard's random velocity from m_stainedVel,
									// which Initialise fills in the same order as the children;
									// the scale and outward push factors are applied once per
									// frame, not scaled by deltaTime.
									m_stained.GetChild(i).transform.localEulerAngles += m_stainedVel[i] * deltaTime * 12.0f * ClientRealm.CelebrationSettings.StaindglassVel;
									m_stained.GetChild(i).transform.localScale *= 1.0f + 0.005f * ClientRealm.CelebrationSettings.StaindglassVel;
									m_stained.GetChild(i).transform.localPosition *= 1.0f + 0.0075f * ClientRealm.CelebrationSettings.StaindglassVel;
								}
							}
						}
					}
					if (m_hasRotation == true)
					{
						// The sway is a yaw of sin(m_time)·Rad2Deg·RotationVel degrees applied
						// after the recorded rotation; with RotationVel 0.5 the model swings about
						// ±28.6 degrees, and m_time also advances at RotationVel per second.
						m_sceneModel.localRotation = Quaternion.Euler(m_modelEuler) * Quaternion.Euler(new Vector3(0.0f, Mathf.Sin(m_time) * Mathf.Rad2Deg * ClientRealm.CelebrationSettings.RotationVel, 0.0f));
					}
					else
					{
						m_sceneModel.localRotation = Quaternion.Euler(m_modelEuler);
					}
					// Scale is reapplied every frame from the value captured in Initialise.
					m_sceneModel.localScale = m_modelScale;
					m_time += deltaTime * ClientRealm.CelebrationSettings.RotationVel;
				}
				break;

				// LoopMap animates the newest region on the map: child index region - 1 equals
				// OpenCount - 2, the same child whose colours Initialise captured. Nothing happens
				// unless at least two regions are open.
				case State.LoopMap:
				{
					m_sceneModel.localEulerAngles = m_modelEuler;
					m_sceneModel.localScale = m_modelScale;

					RegionGrid rx = ClientRealmState.ClientRealm.ClientHexGrid.RegionGrid;
					int region = rx.OpenCount - 1;

					if (region >= 1)
					{
						// Timeline in m_time units, which advance at half speed: after 2 (four
						// seconds) the blank overlay's alpha falls as 1 - (m_time - 2), reaching 0
						// one unit later.
						if (m_time > 2)
						{
							m_modelMapBlank.GetChild(region - 1).GetComponent<Renderer>().material.SetColor("_Color", new Color(m_colorMapBlank.r, m_colorMapBlank.g, m_colorMapBlank.b, 1 - (m_time - 2)));
						}

						if (m_time > 0.50f)
						{
							// The crest overlay brightens from 0 at m_time 0.5 to 1 at m_time 2;
							// for example m_time 1.25 gives (0.75 / 1.5) = 0.5.
							float val = Mathf.Min(1.5f, m_time - 0.5f) / 1.5f;
							m_modelMapCrest.GetChild(region - 1).GetComponent<Renderer>().material.SetColor("_OverColor", new Color(val, val, val, val));
						
							if (m_time > 2)
							{
								// After m_time 2 the crest's own colour fades three times faster
								// than the blank overlay; at m_time 2.2 the crest alpha is 0.4
								// while the blank overlay's alpha is 0.8.
								val = m_time - 2;
								m_modelMapCrest.GetChild(region - 1).GetComponent<Renderer>().material.SetColor("_Color", new Color(m_colorMapCrest.r, m_colorMapCrest.g, m_colorMapCrest.b, (1 - (val*3))));
							}
						}
					}

					m_time += deltaTime * 0.5f;
				}
				break;

				// LoopPVP pulses the earned medal, and for medal index 0 also flashes the rank
				// digits and dims the higher medals; m_time runs at 1.5 times real time.
				case State.LoopPVP:
				{
					m_sceneModel.localScale = m_modelScale;
					m_time += deltaTime * 1.5f;

					string[] names = new string[3] { "RE_pvp_bronze", "RE_pvp_silver", "RE_pvp_gold" };
					// For the first 2.45 units the current medal's colour is 0.1 +
					// 0.5·sin(m_time): it peaks at 0.6 at π/2 and is about 0.42 when updates stop,
					// leaving that last colour on the material.
					if (m_time < 1.5f + 0.95f)
					{
						Renderer rend = GetComponent(names[ClientRealmState.PVPRank.MedalIndex]).gameObject.GetComponent<Renderer>();
						float val = Mathf.Sin(m_time) * 0.5f;
						rend.material.SetColor("_Color", new Color(0.1f + val, 0.1f + val, 0.1f + val, 1));
					}

					// Only for medal index 0, and only for 3 units (two seconds): the digits and
					// centre glow with |sin(m_time)|, and past 1.5 the digits switch from the rank
					// + 1 that Initialise showed to the actual rank.
					if (ClientRealmState.PVPRank.MedalIndex == 0 && m_time < 1.5f + 1.5f)
					{
						float val = Mathf.Abs(Mathf.Sin(m_time));
						Color c = new Color(val, val, val, 1);

						if (m_time > 1.5f)
						{
							SetStainedNumbers(ClientRealmState.PVPRank.Rank);
						}

						for (int i = 0; i < names.Length; i++)
						{
							// With medal index 0 this picks the medals at indices 1 and 2; diff
							// goes from 0 at m_time 1.5 to 1 at 2.5, blending each from the on
							// colour to the off colour.
							if (ClientRealmState.PVPRank.MedalIndex < i) //we wish the user to earn one
							{
								float diff = Mathf.Min(1, m_time - 1.5f);
								GetComponent(names[i]).gameObject.GetComponent<Renderer>().material.SetColor("_Color", m_pvpMedalColorOff * diff + m_pvpMedalColorOn * (1 - diff));
							}
						}

						// Written after SetStainedNumbers, which blackens the overlays, so the
						// flashing colour is the one that stays for this frame.
						ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetColor("_OverColor", c);
						ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetColor("_OverColor", c);
						ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetColor("_OverColor", c);

						Renderer r = GetComponent("RE_pvp_center").gameObject.GetComponent<Renderer>();
						r.material.SetColor("_Color", ClientRealm.RealmUISettings.CelebrationPVPCenterColor + c);
					}
					else
					{
						// Outside the flash window, or for any other medal, the digit overlays and
						// the centre are held at their plain colours every frame.
						ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetColor("_OverColor", Color.black);
						ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetColor("_OverColor", Color.black);
						ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetColor("_OverColor", Color.black);

						Renderer r = GetComponent("RE_pvp_center").gameObject.GetComponent<Renderer>();
						r.material.SetColor("_Color", ClientRealm.RealmUISettings.CelebrationPVPCenterColor);
					}
				}
				break;
			}

			// The prize model is hidden while the intact glass is on screen and shown in every
			// other state, so it appears as soon as the glass is broken.
			if (m_sceneModel != null)
			{
				if (m_animState == State.StainedWait)
				{
					HideComponent(m_sceneModel.name);
				}
				else
				{
					ShowComponent(m_sceneModel.name);
				}
			}
		}

		/// <summary>
		/// Quest-complete show. GatedContentType.Count marks "no gated content", which makes
		/// OnConfirmClicked skip the unlock-accepted order; a null reward array makes Initialise
		/// compute an honour reward from the quest name.
		/// </summary>
		public void Setup(string questNameLabel, QuestReward[] questRewards)
		{
			m_celebrationType = CelebrationType.QuestReward;
			m_contentType = GatedContentType.Count;
			m_questNameLabel = questNameLabel;
			m_questRewards = questRewards;
			Initialise(m_contentType);
		}

		/// <summary>
		/// General show for celebration types that need only an amount; the amount feeds the daily
		/// tribute and gold purchase displays, and a non-null pickup cell is removed on confirm.
		/// </summary>
		public void Setup(CelebrationType modePanel, int amount = 0, ClientGridCell cellPickup = null)
		{
			m_celebrationType = modePanel;
			m_contentType = GatedContentType.Count;
			m_goldOrHonourAmount = amount;
			m_cellPickup = cellPickup;
			Initialise(m_contentType);
		}

		/// <summary>
		/// Purchase show; purchaseType chooses between the starter-pack layout and the
		/// single-amount layout, and picks which model is displayed.
		/// </summary>
		public void Setup(CelebrationType modePanel, int amount, ShopItemType purchaseType)
		{
			m_celebrationType = modePanel;
			m_contentType = GatedContentType.Count;
			m_goldOrHonourAmount = amount;
			m_purchaseType = purchaseType;
			Initialise(m_contentType);
		}

		/// <summary>
		/// Gift show; it stores the gift but leaves Initialise to the next frame's Init state. The
		/// gift modes read m_gift.Elements[0], so the gift needs at least one element.
		/// </summary>
		public void Setup(CelebrationType modePanel, Gift gift)
		{
			m_celebrationType = modePanel;
			m_contentType = GatedContentType.Count;
			m_gift = gift;
		}

		/// <summary>
		/// Unlock show: the content type chooses the model, labels and animation state, and its
		/// unlock-offered order is sent during Initialise.
		/// </summary>
		public void Setup(GatedContentType contentType, int amount = 0, ClientGridCell cellPickup = null)
		{
			m_celebrationType = CelebrationType.Gated;
			m_contentType = contentType;
			m_goldOrHonourAmount = amount;
			m_cellPickup = cellPickup;
			Initialise(m_contentType);
		}

		/// <summary>
		/// Master-complete show: the offered order goes out here, before anything is displayed, and
		/// the labels are set here because LoopInit skips MasterComplete. The stored master type
		/// makes OnConfirmClicked send the matching accepted order and then reset it to None.
		/// </summary>
		public void Setup(MasterType masterType)
		{
			m_contentType = GatedContentType.Count;

			// issue following issue order...
			ClientRealmState.IssueCompleteMasterOfferedOrder(masterType);

			var titleLabel = GetComponent("PanelTitle").GetComponent<UILabel>();
			titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Title_DemandFulfilled);

			var headerLabel = GetComponent("ContentTitle").GetComponent<UILabel>();
			headerLabel.text = MasterHelpers.GetMasterNameString(masterType, LanguageManager);

			var descriptionLabel = GetComponent("Description").GetComponent<UILabel>();
			// The <Tick> tag is placed before the localized demand description.
			descriptionLabel.text = "<Tick> " + MasterHelpers.GetDemandsDescription(ClientRealmState.MasterTypeDetails(masterType), LanguageManager);

			m_displayedMasterType = masterType;
			m_celebrationType = CelebrationType.MasterComplete;
			Initialise(m_contentType);
		}

		/// <summary>
		/// Sends the unlock-offered order, replacing the generic Masters content with the specific
		/// first master unlock; the entry removed from LastUnlocked is the argument itself, not the
		/// substituted master. OnConfirmClicked applies the same Masters substitution to the
		/// accepted order.
		/// </summary>
		private void IssueUnlocksOffered(GatedContentType contentType)
		{
			if (contentType == GatedContentType.Masters)
			{
				GatedContentType master = ClientRealmState.ClientGatedContent.FirstMasterUnlock;
				ClientRealmState.IssueUnlockRewardsOfferedOrder(master);
			}
			else
			{
				ClientRealmState.IssueUnlockRewardsOfferedOrder(contentType);
			}

			ClientRealmState.GatedContent.LastUnlocked.Remove(contentType);
		}

		/// <summary>
		/// Fills the unlock text from the gated-content details and switches to the normal title
		/// background; it runs from LoopInit, after any glass has been broken.
		/// </summary>
		private void SettingUpGated(GatedContentType contentType)
		{
			GatedContentUnlockDetails details = ClientRealmState.ClientGatedContent.GetUnlockDetails(contentType);

			UILabel panelTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
			panelTitle.text = details.Title;

			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");

			UILabel contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			contentTitle.text = details.Header;

			UILabel desc = GetComponent("Description").GetComponent<UILabel>();
			desc.text = details.Description;

			SetBulletPoints(details);
		}

		/// <summary>
		/// Returns the transform it activated, or null when no component of that name exists or can
		/// be loaded; since GetComponent can instantiate prefabs, showing a prize name may create
		/// it.
		/// </summary>
		private Transform ShowComponent(string name)
		{
			Transform trans = GetComponent(name);
			if (trans != null)
			{
				NGUITools.SetActive(trans.gameObject, true);
			}
			return trans;
		}

		/// <summary>
		/// Same lookup as ShowComponent, but deactivates; hiding an unknown name is a no-op that
		/// returns null.
		/// </summary>
		private Transform HideComponent(string name)
		{
			Transform trans = GetComponent(name);
			if (trans != null)
			{
				NGUITools.SetActive(trans.gameObject, false);
			}
			return trans;
		}

		/// <summary>
		/// Resolves a name in three steps: an existing child (active or not); the stained-glass
		/// prefab, built once; or a prize prefab loaded from Resources and cached. A name matching
		/// none of these returns null, and a missing prize asset is not cached, so every later call
		/// tries the load again.
		/// </summary>
		private Transform GetComponent(string name)
		{
			Transform child = TransformHelpers.FindIncludingInactive(Transform, name);
			if (child != null)
			{
				return child;
			}

			if (name == "RE_honour_stained_glass")
			{
				if (m_stained == null)
				{
					GameObject bucket = Resources.Load<GameObject>("Realm/CelebrationComponents/" + name);
					m_stained = ((GameObject) Object.Instantiate(bucket)).transform;
					m_stained.name = name;
					// Local position and scale are read before reparenting and written back after,
					// because assigning transform.parent keeps the world transform and would
					// otherwise change these local values.
					Vector3 pos = m_stained.transform.localPosition;
					Vector3 scl = m_stained.transform.localScale;
					m_stained.transform.parent = GetComponent("CelebrationPanel");
					m_stained.transform.localPosition = pos;
					m_stained.transform.localScale = scl;

					// Starts empty with room for every shard; Initialise clears and refills it
					// with one random velocity per child, in child order.
					m_stainedVel = new List<Vector3>(m_stained.childCount);

					m_stainedLocation = new List<KeepLocation>(m_stained.childCount);
					for (int i = 0; i < m_stained.childCount; i++)
					{
						Transform glass = m_stained.GetChild(i).transform;
						glass.GetComponent<Renderer>().sharedMaterial = m_stainedMaterial;
						// The original shard transforms are recorded so each level-up show can
						// reassemble the window before shattering it again.
						m_stainedLocation.Add(new KeepLocation(glass.localPosition, glass.localRotation, glass.localScale));
					}
				}

				return m_stained.transform;
			}

			if (!m_cachedPrizeComponents.ContainsKey(name))
			{
				GameObject building = null;
				GameObject asset = Resources.Load<GameObject>("Realm/CelebrationComponents/Prizes/" + name);

				if (asset != null)
				{
					building = (GameObject) Object.Instantiate(asset);
					building.name = name;
					Vector3 pos = building.transform.localPosition;
					Vector3 scl = building.transform.localScale;
					// Prize prefabs are placed under the Prizes node, the one Initialise walks to
					// hide every prize at the start of a show.
					building.transform.parent = GetComponent("Prizes");
					building.transform.localPosition = pos;
					building.transform.localScale = scl;
					m_cachedPrizeComponents.Add(name, building);
					// The recorded transform is what Initialise restores and what Loop keeps
					// reapplying, so models changed during one show start clean in the next.
					m_modelsLocation.Add(name, new KeepLocation(building.transform.localPosition, building.transform.localRotation, building.transform.localScale));
				}
			}
			if (m_cachedPrizeComponents.ContainsKey(name))
			{
				return m_cachedPrizeComponents[name].transform;
			}

			return null;
		}

		/// <summary>
		/// Starter packs get their own title and description; every other purchase uses the
		/// gold-purchase text.
		/// </summary>
		private void SettingUpItemsPurchased()
		{
			InitialiseLabel("PanelTitle", m_purchaseType == ShopItemType.StarterPack ? LocalizedStringID.Shop_Header_StarterPack : LocalizedStringID.Shop_Header_GoldPurchased);

			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");

			UILabel contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			UILabel desc = GetComponent("Description").GetComponent<UILabel>();

			// The content title key is built from the enum name, for example
			// ShopItemType.GoldPack2 gives "Shop_Item_GoldPack2".
			contentTitle.text = LanguageManager.GetLocalizedString("Shop_Item_" + m_purchaseType);
			desc.text = LanguageManager.GetLocalizedString(m_purchaseType == ShopItemType.StarterPack ? LocalizedStringID.Shop_Description_TransactionComplete_StarterPack : LocalizedStringID.Shop_Description_TransactionComplete);
		}

		/// <summary>
		/// Registration gifts and player gifts differ only in the title and description keys; the
		/// header and data are shared.
		/// </summary>
		private void SettingUpGoldGift(bool registrationGift)
		{
			InitialiseLabel("PanelTitle", registrationGift ? LocalizedStringID.Login_Message_GoldReward_Title : LocalizedStringID.GoldGift_Title);

			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");

			var contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.GoldGift_Header_GoldBonus);
			string descriptionString = LanguageManager.GetLocalizedString(registrationGift ? LocalizedStringID.Login_Message_GoldReward_Core : LocalizedStringID.GoldGift_Description_GoldBonus);
			UILabel desc = GetComponent("Description").GetComponent<UILabel>();
			// The format arguments are {0} gifter name, {1} gifter value and {2} the first
			// element's value; the localized string decides which of them it shows.
			desc.text = string.Format(descriptionString, m_gift.GifterName, m_gift.GifterValue, m_gift.Elements[0].Value);
		}

		private void SettingRealmResetCompensationGoldGift()
		{
			// New for auto-compensation gift for when realm is reset and escrow gold is stolen

			InitialiseLabel("PanelTitle", LocalizedStringID.GoldRefund_Title);
			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");
			var contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.GoldRefund_Header);
			string descriptionString = LanguageManager.GetLocalizedString(LocalizedStringID.GoldRefund_Description);
			UILabel desc = GetComponent("Description").GetComponent<UILabel>();
			// Uses the same three format arguments as SettingUpGoldGift.
			desc.text = string.Format(descriptionString, m_gift.GifterName, m_gift.GifterValue, m_gift.Elements[0].Value);
		}

		/// <summary>
		/// The pledge prize type picks the protector title and description; any other element type
		/// gets the champion ones.
		/// </summary>
		private void SettingUpHOTDGift()
		{
			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");

			var contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.GoldGift_Header_GoldBonus);
			string descriptionString = m_gift.Elements[0].Type == GiftElementType.HOTDPledgePrize
				? LanguageManager.GetLocalizedString(LocalizedStringID.SaintProtectorPrize_Description)
				: LanguageManager.GetLocalizedString(LocalizedStringID.ChampionPrize_Description);

			InitialiseLabel("PanelTitle", m_gift.Elements[0].Type == GiftElementType.HOTDPledgePrize ? LocalizedStringID.SaintProtectorPrize_Title : LocalizedStringID.ChampionPrize_Title);

			// The place key is built from the first element's value, so a value of 3 looks up
			// "Place_3" and that text is inserted into the description.
			string placeString = LanguageManager.GetLocalizedString("Place_" + m_gift.Elements[0].Value);
			UILabel desc = GetComponent("Description").GetComponent<UILabel>();
			desc.text = string.Format(descriptionString, placeString);
		}

		/// <summary>
		/// Only fixed texts are set here; the per-element reward lines are filled in by
		/// SetVoucherGiftMode during Initialise.
		/// </summary>
		private void SettingUpVoucherGift()
		{
			InitialiseLabel("PanelTitle", LocalizedStringID.Unlock_Title_CodeRedeemed);

			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");
			UILabel contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_RedemptionRewards);
			UILabel desc = GetComponent("Description").GetComponent<UILabel>();
			desc.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Description_RedemptionReward);
		}

		/// <summary>
		/// Only the four daily tribute types set the header and description; any other type
		/// reaching here keeps the text already on those labels.
		/// </summary>
		private void SettingUpDailyReward()
		{
			UILabel panelTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
			panelTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Title);

			HideComponent("ContentTitleBackgroundLevelUp");
			ShowComponent("ContentTitleBackground");

			UILabel contentTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
			UILabel desc = GetComponent("Description").GetComponent<UILabel>();

			switch (m_celebrationType)
			{
				case CelebrationType.RewardDailyGold:
					contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_GoldTribute);
					desc.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Gold);
					break;

				case CelebrationType.RewardDailyHonour:
					contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_HonourTribute);
					desc.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Honour);
					break;

				case CelebrationType.RewardDailySilver:
					contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_Silver);
					desc.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Silver);
					break;

				case CelebrationType.RewardDailySkilledWorker:
					contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_Craftsmen);
					desc.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Craftsmen);
					break;
			}
		}

		/// <summary>
		/// Walks the whole hierarchy, destroying any child whose name contains "smoke" and
		/// recursing into the others. Object.Destroy removes objects at the end of the frame, so
		/// the child indices stay valid during the loop.
		/// </summary>
		private void RemoveSmoke(Transform tx)
		{
			for (int i = 0; i < tx.childCount; i++)
			{
				if (tx.GetChild(i).name.Contains("smoke"))
				{
					Object.Destroy(tx.GetChild(i).gameObject);
				}
				else
				{
					RemoveSmoke(tx.GetChild(i));
				}
			}
		}

		/// <summary>
		/// Prepares one show: resets shared widgets, chooses between the level-up glass and the
		/// direct path, sets up the model and labels for m_celebrationType, then restores the
		/// model, glow and shards to their starting transforms. It may set m_animState more than
		/// once; the last assignment wins.
		/// </summary>
		private void Initialise(GatedContentType contentType)
		{
			if (ClientRealmState.TutorialActive)
			{
				m_timeShown = Time.time;
				m_tutorialAutoClicked = false;
			}

			// Undoes changes earlier shows may have made: MasterComplete moves Desc down,
			// SettingUpGated shows the bullet points and PVP fills DescriptionPVP.
			GetComponent("Desc").localPosition = Vector3.zero;
			HideComponent("BulletPoints");
			GetComponent("DescriptionPVP").GetComponent<UILabel>().text = string.Empty;

			// Rotation is on by default; the frame, slot, crest and portrait modes turn it off
			// below.
			m_hasRotation = true;

			// Every prize under Prizes is hidden first, so only the model chosen for this show
			// becomes visible.
			Transform comp = GetComponent("Prizes");
			for (int i = 0; i < comp.childCount; i++)
			{
				HideComponent(comp.GetChild(i).name);
			}

			// Level-up path: it records the new level as seen, hides the description and the
			// confirm button, and sets the glass to show the lord's level. The panel then waits in
			// StainedWait until the background is clicked (or the tutorial clicks it).
			if (!IsRegionUnlock && ShowLevelUpPending)
			{
				m_showLevelUp = true;
				ClientRealmState.LordDetails.LastLevel = ClientRealmState.LordDetails.Level;
				//Lord level up, show stained glass
				m_descPanel.alpha = 0;
				m_animState = State.StainedWait;
				ShowComponent("RE_honour_stained_glass");

				UILabel panelTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
				panelTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Honour_Title);

				HideComponent("ContentTitleBackground");
				ShowComponent("ContentTitleBackgroundLevelUp");

				UILabel contentTitle = GetComponent("ContentTitleLevelUp").GetComponent<UILabel>();
				contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Honour_Description);

				UILabel desc = GetComponent("Description").GetComponent<UILabel>();
				desc.text = string.Empty;

				SetStainedNumbers(ClientRealmState.LordDetails.Level);

				HideComponent(m_button.name);
			}
			else
			{
				m_descPanel.alpha = 1;
				HideComponent("RE_honour_stained_glass");
				ShowComponent(m_button.name);

				m_animState = State.LoopInit;
			}

			// Only the Cathedral and Castle cases change these; they are applied after the switch
			// to size and place a generated building inside its container model.
			float buildingSize = 1.0f;
			Vector3 buildingOffset = Vector3.zero;
			// Most cases assign m_sceneModel; a type or content type that assigns none keeps the
			// model from the previous show.
			switch (m_celebrationType)
			{
				case CelebrationType.RegistrationGift:
				case CelebrationType.PlayerGift:
				case CelebrationType.RealmResetCompensationGift:
					SetGoldGiftMode();
					break;

				case CelebrationType.VoucherGift:
					SetVoucherGiftMode();
					break;

				case CelebrationType.HOTDGift:
					SetHOTDGiftMode();
					break;

				case CelebrationType.GoldPurchased:
					SetGoldPurchaseMode();
					break;

				case CelebrationType.RewardDailyGold:
					SetDailyRewardMode("RE_resource_gold");
					break;

				case CelebrationType.RewardDailyHonour:
					SetDailyRewardMode("RE_resource_honour");
					break;

				case CelebrationType.RewardDailySilver:
					SetDailyRewardMode("RE_resource_silver");
					break;

				case CelebrationType.RewardDailySkilledWorker:
					SetDailyRewardMode("RE_icon_worker_skilled");
					break;

				// The banner model is used and Desc is lowered by 50 units, which the next
				// Initialise resets.
				case CelebrationType.MasterComplete:
				{
					m_sceneModel = GetComponent("RE_celebration_banner");
					HideComponent("ContentTitleBackgroundLevelUp");
					GetComponent("Desc").localPosition = Vector3.up * -50.0f;

					// MasterComplete and QuestReward go straight to Loop unless the level-up glass
					// is waiting. Their labels are set in Setup or in this case block, not in
					// LoopInit.
					if (m_animState != State.StainedWait)
					{
						m_animState = State.Loop;
					}
					break;
				}

				case CelebrationType.QuestReward:
				{
					bool isKingdomsPathQuest = false;
					// A quest is a battle quest when its name matches the active battle quest.
					// Otherwise the realm quests are searched for the King's Path flag; if neither
					// matches, the realm-quest text is used.
					bool isBattleQuest = ClientRealmState.ActiveBattleQuest != null && ClientRealmState.ActiveBattleQuest.Name == m_questNameLabel;

					if (!isBattleQuest)
					{
						foreach (ActiveQuestObjectivesSet questObjectivesSet in ClientRealmState.ActiveRealmQuests)
						{
							if (questObjectivesSet.Name == m_questNameLabel)
							{
								isKingdomsPathQuest = questObjectivesSet.IsKingsPathQuest;
								break;
							}
						}
					}

					InitialiseLabel("Description", isKingdomsPathQuest ? LocalizedStringID.QuestComplete_KingsPath : (isBattleQuest ? LocalizedStringID.QuestComplete_BattleQuest : LocalizedStringID.QuestComplete_RealmQuest));

					ClientRealmState.ActiveRewardsQuestNameLabel = m_questNameLabel;
					// The rewards-offered order is sent while the panel is being set up, not when
					// the player confirms.
					ClientRealmState.IssueQuestRewardsOfferedOrder(m_questNameLabel);

					// Without an explicit reward list the honour amount comes from the battle
					// settings for this quest name; otherwise only the first reward is displayed.
					QuestReward questReward = m_questRewards == null ? new QuestReward(QuestRewardType.Honor, ClientRealmState.BattleSystemSettings.CalcHonorRewardForRealmQuest(m_questNameLabel)) : m_questRewards[0];

					InitialiseLabel("PanelTitle", LocalizedStringID.QuestComplete_Title);

					string questNameString = ClientRealmState.UIManager.LanguageManager.GetLocalizedString(m_questNameLabel);

					HideComponent("ContentTitleBackgroundLevelUp");
					ShowComponent("ContentTitleBackground");

					GetComponent("ContentTitle").GetComponent<UILabel>().text = questNameString;
					ShowComponent("Reward");
					HideComponent("StarterPackRewards");

					// Honour rewards show the crown, and every other reward type shows the coin
					// stack.
					if (questReward.RewardType == QuestRewardType.Honor)
					{
						m_sceneModel = GetComponent("RE_celebration_crown");
					}
					else
					{
						m_sceneModel = GetComponent("RE_celebration_coins_stack");
					}

					GetComponent("RewardAmount").GetComponent<UILabel>().text = questReward.Amount.ToString();
					GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = IconTypeInfo.GetIconSpriteName(questReward.RewardType);

					if (m_animState != State.StainedWait)
					{
						m_animState = State.Loop;
					}

					break;
				}

				// Duel rank show. With medal index 0 the digits start at rank + 1, and LoopPVP
				// switches them to the real rank after 1.5 time units.
				case CelebrationType.PVP:
				{
					m_sceneModel = GetComponent("RE_pvp_rank");
					int rank = ClientRealmState.PVPRank.Rank;
					SetStainedNumbers(ClientRealmState.PVPRank.MedalIndex == 0 ? rank + 1 : rank);
					string[] names = new string[3] { "RE_pvp_bronze", "RE_pvp_silver", "RE_pvp_gold" };
					for (int i = 0; i < names.Length; i++)
					{
						Renderer rend = GetComponent(names[i]).gameObject.GetComponent<Renderer>();
						// A medal is lit when the player's medal index is above it, or for every
						// medal when the index is 0. For example, index 2 lights bronze and silver
						// and leaves gold off.
						if (ClientRealmState.PVPRank.MedalIndex > i || ClientRealmState.PVPRank.MedalIndex == 0)
						{
							rend.material.SetColor("_Color", m_pvpMedalColorOn);
						}
						else
						{
							rend.material.SetColor("_Color", m_pvpMedalColorOff);
						}
					}

					HideComponent("ContentTitleBackground");
					ShowComponent("ContentTitleBackgroundLevelUp");

					UILabel contentTitle = GetComponent("ContentTitleLevelUp").GetComponent<UILabel>();
					contentTitle.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_DuelRank), rank);

					UILabel desc = GetComponent("Description").GetComponent<UILabel>();
					desc.text = string.Empty;

					UILabel descPVP = GetComponent("DescriptionPVP").GetComponent<UILabel>();
					descPVP.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Description_DuelRank);

					UILabel panelTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
					panelTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Title_DuelRank);

					// This overrides any StainedWait set above, so a duel show always runs the PVP
					// animation.
					m_animState = State.LoopPVP;
					break;
				}

				case CelebrationType.Gated:
				{
					// The argument, not m_contentType, decides which unlock-offered order is sent.
					IssueUnlocksOffered(contentType);
					// Cleared so that only the building cases below leave a value for LoopInit's
					// construction-panel check.
					m_buildingScene = null;

					switch (m_contentType)
					{
						case GatedContentType.MasterOverseer:
						case GatedContentType.MasterPriest:
						case GatedContentType.MasterSeaCaptain:
						case GatedContentType.MasterRecruitingSergeant:
						case GatedContentType.MasterSurveyor:
						case GatedContentType.MasterFrenchCarpenter:
						case GatedContentType.MasterFerryman:
						case GatedContentType.MasterBrewer:
						case GatedContentType.MasterPictWarchief:
						case GatedContentType.MasterGambler:
						case GatedContentType.MasterKnightInstructor:
						case GatedContentType.MasterIrrigator:
						case GatedContentType.MasterBishop:
						case GatedContentType.MasterHunter:
						case GatedContentType.MasterShepherd:
						{
							// Masters appear as a framed portrait sprite that does not rotate.
							m_sceneModel = GetComponent("RE_celebration_masterframe");
							Transform backTrans = GetComponent("masterframeSprite");
							UISprite back = backTrans.GetComponent<UISprite>();
							back.spriteName = GetContentImageSpriteNames(m_contentType)[0];
							m_hasRotation = false;
							break;
						}

						case GatedContentType.Masters:
						{
							m_sceneModel = GetComponent("RE_celebration_banner");
							break;
						}

						case GatedContentType.BattleQuests:
						case GatedContentType.Missions:
						case GatedContentType.Dueling:
						{
							HideComponent("backframeTexture");
							m_sceneModel = GetComponent("RE_celebration_backframe");
							// Feature unlocks show a flat background sprite on the back frame; the
							// texture slot that crest and portrait unlocks use is hidden.
							Transform backTrans = ShowComponent("backframeSprite");
							UISprite back = backTrans.GetComponent<UISprite>();
							back.spriteName = GetContentImageSpriteNames(m_contentType)[0];
							m_hasRotation = false;
							break;
						}

						case GatedContentType.CrestSetup:
						{
							// Crest setup shows the crest configured for the "FTUEPlayerArmy"
							// mission, with all of its attributes as they are.
							BattleSystemSetup.MissionSetup starterMission = ClientRealmState.BattleSystemSettings.GetMission("FTUEPlayerArmy");
							ShowCrestItem(starterMission.CrestConfig.AttributeValues);
							break;
						}

						// Each emblem unlock passes the number in its name minus one as the emblem
						// index, for example KeysCrest25 gives 24, with colour 0.
						case GatedContentType.AcornCrest01:
							ShowCrestItem(0, 0);
							break;

						case GatedContentType.KeysCrest25:
							ShowCrestItem(24, 0);
							break;

						case GatedContentType.ArrowsCrest03:
							ShowCrestItem(2, 0);
							break;

						case GatedContentType.SwanCrest34:
							ShowCrestItem(33, 0);
							break;

						case GatedContentType.CrowCrest18:
							ShowCrestItem(17, 0);
							break;

						case GatedContentType.MacesCrest28:
							ShowCrestItem(27, 0);
							break;

						case GatedContentType.StagCrest31:
							ShowCrestItem(30, 0);
							break;

						case GatedContentType.AxesCrest04:
							ShowCrestItem(3, 0);
							break;

						case GatedContentType.BearStandingCrest06:
							ShowCrestItem(5, 0);
							break;

						case GatedContentType.BeaverCrest08:
							ShowCrestItem(7, 0);
							break;

						case GatedContentType.CastleCrest11:
							ShowCrestItem(10, 0);
							break;

						case GatedContentType.CrossedSwordsCrest17:
							ShowCrestItem(16, 0);
							break;

						case GatedContentType.DragonStandingCrest20:
							ShowCrestItem(19, 0);
							break;

						case GatedContentType.KeyCrest24:
							ShowCrestItem(23, 0);
							break;

						case GatedContentType.RoseCrest29:
							ShowCrestItem(28, 0);
							break;

						case GatedContentType.WolfStandingCrest36:
							ShowCrestItem(35, 0);
							break;

						case GatedContentType.WolfhoundCrest38:
							ShowCrestItem(37, 0);
							break;

						// Colour unlocks pass -1 as the emblem and the number in the name minus
						// one as the pattern and colour, for example CrestColor07 gives 6.
						case GatedContentType.CrestColor04:
						{
							ShowCrestItem(-1, 3);
							break;
						}
						case GatedContentType.CrestColor07:
							ShowCrestItem(-1, 6);
							break;

						case GatedContentType.CrestColor08:
							ShowCrestItem(-1, 7);
							break;

						// Portrait unlocks pass the number from their name; ShowPortraitItem
						// converts it to a zero-based value.
						case GatedContentType.PortraitHelmetMale04:
							ShowPortraitItem(PortraitAttributeType.Helmet, 4);
							break;

						case GatedContentType.PortraitHelmetMale05:
							ShowPortraitItem(PortraitAttributeType.Helmet, 5);
							break;

						case GatedContentType.PortraitHelmetMale07:
							ShowPortraitItem(PortraitAttributeType.Helmet, 7);
							break;

						case GatedContentType.PortraitClothesMale03:
							ShowPortraitItem(PortraitAttributeType.Clothes, 3);
							break;

						case GatedContentType.PortraitClothesMale06:
							ShowPortraitItem(PortraitAttributeType.Clothes, 6);
							break;

						case GatedContentType.PortraitClothesMale12:
							ShowPortraitItem(PortraitAttributeType.Clothes, 12);
							break;

						case GatedContentType.PortraitHatFemale01:
							ShowPortraitItem(PortraitAttributeType.Helmet, 1);
							break;

						case GatedContentType.PortraitHatFemale05:
							ShowPortraitItem(PortraitAttributeType.Helmet, 5);
							break;

						case GatedContentType.PortraitHatFemale07:
							ShowPortraitItem(PortraitAttributeType.Helmet, 7);
							break;

						case GatedContentType.PortraitClothesFemale11:
							ShowPortraitItem(PortraitAttributeType.Clothes, 11);
							break;

						case GatedContentType.PortraitClothesFemale12:
							ShowPortraitItem(PortraitAttributeType.Clothes, 12);
							break;

						case GatedContentType.PortraitClothesFemale18:
							ShowPortraitItem(PortraitAttributeType.Clothes, 18);
							break;

						case GatedContentType.PortraitFaceMale08:
							ShowPortraitItem(PortraitAttributeType.Face, 8);
							break;

						case GatedContentType.PortraitFaceMale09:
							ShowPortraitItem(PortraitAttributeType.Face, 9);
							break;

						case GatedContentType.PortraitFaceFemale12:
							ShowPortraitItem(PortraitAttributeType.Face, 12);
							break;

						case GatedContentType.PortraitFaceFemale13:
							ShowPortraitItem(PortraitAttributeType.Face, 13);
							break;

						case GatedContentType.SkullCap:
							ShowPortraitItem(PortraitAttributeType.Helmet, 1);
							break;

						// The argument is the slot number; SetArmySlotMode maps slots 6 to 9 onto
						// its four slot models.
						case GatedContentType.ArmySlot6:
							SetArmySlotMode(6);
							break;

						case GatedContentType.ArmySlot7:
							SetArmySlotMode(7);
							break;

						case GatedContentType.ArmySlot8:
							SetArmySlotMode(8);
							break;

						case GatedContentType.ArmySlot9:
							SetArmySlotMode(9);
							break;

						case GatedContentType.Slums:
						case GatedContentType.Mansions:
						case GatedContentType.Tavern:
						case GatedContentType.ArcheryRange:
						case GatedContentType.Market:
						case GatedContentType.Stable:
						case GatedContentType.Harbour:
						case GatedContentType.Workshop:
						case GatedContentType.SheepFarm:
						case GatedContentType.KnightsManor:
						case GatedContentType.CattleFarm:
						{
							// Generic buildings map their content type to a grid cell;
							// CreateBuildingScene fills m_sceneBuilding and sets m_sceneModel to
							// the container.
							m_buildingScene = CreateBuildingScene(GatedContent.ContentTypeToCell(contentType));
							break;
						}

						case GatedContentType.Cathedral:
						{
							buildingSize = 0.65f;
							// The cathedral is built as a Church cell with the cathedral flag, at
							// 0.65 scale.
							m_buildingScene = CreateBuildingScene(GridCellType.Church, true);
							break;
						}

						case GatedContentType.Castle:
						{
							// The castle is built as the Base cell, shrunk to 0.65 and raised 2.5
							// units inside its container.
							m_buildingScene = CreateBuildingScene(GridCellType.Base);
							buildingSize = 0.65f;
							buildingOffset = new Vector3(0, 2.5f, 0);
							break;
						}

						case GatedContentType.Crafting:
						{
							m_sceneModel = GetComponent("RE_celebration_crafting");
							break;
						}
						case GatedContentType.GoldReward:
						{
							m_sceneModel = GetComponent("RE_celebration_coins_stack");
							break;
						}

						case GatedContentType.RegionUnlock2:
						case GatedContentType.RegionUnlock3:
						case GatedContentType.RegionUnlock4:
						case GatedContentType.RegionUnlock5:
						case GatedContentType.RegionUnlock6:
						{
							// Region unlocks skip the level-up glass (IsRegionUnlock), so this
							// replaces the LoopInit set earlier and LoopInit never runs for them.
							m_animState = State.LoopMap;

							var panelTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
							panelTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Title_NewRegion);

							HideComponent("ContentTitleBackground");
							ShowComponent("ContentTitleBackgroundLevelUp");

							var contentTitle = GetComponent("ContentTitleLevelUp").GetComponent<UILabel>();
							contentTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Description_ConqueredRegion);

							var desc = GetComponent("Description").GetComponent<UILabel>();
							desc.text = string.Empty;

							m_sceneModel = GetComponent("RE_celebration_map");
							Transform tx = GetComponent("RE_celebration_map");

							m_modelMapBlank = tx.FindChild("RE_region_map_blank");
							m_modelMapCrest = tx.FindChild("RE_region_map_crests");

							RegionGrid rx = ClientRealmState.ClientRealm.ClientHexGrid.RegionGrid;
							// With OpenCount regions open, child OpenCount - 2 is the newest; its
							// current material colours are captured as the base colours LoopMap
							// fades.
							int region = rx.OpenCount - 2;

							m_colorMapBlank = m_modelMapBlank.GetChild(region).GetComponent<Renderer>().material.GetColor("_Color");
							m_colorMapCrest = m_modelMapCrest.GetChild(region).GetComponent<Renderer>().material.GetColor("_Color");

							// Every earlier region has both overlays made fully transparent. For
							// example, with OpenCount 4 children 0 and 1 are cleared, and LoopMap
							// animates child 2.
							for (int i = 1; i < rx.OpenCount - 1; i++)
							{
								m_modelMapBlank.GetChild(i - 1).GetComponent<Renderer>().material.SetColor("_Color", new Color(m_colorMapBlank.r, m_colorMapBlank.g, m_colorMapBlank.b, 0));
								m_modelMapCrest.GetChild(i - 1).GetComponent<Renderer>().material.SetColor("_Color", new Color(m_colorMapCrest.r, m_colorMapCrest.g, m_colorMapCrest.b, 0));
								m_modelMapCrest.GetChild(i - 1).GetComponent<Renderer>().material.SetColor("_OverColor", new Color(0, 0, 0, 0));
								m_modelMapCrest.GetChild(i - 1).GetComponent<Renderer>().material.SetColor("_ColorSpecular", new Color(0, 0, 0, 0));
							}
							break;
						}

						case GatedContentType.Tracking:
						{
							m_sceneModel = GetComponent("RE_celebration_bow_and_arrow");
							break;
						}
					}
					break;
				}
			}

			// Every loop state measures its animation from these zeroes.
			m_stainedRadius = 0;
			m_time = 0;

			// Only building unlocks create m_sceneBuilding. It is stripped of smoke, moved to the
			// NGUI layer and parented into the container model; the scale floor of 0.0001 keeps it
			// from collapsing to zero.
			if (m_sceneBuilding != null)
			{
				RemoveSmoke(m_sceneBuilding.transform);
				m_sceneBuilding.SetLayerRecursively(LayerMask.NameToLayer("NGUI"));
				m_sceneBuilding.transform.parent = m_sceneModel;
				m_sceneBuilding.transform.localPosition = Vector3.zero + buildingOffset;
				m_sceneBuilding.transform.localEulerAngles = Vector3.zero;
				m_sceneBuilding.transform.localScale = Vector3.one * Mathf.Max(0.0001f, buildingSize);
			}
			if (m_sceneModel != null)
			{
				ShowComponent(m_sceneModel.name);
				// Models created through GetComponent have a recorded transform. Others keep the
				// scale and rotation values from the last model that had one. The container is
				// moved down by the same offset the building is raised within it.
				if (m_modelsLocation.ContainsKey(m_sceneModel.name))
				{
					KeepLocation loc = m_modelsLocation[m_sceneModel.name];
					m_sceneModel.localPosition = loc.m_position - buildingOffset;
					m_modelScale = loc.m_scale;
					m_modelEuler = loc.m_rotation.eulerAngles;
				}

				m_sceneModel.localScale = m_modelScale;
			}

			// The glow stays at this near-zero scale until the Loop state restores it, so it is
			// not visible during StainedWait, LoopMap or LoopPVP.
			m_glow.localScale = Vector3.one * 0.0001f;

			// Puts every shard back where the prefab had it and draws new velocities: x and z
			// between -1 and 1, and y between 2 and 5 with a random sign, since the integer
			// Random.Range(0, 2) returns 0 or 1.
			if (m_stainedVel != null)
			{
				m_stainedVel.Clear();
				if (m_stained != null)
				{
					for (int i = 0; i < m_stained.childCount; i++)
					{
						m_stained.GetChild(i).transform.localPosition = m_stainedLocation[i].m_position;
						m_stained.GetChild(i).transform.localRotation = m_stainedLocation[i].m_rotation;
						m_stained.GetChild(i).transform.localScale = m_stainedLocation[i].m_scale;
						m_stainedVel.Add(new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(2.0f, 5.0f) * (Random.Range(0, 2) == 0 ? 1.0f : -1.0f), Random.Range(-1.0f, 1.0f)));
					}
				}
			}
		}

		/// <summary>
		/// Value to say this panel should hide options panel before being shown
		/// </summary>
		public override bool HideOptionsPanel
		{
			// Asks for the options panel to be hidden only when one is currently active.
			get { return GamePanelManager.ActiveOptionsPanel != null; }
		}

		private bool IsRegionUnlock
		{
			// Depends on RegionUnlock2 to RegionUnlock6 being contiguous in the enum; any value
			// between them counts as a region unlock.
			get { return (int)m_contentType >= (int)GatedContentType.RegionUnlock2 && (int)m_contentType <= (int)GatedContentType.RegionUnlock6; }
		}

		private bool ShowLevelUpPending
		{
			// Region unlocks never show the level-up glass, even when a level-up is pending; it
			// waits for a later show.
			get { return !IsRegionUnlock && ClientRealmState.ShowLevelUpPending; }
		}

		/// <summary>
		/// Closes the show: it sends the acknowledgements owed for this celebration type, destroys
		/// the generated building and texture, resets the state to Init and hides the panel. It
		/// then sends the unlock-accepted order, clears a shown level-up and notifies the realm
		/// state.
		/// </summary>
		private void OnConfirmClicked(GameObject button)
		{
			if (m_cellPickup != null)
			{
				//If there is a recently purchased building pickup (chest) to remove...
				ClientRealmState.ClientGridCellPickups.RemovePickup(m_cellPickup);
				m_cellPickup = null;
			}

			if (m_displayedMasterType != MasterType.None)
			{
				//If there is a recently purchased master nearly complete...
				ClientRealmState.IssueCompleteMasterAcceptedOrder(m_displayedMasterType);
				m_displayedMasterType = MasterType.None;
			}

			if (m_celebrationType == CelebrationType.GoldPurchased)
			{
				ClientRealmState.IssuePurchaseAcknowledgedOrder();
			}

			// Only player, voucher and hero-of-the-decade gifts are acknowledged here;
			// registration and compensation gifts send no gift order.
			if (m_celebrationType == CelebrationType.PlayerGift || m_celebrationType == CelebrationType.VoucherGift || m_celebrationType == CelebrationType.HOTDGift)
			{
				ClientRealmState.IssueGiftAcknowledgedOrder();
			}

			// Returning to Init means a later frame will run Initialise again if the panel is
			// shown without a Setup call that initialises.
			m_animState = State.Init;

			// Uses Unity's object truth test, which is false for null or already destroyed
			// objects.
			if (m_sceneBuilding)
			{
				Object.Destroy(m_sceneBuilding);
				m_sceneBuilding = null;
			}

			if (m_dynamicTexture != null)
			{
				m_textureManager.DestroyTexture(m_dynamicTexture);
				m_dynamicTexture = null;
			}

			GamePanelManager.HideCurrentPanel();

			// Count marks shows without gated content. Masters is again replaced with the first
			// master unlock, matching IssueUnlocksOffered.
			if (m_contentType != GatedContentType.Count)
			{
				if (m_contentType == GatedContentType.Masters)
				{
					GatedContentType master = ClientRealmState.ClientGatedContent.FirstMasterUnlock;
					ClientRealmState.IssueUnlockRewardsAcceptedOrder(master);
				}
				else
				{
					ClientRealmState.IssueUnlockRewardsAcceptedOrder(m_contentType);
				}
			}

			// m_showLevelUp is only set by Initialise's level-up path, so the pending flag is
			// cleared only when that glass was actually shown.
			if (m_showLevelUp)
			{
				m_showLevelUp = false;
				ClientRealmState.ShowLevelUpPending = false;
			}

			ClientRealmState.OnCelebrationPanelDismissed();
			m_uiManager.HideConstructionPanelUnlocks();

			// After the crest setup unlock the crest tab of the setups panel is opened, once this
			// panel has been hidden.
			if (m_contentType == GatedContentType.CrestSetup)
			{
				GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Crest);
			}
		}

		/// <summary>
		/// Breaking the glass is the only action: from StainedWait it moves to LoopInit, which
		/// shows the button and text, and Loop then runs the shatter.
		/// </summary>
		private void OnBackgroundClicked(GameObject button = null)
		{
			if (m_animState == State.StainedWait)
			{
				m_animState = State.LoopInit;
				SoundEngine.TriggerUISound("realm_ui_popup_glass_shatter");
			}
		}

		/// <summary>
		/// Starts from a copy of the player's current crest attributes, so the avatar config is
		/// left unchanged. It then overrides the emblem, fixes position 3 and scale 2, and uses the
		/// same value for pattern and colour.
		/// </summary>
		private void ShowCrestItem(int emblem, int color)
		{
			var attributes = (int[])ClientRealm.AvatarCrestConfig.AttributeValues.Clone();
			attributes[(int)CrestAttributeType.Emblem] = emblem;
			attributes[(int)CrestAttributeType.EmblemPosition] = 3;
			attributes[(int)CrestAttributeType.EmblemScale] = 2;
			attributes[(int)CrestAttributeType.Pattern] = color;
			attributes[(int)CrestAttributeType.Colour] = color;
			ShowCrestItem(attributes);
		}

		private void ShowCrestItem(int[] attributes)
		{
			HideComponent("backframeSprite");
			ShowComponent("backframeTexture");
			m_hasRotation = false;
			m_itemAttributes = attributes;
			m_hasRotation = false;
			// The render happens in the texture manager's callback; m_sceneModel becomes the
			// shield only when CreateRenderCrest runs, and the texture is destroyed on confirm.
			m_dynamicTexture = m_textureManager.CreateTexture(this.CreateRenderCrest);
		}

		private RenderTexture CreateRenderCrest()
		{
			// Renders a 500 by 500 round-shield crest and applies it to the shield model's
			// _ShieldDiffuseTex.
			RenderTexture tex = CrestGenerator.CreateRenderTexture(500, 500, false);
			CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, m_itemAttributes, tex, true);
			m_sceneModel = GetComponent("RE_celebration_shield");
			m_sceneModel.GetComponent<Renderer>().material.SetTexture("_ShieldDiffuseTex", tex);
			return tex;
		}

		private void ShowPortraitItem(PortraitAttributeType attributeType, int attributeValue)
		{
			// Starts from a copy of the player's portrait attributes and changes one slot; callers
			// pass one-based numbers, so Helmet 5 is stored as 4.
			m_itemAttributes = (int[])ClientRealm.AvatarPortraitConfig.AttributeValues.Clone();
			m_itemAttributes[(int)attributeType] = attributeValue - 1;
			HideComponent("backframeSprite");
			ShowComponent("backframeTexture");
			m_hasRotation = false;

			m_sceneModel = GetComponent("RE_celebration_backframe");
			m_dynamicTexture = m_textureManager.CreateTexture(this.CreatePortraitItem);
		}

		/// <summary>
		/// Called by the texture manager; the 310 by 400 portrait is shown on the back frame's
		/// UITexture.
		/// </summary>
		private RenderTexture CreatePortraitItem()
		{
			// Generate the new portrait from the attributes supplied.
			RenderTexture tex = PortraitGenerator.CreateRenderTexture(310, 400, true);
			PortraitGenerator.RenderPortrait(m_itemAttributes, tex);
			Transform trans = GetComponent("backframeTexture");
			var back = trans.GetComponent<UITexture>();
			back.mainTexture = tex;
			return tex;
		}

		/// <summary>
		/// The layout creates the building, hands it back through m_sceneBuilding and returns the
		/// container prefab's name; GetComponent then finds or instantiates that container.
		/// </summary>
		private Transform CreateBuildingScene(GridCellType cellType, bool isCathedral = false, int tier = 0)
		{
			string prefabName = m_buildingLayout.CreateBuildingScene(cellType, tier, isCathedral, out m_sceneBuilding);
			m_sceneModel = GetComponent(prefabName);
			return m_sceneModel;
		}

		/// <summary>
		/// Shows up to four bullet lines from the unlock details and resizes the description to 100
		/// units high when there are bullets, or 75 when there are none. Any bullets beyond four
		/// are ignored.
		/// </summary>
		private void SetBulletPoints(GatedContentUnlockDetails details)
		{
			string[] bullets = details.BulletPoints;

			ShowComponent("BulletPoints");

			Vector3 loc = GetComponent("Description").localPosition;
			UIWidget ps = GetComponent("Description").GetComponent<UIWidget>();
			NGUIMath.ResizeWidget(ps, ps.pivot, 0, 0, ps.minWidth, bullets.Length > 0 ? 100 : 75);
			// The local position is put back so that the resize only changes the widget's size.
			GetComponent("Description").localPosition = loc;

			for (int i = 0; i < 4; i++)
			{
				Transform bulletTrans = GetComponent("BulletPoint" + (i + 1));

				if (bullets.Length > i)
				{
					ShowComponent(bulletTrans.name);
				}
				else
				{
					HideComponent(bulletTrans.name);
				}

				UILabel lbl = bulletTrans.GetComponent<UILabel>();
				// Only shown bullets get new text; hidden ones keep their old text.
				if (bullets.Length > i)
				{
					lbl.text = "<BULLET> " + LanguageManager.GetLocalizedString(bullets[i]);
				}
			}
		}

		/// <summary>
		/// Writes a number into the three digit slots, using digit textures 0 to 9 and entry 10 for
		/// the unused slots; the overlays are reset to black first. For example, 7 gives slots (10,
		/// 10, 7) and 23 gives (2, 3, 10).
		/// </summary>
		private void SetStainedNumbers(int number)
		{
			ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetColor("_OverColor", Color.black);
			ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetColor("_OverColor", Color.black);
			ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetColor("_OverColor", Color.black);

			if (number < 10)
			{
				ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetTexture("_MainTex", ClientRealm.CelebrationSettings.StainedNumbers[10]);
				ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetTexture("_MainTex", ClientRealm.CelebrationSettings.StainedNumbers[10]);
				ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetTexture("_MainTex", ClientRealm.CelebrationSettings.StainedNumbers[number]);
			}
			else
			{
				ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetTexture("_MainTex", ClientRealm.CelebrationSettings.StainedNumbers[10]);
				ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetTexture("_MainTex", ClientRealm.CelebrationSettings.StainedNumbers[number / 10]);
				ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetTexture("_MainTex", ClientRealm.CelebrationSettings.StainedNumbers[number % 10]);
			}
		}

		/// <summary>
		/// Gold gifts show the first element's value next to the gold icon on the coin stack.
		/// </summary>
		private void SetGoldGiftMode()
		{
			ShowComponent("Reward");
			HideComponent("StarterPackRewards");

			GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = "RE_resource_gold";
			GetComponent("RewardAmount").GetComponent<UILabel>().text = m_gift.Elements[0].Value.ToString();

			m_sceneModel = GetComponent("RE_celebration_coins_stack");
		}

		/// <summary>
		/// Gift positions are one-based and the prize tables are indexed from zero, so position 1
		/// looks up rank 0. An element that is neither a pledge nor a duel prize shows 0 gold.
		/// </summary>
		private void SetHOTDGiftMode()
		{
			Gift.GiftElement element = m_gift.Elements[0];

			m_hotdPosition = element.Value;

			int gold = 0;
			int rank = m_hotdPosition - 1;

			if (element.Type == GiftElementType.HOTDPledgePrize)
			{
				gold = HeroesOfTheDecade.GetPledgeGoldPrize(ClientRealmState.BattleSystemSettings, rank);
			}
			else if (element.Type == GiftElementType.HOTDDuelPrize)
			{
				gold = HeroesOfTheDecade.GetDuelGoldPrize(ClientRealmState.BattleSystemSettings, rank);
			}

			ShowComponent("Reward");
			HideComponent("StarterPackRewards");

			InitialiseSprite("SpriteResource", "RE_resource_gold");
			InitialiseLabel("RewardAmount", gold.ToString());

			m_sceneModel = GetComponent("RE_celebration_coins_stack");
		}

		private void SetVoucherGiftMode()
		{
			m_sceneModel = GetComponent("RE_celebration_chest_closed");

			Transform voucherRewards = ShowComponent("VoucherRewards");

			// With one or two rewards the lines are laid out side by side at width 185; with more
			// they stack vertically at width 125.
			bool isWide = m_gift.Elements.Length <= 2;
			for (int i = 0; i < voucherRewards.childCount; i++)
			{
				Transform child = voucherRewards.GetChild(i);
				// One child slot per gift element; elements beyond the number of child slots are
				// not shown.
				bool show = i < m_gift.Elements.Length;
				if (show)
				{
					ShowComponent(child.name);
				}
				else
				{
					HideComponent(child.name);
				}

				if (show)
				{
					Gift.GiftElement element = m_gift.Elements[i];

					var valueLabel = child.FindIncludingInactive("Value").GetComponent<UILabel>();

					valueLabel.width = isWide ? 185 : 125;

					valueLabel.text = GetVoucherRewardString(element.Type, element.Value);
				}
			}

			var grid = voucherRewards.GetComponent<UIGridExtended>();
			grid.arrangement = isWide ? UIGridExtended.Arrangement.Horizontal : UIGridExtended.Arrangement.Vertical;
			// Reposition applies the new arrangement after the visible children have changed.
			grid.Reposition();
		}

		/// <summary>
		/// Builds one voucher line. Crest rewards give a formatted crest-name phrase, while
		/// resource rewards give a unit tag after the value. For example, Gold 500 gives
		/// "&lt;BULLET&gt;500&lt;Gold&gt;", and a type not listed with value 0 gives just
		/// "&lt;BULLET&gt;".
		/// </summary>
		private string GetVoucherRewardString(GiftElementType rewardType, int value)
		{
			string result = string.Empty;
			string unit = string.Empty;

			switch (rewardType)
			{
				case GiftElementType.DragonCrestEmblem:
					result = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_RedemptionReward_Crest), LanguageManager.GetLocalizedString(LocalizedStringID.CR_Crest_20));
					break;

				case GiftElementType.WolfhoundCrestEmblem:
					result = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_RedemptionReward_Crest), LanguageManager.GetLocalizedString(LocalizedStringID.CR_Crest_38));
					break;

				case GiftElementType.Food:
					unit = "<Food>";
					break;

				case GiftElementType.Gold:
					unit = "<Gold>";
					break;

				case GiftElementType.Silver:
					unit = "<Silver>";
					break;

				case GiftElementType.Stone:
					unit = "<Stone>";
					break;

				case GiftElementType.Wood:
					unit = "<Wood>";
					break;

				case GiftElementType.CraftingMaterial:
					unit = "<Craft>";
					break;

				case GiftElementType.SilverBracelets:
					unit = "<Bracelet>";
					break;
			}

			if (value > 0)
			{
				// When a crest phrase was built, it is formatted a second time with the value;
				// otherwise the value on its own is the text.
				result = string.IsNullOrEmpty(result) ? value.ToString() : string.Format(result, value);
			}
			return "<BULLET>" + result + unit;
		}

		private void SetGoldPurchaseMode()
		{
			// Starter packs show gold, a fixed 350 silver and the second advisor duration from the
			// battle settings; other purchases show a single gold amount.
			bool starterPack = m_purchaseType == ShopItemType.StarterPack;
			if (starterPack)
			{
				ShowComponent("StarterPackRewards");
				HideComponent("Reward");
			}
			else
			{
				ShowComponent("Reward");
				HideComponent("StarterPackRewards");
			}

			if (starterPack)
			{
				GetComponent("GoldAmount").GetComponent<UILabel>().text = m_goldOrHonourAmount.ToString();
				GetComponent("SilverAmount").GetComponent<UILabel>().text = 350.ToString();
				GetComponent("AdvisorDuration").GetComponent<UILabel>().text = UIManager.FormatTimePartial(m_clientRealm.BattleSystemSettings.AdvisorDurations[1], UIManager.TimeFormat.Dynamic);
			}
			else
			{
				GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = "RE_resource_gold";
				GetComponent("RewardAmount").GetComponent<UILabel>().text = m_goldOrHonourAmount.ToString();
			}

			// Each gold pack tier has its own model; a purchase type not listed here keeps the
			// previous model.
			switch (m_purchaseType)
			{
				case ShopItemType.StarterPack:
					m_sceneModel = GetComponent("RE_starter_pack");
					break;
				case ShopItemType.GoldPack0:
					m_sceneModel = GetComponent("RE_celebration_coins_stack");
					break;
				case ShopItemType.GoldPack1:
					m_sceneModel = GetComponent("RE_celebration_pouch");
					break;
				case ShopItemType.GoldPack2:
					m_sceneModel = GetComponent("RE_celebration_bag");
					break;
				case ShopItemType.GoldPack3:
					m_sceneModel = GetComponent("RE_celebration_box");
					break;
				case ShopItemType.GoldPack4:
					m_sceneModel = GetComponent("RE_celebration_chest_open");
					break;
			}
		}

		/// <summary>
		/// Every daily tribute shows the closed chest with the given icon and m_goldOrHonourAmount.
		/// </summary>
		private void SetDailyRewardMode(string nameIcon)
		{
			ShowComponent("Reward");
			HideComponent("StarterPackRewards");

			GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = nameIcon;
			GetComponent("RewardAmount").GetComponent<UILabel>().text = m_goldOrHonourAmount.ToString();

			m_sceneModel = GetComponent("RE_celebration_chest_closed");
		}

		/// <summary>
		/// Lights the slots up to the new one and highlights it. Slot models 06 to 09 sit at
		/// indices 0 to 3, and index i is lit when i &lt; newSlot - 5. For example, newSlot 7
		/// lights 06 and 07 and leaves 08 and 09 dark.
		/// </summary>
		private void SetArmySlotMode(int newSlot)
		{
			Transform bucket = ShowComponent("RE_slot_unlock");
			m_hasRotation = false;

			string[] names = new string[] { "RE_slot_06", "RE_slot_07", "RE_slot_08", "RE_slot_09" };

			Transform prevSlot = null;
			Transform prevGlow = null;

			for (int i = 0; i < names.Length; i++)
			{
				Transform tx = TransformHelpers.FindIncludingInactive(bucket, names[i]);
				Transform glow = TransformHelpers.FindIncludingInactive(bucket, names[i] + "_glow");
				// All glows are hidden first; only the newest lit slot's glow is shown again after
				// the loop.
				HideComponent(glow.name);

				if (i < newSlot - 5)
				{
					prevSlot = tx;
					prevGlow = glow;
					prevSlot.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1));
					prevSlot.GetComponent<Renderer>().material.SetFloat("_PowerFresnel", 0);
				}
				else
				{
					tx.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.125f, 0.125f, 0.125f, 1));
					tx.GetComponent<Renderer>().material.SetFloat("_PowerFresnel", 0);
				}

				ShowComponent(tx.name);
			}

			// prevSlot ends as the last lit slot, which is the newly unlocked one, so only it gets
			// the fresnel highlight.
			if (prevSlot != null)
			{
				//Animate previous slot
				prevSlot.GetComponent<Renderer>().material.SetFloat("_PowerFresnel", 1);
			}
			if (prevGlow != null)
			{
				ShowComponent(prevGlow.name);
			}

			m_sceneModel = GetComponent("RE_slot_unlock");
		}

		/// <summary>
		/// Returns sprite names for a content type, or null for a type not listed. Masters is the
		/// one case with two names; callers in this class read only element 0.
		/// </summary>
		private string[] GetContentImageSpriteNames(GatedContentType contentType)
		{
			switch (contentType)
			{
				case GatedContentType.Castle:
					return new string[1] { "RE_building_castle" };

				case GatedContentType.Slums:
					return new string[1] { "RE_building_slums" };

				case GatedContentType.Mansions:
					return new string[1] { "RE_building_mansion" };

				case GatedContentType.Tavern:
					return new string[1] { "RE_building_tavern" };

				case GatedContentType.ArcheryRange:
					return new string[1] { "RE_building_archery_range" };

				case GatedContentType.Market:
					return new string[1] { "RE_building_market" };

				case GatedContentType.Stable:
					return new string[1] { "RE_building_stable" };

				case GatedContentType.Harbour:
					return new string[1] { "RE_building_harbour" };

				case GatedContentType.Workshop:
					return new string[1] { "RE_building_workshop" };

				case GatedContentType.SheepFarm:
					return new string[1] { "RE_building_sheep" };

				case GatedContentType.KnightsManor:
					return new string[1] { "RE_building_knights_manor" };

				case GatedContentType.CattleFarm:
					return new string[1] { "RE_building_cattle" };

				case GatedContentType.BattleQuests:
					return new string[1] { "RE_backgrounds_battle_quests" };

				case GatedContentType.Missions:
					return new string[1] { "RE_backgrounds_singleplayer" };

				case GatedContentType.Dueling:
					return new string[1] { "RE_backgrounds_pvp" };

				case GatedContentType.ThroneWar:
					return new string[1] { "RE_backgrounds_thronewars" };

				case GatedContentType.Challenge:
					return new string[1] { "RE_backgrounds_challengemap" };

				case GatedContentType.RegionUnlock2:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateGrasswell) };

				case GatedContentType.RegionUnlock3:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateWedgeford) };

				case GatedContentType.RegionUnlock4:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateBrookshire) };

				case GatedContentType.RegionUnlock5:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateCastamire) };

				case GatedContentType.RegionUnlock6:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateAvamore) };

				case GatedContentType.PortraitFaceMale08:
				case GatedContentType.PortraitFaceMale09:
				case GatedContentType.PortraitFaceFemale12:
				case GatedContentType.PortraitFaceFemale13:
					return new string[1] { "RE_pvp_portrait" };

				case GatedContentType.ArmySlot6:
				case GatedContentType.ArmySlot7:
				case GatedContentType.ArmySlot8:
				case GatedContentType.ArmySlot9:
				case GatedContentType.SkullCap:
				case GatedContentType.AcornCrest01:
				case GatedContentType.KeysCrest25:
				case GatedContentType.ArrowsCrest03:
				case GatedContentType.SwanCrest34:
				case GatedContentType.CrowCrest18:
				case GatedContentType.MacesCrest28:
				case GatedContentType.StagCrest31:
				case GatedContentType.AxesCrest04:
				case GatedContentType.PortraitHelmetMale04:
				case GatedContentType.PortraitHelmetMale05:
				case GatedContentType.PortraitHelmetMale07:
				case GatedContentType.PortraitClothesMale03:
				case GatedContentType.PortraitClothesMale06:
				case GatedContentType.PortraitClothesMale12:
				case GatedContentType.PortraitHatFemale01:
				case GatedContentType.PortraitHatFemale05:
				case GatedContentType.PortraitHatFemale07:
				case GatedContentType.PortraitClothesFemale11:
				case GatedContentType.PortraitClothesFemale12:
				case GatedContentType.PortraitClothesFemale18:
				case GatedContentType.CrestColor04:
				case GatedContentType.CrestColor07:
				case GatedContentType.CrestColor08:
				case GatedContentType.BearStandingCrest06:
				case GatedContentType.BeaverCrest08:
				case GatedContentType.CastleCrest11:
				case GatedContentType.CrossedSwordsCrest17:
				case GatedContentType.KeyCrest24:
				case GatedContentType.RoseCrest29:
				case GatedContentType.WolfStandingCrest36:
				case GatedContentType.DragonStandingCrest20:
				case GatedContentType.WolfhoundCrest38:
				case GatedContentType.GoldReward:
				case GatedContentType.CrestSetup:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.Gold) };

				case GatedContentType.Masters:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Priest), MasterHelpers.GetImageSpriteName(MasterType.Overseer) };
				}

				case GatedContentType.MasterOverseer:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Overseer) };
				}

				case GatedContentType.MasterPriest:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Priest) };
				}

				case GatedContentType.MasterSeaCaptain:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.OldSeaCaptain) };
				}

				case GatedContentType.MasterRecruitingSergeant:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.RecruitingSergeant) };
				}

				case GatedContentType.MasterSurveyor:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Surveyor) };
				}

				case GatedContentType.MasterFrenchCarpenter:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.FrenchCarpenter) };
				}

				case GatedContentType.MasterFerryman:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Ferryman) };
				}

				case GatedContentType.MasterBrewer:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.MasterBrewer) };
				}

				case GatedContentType.MasterPictWarchief:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.PictWarchief) };
				}

				case GatedContentType.MasterGambler:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Gambler) };
				}

				case GatedContentType.MasterKnightInstructor:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.KnightInstructor) };
				}

				case GatedContentType.MasterIrrigator:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.IrrigationMaster) };
				}

				case GatedContentType.MasterBishop:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Bishop) };
				}

				case GatedContentType.MasterHunter:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Hunter) };
				}

				case GatedContentType.MasterShepherd:
				{
					return new[] { MasterHelpers.GetImageSpriteName(MasterType.Shepherd) };
				}

				case GatedContentType.Crafting:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.Gold) };

				case GatedContentType.KingsPath:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.Path) };

				case GatedContentType.RateUs:
					return new string[1] { IconTypeInfo.GetIconSpriteName(IconType.Arrow) };
			}
			return null;
		}

		/// <summary>
		/// Maps building unlocks to the grid cell that LoopInit passes to the construction panel;
		/// note KnightsManor maps to KnightsQuarters and Castle to Base. Every other type returns
		/// None.
		/// </summary>
		private GridCellType GetContentPrimaryCellType(GatedContentType contentType)
		{
			switch (contentType)
			{
				case GatedContentType.Castle:
					return GridCellType.Base;
				case GatedContentType.Slums:
					return GridCellType.Slums;
				case GatedContentType.Mansions:
					return GridCellType.Mansions;
				case GatedContentType.Tavern:
					return GridCellType.Tavern;
				case GatedContentType.ArcheryRange:
					return GridCellType.ArcheryRange;
				case GatedContentType.Market:
					return GridCellType.Market;
				case GatedContentType.Stable:
					return GridCellType.Stables;
				case GatedContentType.Harbour:
					return GridCellType.Harbour;
				case GatedContentType.Workshop:
					return GridCellType.Workshop;
				case GatedContentType.SheepFarm:
					return GridCellType.SheepFarm;
				case GatedContentType.KnightsManor:
					return GridCellType.KnightsQuarters;
				case GatedContentType.CattleFarm:
					return GridCellType.CattleFarm;
			}
			return GridCellType.None;
		}

		/// <summary>
		/// Immutable snapshot of a local position, rotation and scale, used to put prize models and
		/// glass shards back to their prefab layout.
		/// </summary>
		private class KeepLocation
		{
			public KeepLocation(Vector3 position, Quaternion rotation, Vector3 scale)
			{
				m_position = position;
				m_rotation = rotation;
				m_scale = scale;
			}

			public readonly Vector3 m_position;
			public readonly Quaternion m_rotation;
			public readonly Vector3 m_scale;
		}

		/// <summary>
		/// Normal order is Init, then optionally StainedWait, then LoopInit, then Loop; LoopMap and
		/// LoopPVP are entered directly from Initialise.
		/// </summary>
		private enum State
		{
			Init,
			StainedWait,
			LoopInit,
			Loop,
			LoopMap,
			LoopPVP,
		}

		private readonly DynamicTextureManager m_textureManager;
		private readonly UIBuildingLayout m_buildingLayout;

		//Set Up -------------
		private CelebrationType m_celebrationType;
		private GatedContentType m_contentType;
		/// <summary>
		/// Radius of the shatter front in the glass's local space; reset to 0 by Initialise and
		/// grown only in Loop while a level-up is shown.
		/// </summary>
		private float m_stainedRadius;
		private Transform m_stained;
		private readonly Transform m_glow;
		private readonly Transform m_button;
		private readonly Material m_stainedMaterial;
		private readonly UIPanel m_descPanel;
		/// <summary>
		/// Index i holds the spin velocity of glass child i; null until the glass prefab is first
		/// created.
		/// </summary>
		private List<Vector3> m_stainedVel;
		/// <summary>
		/// The model shown and animated for the current show; assigned by the mode methods, by the
		/// texture callback, or by CreateBuildingScene.
		/// </summary>
		private Transform m_sceneModel;
		/// <summary>
		/// Non-null only for building unlocks; LoopInit uses it to decide whether to highlight
		/// construction unlocks.
		/// </summary>
		private Transform m_buildingScene;
		/// <summary>
		/// The generated building instance, owned by this panel and destroyed in OnConfirmClicked.
		/// </summary>
		private GameObject m_sceneBuilding;
		private Vector3 m_modelEuler;
		private Vector3 m_modelScale;
		/// <summary>
		/// Original local transforms of prize prefabs, keyed by name, recorded when GetComponent
		/// instantiates them.
		/// </summary>
		private readonly Dictionary<string, KeepLocation> m_modelsLocation = new Dictionary<string, KeepLocation>();
		
		private Transform m_modelMapCrest;
		private Transform m_modelMapBlank;

		private readonly Vector3 m_glowScale;
		/// <summary>
		/// Animation clock shared by every state; each state advances it at its own rate and
		/// Initialise and LoopInit reset it.
		/// </summary>
		private float m_time;
		private bool m_hasRotation;
		private DynamicTexture m_dynamicTexture;

		private int[] m_itemAttributes;
		/// <summary>
		/// None means no master acceptance is owed on confirm.
		/// </summary>
		private MasterType m_displayedMasterType = MasterType.None;
		private int m_goldOrHonourAmount;
		private ShopItemType m_purchaseType;
		private ClientGridCell m_cellPickup;
		private QuestReward[] m_questRewards;
		private string m_questNameLabel;
		private Gift m_gift;
		private int m_hotdPosition;
		private List<KeepLocation> m_stainedLocation;
		private Color m_colorMapBlank;
		private Color m_colorMapCrest;
		private float m_timeShown;
		private bool m_tutorialAutoClicked;
		/// <summary>
		/// Duel medal colours: lit medals are a mid grey, unlit ones a darker, mostly transparent
		/// grey.
		/// </summary>
		private readonly Color m_pvpMedalColorOn = new Color(0.4f, 0.4f, 0.4f, 1);
		private readonly Color m_pvpMedalColorOff = new Color(0.1f, 0.1f, 0.1f, 0.125f);
		private bool m_showLevelUp;
		private State m_animState;
		/// <summary>
		/// Instantiated prize prefabs by name; entries are added only when the Resources load
		/// succeeds.
		/// </summary>
		private readonly Dictionary<string, GameObject> m_cachedPrizeComponents = new Dictionary<string, GameObject>();
	}
}
