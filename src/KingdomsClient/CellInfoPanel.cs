/*
 * Shows an NGUI information panel for the selected map cell or herd, in a minimized side-bar
 * layout or a maximized layout built from a pool of seven title/text sections plus a separate
 * power row. Setup stores the selection, and Setup, RealmChanged and the minimize and maximize
 * tabs raise flags that make PanelFrameStepUpdate run UpdateSections on the next frame. A rebuild
 * refreshes the progress strip and the single minimized widget, claims slot 0 for the name, fills
 * rows by cell type through the shared m_sectionsShown counter, appends bonus, wetland, irrigation
 * and terrain rows, and then hides every slot not claimed. Between rebuilds only the progress
 * timer is redrawn, and only when its text or normalized value moved. Worker icons are laid out as
 * military, skilled and normal workers in that order, and the click and replacement handlers find
 * a worker by counting the icons ahead of it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using KingdomsRealm;

namespace KingdomsClient
{
	/// <summary>
	/// Every widget is located through fixed child names of the panel prefab, such as "010 Title",
	/// "Dude1" or "06TerrainHeight", and GetComponent is called on the result straight away, so
	/// renaming a child in the prefab means updating the matching string in this class.
	/// </summary>
	public class CellInfoPanel : GamePanel
	{
		#region NestedClasses

		/// <summary>
		/// One title-and-text pair of the maximized layout. The constructor resolves both
		/// transforms by name under the panel root, then the fixed children TitleLabel, TitleIcon
		/// and TextLabel beneath them; TitleIcon is optional and stays null when the title has no
		/// such child, which SetTitle checks before touching it.
		/// </summary>
		class Section
		{
			public Section(Transform root, string titleName, string textName)
			{
				TitleTransform = TransformHelpers.FindIncludingInactive(root, titleName);
				TitleLabel = TransformHelpers.FindIncludingInactive(TitleTransform, "TitleLabel").GetComponent<UILabel>();
				Transform titleIcon = TransformHelpers.FindIncludingInactive(TitleTransform, "TitleIcon");
				TitleIcon = (titleIcon != null)? titleIcon.GetComponent<UISprite>() : null;
				TextTransform = TransformHelpers.FindIncludingInactive(root, textName);
				Text = TransformHelpers.FindIncludingInactive(TextTransform, "TextLabel").GetComponent<UILabel>();
			}

			public UILabel Text
			{
				get;
				private set;
			}

			UILabel TitleLabel
			{
				get;
				set;
			}

			public UISprite TitleIcon
			{
				get;
				private set;
			}

			public Transform TitleTransform
			{
				get;
				private set;
			}

			public Transform TextTransform
			{
				get;
				private set;
			}

			/// <summary>
			/// Sets the title text and, when this section has an icon sprite, swaps the sprite for
			/// the given icon type and hides it for IconType.None, so a slot reused for a plain row
			/// does not keep an icon from an earlier fill.
			/// </summary>
			public void SetTitle(string titleText, IconType titleIcon = IconType.None)
			{
				TitleLabel.text = titleText;
				if (TitleIcon != null)
				{
					TitleIcon.spriteName = IconTypeInfo.GetIconSpriteName(titleIcon);
					NGUITools.SetActive(TitleIcon.gameObject, titleIcon != IconType.None);
				}
			}

			public void SetDescriptionText(string text, Color color)
			{
				Text.text = text;
				Text.color = color;
				// Copies the label's height onto its parent widget each time the text changes, so
				// the parent's size follows the wrapped text rather than keeping the height from a
				// previous, longer or shorter description.
				Text.parent.transform.GetComponent<UIWidget>().height = Text.height;
			}

			public void SetDescriptionTextPivot(UIWidget.Pivot pivot)
			{
				Text.pivot = pivot;
			}

			public void SetDescriptionTextColor(Color color)
			{
				Text.color = color;
			}
		}

		/// <summary>
		/// Section variant for the battle order row. Besides title and text it holds the power
		/// icon, a rank grid and three star sprites; this constructor only sizes the Stars array,
		/// and the panel constructor fills all of these from children of the title transform.
		/// </summary>
		class PowerSection : Section
		{
			public PowerSection(Transform root, string titleName, string textName)
				: base(root, titleName, textName)
			{
				// Fixed at three entries; ShowPowerSection loops over exactly three indices when
				// hiding them.
				Stars = new UISprite[3];
			}

			public UISprite Icon
			{
				get;
				set;
			}

			public UIGridExtended RankGrid
			{
				get;
				set;
			}

			public UISprite[] Stars
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// Widget handles for the progress strip. ShowProgress uses two layouts: with a running
		/// timer the left and right icons plus the arrow slider with its time and action labels are
		/// shown; without one only the centre icon and centre label are shown. The filter sprites
		/// are overlays toggled for frozen states.
		/// </summary>
		class CellProgress
		{
			public CellProgress()
			{
			}

			public Transform LeftTransform
			{
				get;
				set;
			}

			public Transform RightTransform
			{
				get;
				set;
			}

			public Transform CenterTransform
			{
				get;
				set;
			}

			public Transform ArrowTransform
			{
				get;
				set;
			}

			public UISprite IconLeft
			{
				get;
				set;
			}

			public UISprite IconFilterLeft
			{
				get;
				set;
			}

			public UISprite IconRight
			{
				get;
				set;
			}

			public UISprite IconFilterRight
			{
				get;
				set;
			}

			public UISprite IconCenter
			{
				get;
				set;
			}

			public UISprite IconFilterCenter
			{
				get;
				set;
			}

			public UILabel CenterLabel
			{
				get;
				set;
			}

			public UILabel TimeRemaining
			{
				get;
				set;
			}

			public UISlider Slider
			{
				get;
				set;
			}

			public UISprite SliderSprite
			{
				get;
				set;
			}

			public UILabel ActionLabel
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Parallel arrays indexed by worker slot, 0 to NumWorkerSlots - 1: the clickable worker
		/// sprite, a life label, a lifetime slider and the slider's foreground sprite. Index i in
		/// every array belongs to the same on-screen icon, which is why the panel constructor fills
		/// all four in one loop.
		/// </summary>
		class Workers
		{
			public Workers()
			{
				Dudes = new UISprite[NumWorkerSlots];
				Life = new UILabel[NumWorkerSlots];
				Slider = new UISlider[NumWorkerSlots];
				SliderForeground = new UISprite[NumWorkerSlots];
			}

			public Transform LocalTransform
			{
				get;
				set;
			}

			public UISprite[] Dudes
			{
				get;
				private set;
			}

			public UILabel[] Life
			{
				get;
				private set;
			}

			public UISlider[] Slider
			{
				get;
				private set;
			}

			public UISprite[] SliderForeground
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// Labels for free skilled workers on the left and free normal workers on the right, shown
		/// only by ShowAvailableWorkersAndBuildings and only while no progress timer is visible.
		/// </summary>
		class WorkForce
		{
			public WorkForce()
			{ } 

			public Transform LocalTransform
			{
				get;
				set;
			}

			public UILabel LeftValue
			{
				get;
				set;
			}

			public UILabel RightValue
			{
				get;
				set;
			}
		}

		// Private Class used to animate a reinforcement based on its Icon index and count
		class WorkerReplacementDetails
		{
			/// <summary>
			/// Worker slot in Workers.Dudes whose sprite is pulsed; OnWorkerReplaced computes it
			/// from the cell's retiring timer index plus the number of icons placed ahead of that
			/// worker group.
			/// </summary>
			private int m_iconIndex;

			KingdomsRealm.GridCell m_cell;

			Workers m_workers;
			/// <summary>
			/// Snapshot of the active worker counts when the replacement was recorded. Any later
			/// difference means the line-up changed, and UpdateHighlight then ends the animation
			/// because the slot index was computed for the old line-up.
			/// </summary>
			int m_activeNormal;
			int m_activeSkilled;
			int m_activeMilitary;

			/// <summary>
			/// Remaining animation time in seconds, counted down from 1 by Time.deltaTime on every
			/// UpdateHighlight call.
			/// </summary>
			float m_animTime = 1f;

			// Constructor state is for checking we are monitoring the same Cell
			public WorkerReplacementDetails(int iconIndex, SelectionItem currentSelection, Workers workers)
			{
				// The panel's own Workers instance, so the highlight writes directly onto the live
				// icon sprite for that slot.
				m_workers = workers;

				m_iconIndex = iconIndex;

				// Compared against the current selection's cell in UpdateHighlight; a different
				// cell ends the animation and clears the glow.
				m_cell = currentSelection.Cell;

				m_activeNormal = currentSelection.WorkerRequirementDetails.ActiveWorkers;
				m_activeSkilled = currentSelection.WorkerRequirementDetails.ActiveSkilledWorkers;
				m_activeMilitary = currentSelection.WorkerRequirementDetails.ActiveMilitaryWorkers;
			}

			// Returns TRUE if complete and can be removed
			public bool UpdateHighlight(SelectionItem currentSelectionItem)
			{
				// Ends early and zeroes the glow when the selection is gone, points at another
				// cell, has no worker requirement details, or its active normal, skilled or
				// military counts differ from the snapshot taken in the constructor.
				if (currentSelectionItem == null || currentSelectionItem.Cell != m_cell ||
					currentSelectionItem.WorkerRequirementDetails == null ||
					currentSelectionItem.WorkerRequirementDetails.ActiveWorkers != m_activeNormal ||
					currentSelectionItem.WorkerRequirementDetails.ActiveSkilledWorkers != m_activeSkilled ||
					currentSelectionItem.WorkerRequirementDetails.ActiveMilitaryWorkers != m_activeMilitary)
				{
					m_workers.Dudes[m_iconIndex].overbright = 0f;
					return true;
				}
				else
				{
					// The glow follows half a sine wave over one second of accumulated time: at
					// m_animTime 1 it is sin(0) = 0, at 0.5 it is sin(pi/2) = 1, and as the time
					// nears 0 it falls back towards sin(pi) = 0, so the icon brightens and fades
					// once. Completion is reported when m_animTime reaches 0 or below, leaving the
					// last computed value on the sprite.
					m_workers.Dudes[m_iconIndex].overbright = Mathf.Sin(Mathf.PI * (1f - m_animTime));
					m_animTime -= Time.deltaTime;
					return (m_animTime <= 0f);
				}
			}
		}

		#endregion

		/// <summary>
		/// Sprite names for worker icons used by ShowWorkerSlots: soldier, skilled and normal
		/// sprites for filled slots, the skilled-empty sprite for required but unfilled skilled
		/// slots, and the either-empty sprite for every slot left after those.
		/// </summary>
		private const string EitherEmptySpriteName = "RE_thumbnail_skilled_slash_worker_empty";
		private const string SkilledEmptySpriteName = "RE_thumbnail_skilled_worker_empty";
		private const string WorkerSpriteName = "RE_thumbnail_worker";
		private const string SkilledSpriteName = "RE_thumbnail_skilled_worker";
		private const string MilitaryWorkerSpriteName = "RE_thumbnail_soldier";
		private const int SectionEndSpace = 0;
		/// <summary>
		/// Size of the section pool in the maximized layout; ShowSection silently drops any row
		/// past this count.
		/// </summary>
		private const int MaxSections = 7;
		/// <summary>
		/// Number of worker icons. The Workers arrays and the last loop of ShowWorkerSlots use it,
		/// and OnWorkerDudeClicked reads the slot from the single digit at the end of each icon's
		/// name, which works for up to nine icons.
		/// </summary>
		private const int NumWorkerSlots = 5;

		//used to track when minimised what info section should be shown on the side bar 
		enum MinizedInfoType
		{
			/// <summary>
			/// Which single widget the minimized side bar shows. ShowMinimizedInfo walks values 0
			/// up to Count, and Count is aliased to None, so the eight real types are visited and
			/// None is never dispatched.
			/// </summary>
			TerrainHeight = 0,
			ResourceCapacity,
			CollectionLimit,
			RecruitedUnit,
			SelectedOrder,
			WorkerSlots,
			AvailableWorkersAndBuildings,
			HerdSize,
			None,
			Count = None
		}
		/// <summary>
		/// Slot index where normal worker icons begin, counting military workers and assigned
		/// skilled workers ahead of them; for example 1 military and 2 skilled gives 3. Returns -1
		/// when the selection has no worker requirement details, and reads m_cell, so it reflects
		/// the cell stored by the last rebuild.
		/// </summary>
		private int FirstNormalWorkerSlotIndex
		{
			get
			{
				SelectionItemWorkerRequirementDetails workerRequirementDetails = m_selectionItem != null ? m_selectionItem.WorkerRequirementDetails : null;
				if (workerRequirementDetails == null)
				{
					return -1;
				}
				else
				{
					return m_cell.MilitaryWorkerCount + m_cell.SkilledWorkersAssigned;
				}
			}
		}

		/// <summary>
		/// Maps each minimized widget type to the cell types that show it. The sets listed here do
		/// not overlap, so the first match found by MinimizedInfoType does not depend on
		/// enumeration order. HerdSize has no entry because it is chosen from HasGrazers, and
		/// unlisted cell types end up as None unless the hidden-fish or water rule applies.
		/// </summary>
		private static readonly Dictionary<MinizedInfoType, HashSet<GridCellType>> MinimizedInfoTypes = new Dictionary<MinizedInfoType, HashSet<GridCellType>>
			{
				{ 
					MinizedInfoType.TerrainHeight, 
					new HashSet<GridCellType>() 
					{
						GridCellType.Slums,
						GridCellType.Houses,
						GridCellType.Mansions,
						GridCellType.PineForest,
						GridCellType.DecidForest,
						GridCellType.Sand,
						GridCellType.Barren,
						GridCellType.Grass,
						GridCellType.Crop,
						GridCellType.Tomb,
						GridCellType.PineStumps,
						GridCellType.DecidStumps,
						GridCellType.Ruins,
						GridCellType.Path,
						GridCellType.Bridge,
						GridCellType.Dam,
						GridCellType.EnemyTower,
						GridCellType.EnemyTowerBase,
						GridCellType.Riverbed,
						GridCellType.Digsite,
					} 
				},

				{ 
					MinizedInfoType.ResourceCapacity, 
					new HashSet<GridCellType>() 
					{
						GridCellType.StoneDeposit,
						GridCellType.CoalDeposit,
						GridCellType.SilverDeposit,
						GridCellType.GoldDeposit,
						GridCellType.NaturalFood,
						GridCellType.NaturalSilver,
						GridCellType.NaturalStone,
						GridCellType.NaturalWood,
						GridCellType.Fish,

						GridCellType.HuntingBears,
						GridCellType.HuntingBoars,
						GridCellType.HuntingWolves
					} 
				},

				{ 
					MinizedInfoType.CollectionLimit, 
					new HashSet<GridCellType>() 
					{
						GridCellType.Harbour,
						GridCellType.Farm,
						GridCellType.WoodCutter,
						GridCellType.Quarry,
						GridCellType.SheepFarm,
						GridCellType.CattleFarm,
					} 
				},

				{ 
					MinizedInfoType.RecruitedUnit, 
					new HashSet<GridCellType>() 
					{
						GridCellType.Barracks,
						GridCellType.ArcheryRange,
						GridCellType.Stables,
						GridCellType.KnightsQuarters,
						GridCellType.Workshop,
					} 
				},

				{ 
					MinizedInfoType.SelectedOrder, 
					new HashSet<GridCellType>() 
					{
						GridCellType.Church
					} 
				},

				{ 
					MinizedInfoType.WorkerSlots, 
					new HashSet<GridCellType>() 
					{
						GridCellType.Blacksmith,
						GridCellType.Market,
						GridCellType.Tavern
					} 
				},

				{ 
					MinizedInfoType.AvailableWorkersAndBuildings, 
					new HashSet<GridCellType>() 
					{
						GridCellType.Base
					} 
				},
			};
		
		/// <summary>
		/// Current selection, set by Setup. While it is null UpdateSections returns false and the
		/// type-specific rows are not rebuilt.
		/// </summary>
		SelectionItem m_selectionItem;

		/// <summary>
		/// Backgrounds for the two layouts; after either tab handler runs exactly one of them is
		/// active.
		/// </summary>
		readonly Transform m_minimizedBackground;
		readonly Transform m_maximizedBackground;
		readonly UISprite m_maximizedSprite;
		readonly UISprite m_separator;
		/// <summary>
		/// Name row of the minimized layout; in the maximized layout the name is written into pool
		/// slot 0 instead and this row is hidden.
		/// </summary>
		readonly Transform m_sharedNameTransform;
		readonly UILabel m_sharedNameLabel;
		/// <summary>
		/// Irrigated and wetlands icons beside the name, one pair per layout; ShowNameSection
		/// toggles only the pair belonging to the active layout.
		/// </summary>
		readonly GameObject m_minimizedNameIrrigatedIcon;
		readonly GameObject m_maximizedNameIrrigatedIcon;
		readonly GameObject m_minimizedNameWetlandsIcon;
		readonly GameObject m_maximizedNameWetlandsIcon;
		/// <summary>
		/// Pending worker replacement highlights, added by OnWorkerReplaced and removed once
		/// UpdateHighlight reports completion.
		/// </summary>
		readonly List<WorkerReplacementDetails> m_replacedWorkers = new List<WorkerReplacementDetails>();

		/// <summary>
		/// Pool of sections filled in call order during a rebuild: slot 0 is the name and later
		/// slots are handed out by ShowSection through m_sectionsShown.
		/// </summary>
		readonly Section[] m_sections = new Section[MaxSections];
		/// <summary>
		/// Power row kept outside the pool; only ShowPowerSection changes its visibility.
		/// </summary>
		readonly PowerSection m_specialInfoSection;

		readonly CellProgress m_progress = new CellProgress();
		readonly Workers m_workers = new Workers();
		readonly WorkForce m_workForce = new WorkForce();

		readonly UIButton m_maximizeButton;
		readonly UIGridExtended m_maximizedInfoGrid;
		readonly UIWidget m_maximizedContentWidget;

		/// <summary>
		/// Number of pool slots claimed in the current rebuild. UpdateSections resets it to 0,
		/// ShowNameSection and each visible ShowSection raise it, and NextSection and
		/// HideUnusedSections read the final value.
		/// </summary>
		int m_sectionsShown;
		int m_sectionShowIndex;
		/// <summary>
		/// m_isMinimized picks which layout the Show methods fill. m_settingUp and m_dirty both
		/// request a full rebuild on the next frame; m_settingUp additionally triggers a grid
		/// reposition and is cleared right after it.
		/// </summary>
		bool m_isMinimized;
		bool m_settingUp;
		bool m_dirty;

		/// <summary>
		/// m_cell is the selected cell for the current rebuild, reassigned from the selection in
		/// UpdateSections and UpdateSectionTimersOnly and cleared by both tab handlers. m_mobile is
		/// set only when the selection is a MobileSelection and is null otherwise.
		/// </summary>
		ClientGridCell m_cell;
		ClientMobile m_mobile;
		
		SelectionItemProgressDetails m_progressDetails;
		/// <summary>
		/// Last progress text and normalized value that were drawn; UpdateSectionTimersOnly skips
		/// ShowProgress while neither has moved.
		/// </summary>
		string m_previousTimeRemaining;
		float m_previousTimeNormal;

		/// <summary>
		/// Resolves every widget once by name and wires the click handlers. Pool section i uses
		/// children named with the two-digit number i + 1 followed by "0 Title" and "1 Text", so
		/// index 0 maps to "010 Title" and "011 Text" and index 6 to "070 Title" and "071 Text".
		/// </summary>
		public CellInfoPanel(PanelManager panelManager) : base(panelManager, GamePanelType.CellInfoPanel)
		{
			m_minimizedBackground = TransformHelpers.FindIncludingInactive(Transform, "MinimizedBackground");
			m_maximizedBackground = TransformHelpers.FindIncludingInactive(Transform, "MaximizedBackground");

			m_maximizedSprite = m_maximizedBackground.GetComponent<UISprite>();

			for (int sectionIndex = 0; sectionIndex < MaxSections; ++sectionIndex)
			{
				m_sections[sectionIndex] = new Section(Transform, (sectionIndex + 1).ToString("00") + "0 Title", (sectionIndex + 1).ToString("00") + "1 Text");
			}

			// The power row uses its own children, "012 Title" and "013 Text", with the icon, rank
			// grid and the three stars looked up under its title transform.
			m_specialInfoSection = new PowerSection(Transform, "012 Title", "013 Text");
			m_specialInfoSection.Icon = (TransformHelpers.FindIncludingInactive(m_specialInfoSection.TitleTransform, "IconSprite")).GetComponent<UISprite>();
			m_specialInfoSection.RankGrid = (TransformHelpers.FindIncludingInactive(m_specialInfoSection.TitleTransform, "RankGrid")).GetComponent<UIGridExtended>();
			m_specialInfoSection.Stars[0] = (TransformHelpers.FindIncludingInactive(m_specialInfoSection.TitleTransform, "Star0")).GetComponent<UISprite>();
			m_specialInfoSection.Stars[1] = (TransformHelpers.FindIncludingInactive(m_specialInfoSection.TitleTransform, "Star1")).GetComponent<UISprite>();
			m_specialInfoSection.Stars[2] = (TransformHelpers.FindIncludingInactive(m_specialInfoSection.TitleTransform, "Star2")).GetComponent<UISprite>();
			
			m_sharedNameTransform = TransformHelpers.FindIncludingInactive(Transform, "01SharedName");
			m_sharedNameLabel = TransformHelpers.FindIncludingInactive(Transform, "SharedNameLabel").GetComponent<UILabel>();

			Transform minimizedContent = TransformHelpers.FindIncludingInactive(Transform, "MinimizedContent");
			Transform maximizedContent = TransformHelpers.FindIncludingInactive(Transform, "MaximizedContent");
			m_minimizedNameIrrigatedIcon = TransformHelpers.FindIncludingInactive(minimizedContent, "MinimizedNameIrrigatedIcon").gameObject;
			m_minimizedNameWetlandsIcon = TransformHelpers.FindIncludingInactive(minimizedContent, "MinimizedNameWetlandsIcon").gameObject;
			m_maximizedNameIrrigatedIcon = TransformHelpers.FindIncludingInactive(maximizedContent, "MaximizedNameIrrigatedIcon").gameObject;
			m_maximizedNameWetlandsIcon = TransformHelpers.FindIncludingInactive(maximizedContent, "MaximizedNameWetlandsIcon").gameObject;
			
			m_separator = TransformHelpers.FindIncludingInactive(Transform, "02Separator").GetComponent<UISprite>();

			// The four progress parts are found under the panel root; their icons, filters, labels
			// and slider are then looked up inside each part.
			m_progress.LeftTransform = TransformHelpers.FindIncludingInactive(Transform, "0Left");
			m_progress.RightTransform = TransformHelpers.FindIncludingInactive(Transform, "1Right");
			m_progress.CenterTransform = TransformHelpers.FindIncludingInactive(Transform, "2Center");
			m_progress.ArrowTransform = TransformHelpers.FindIncludingInactive(Transform, "3Arrow");
		
			m_progress.SliderSprite = TransformHelpers.FindIncludingInactive(m_progress.ArrowTransform, "Background").GetComponent<UISprite>();
			m_progress.CenterLabel = TransformHelpers.FindIncludingInactive(m_progress.CenterTransform, "Label").GetComponent<UILabel>();
			m_progress.IconCenter = TransformHelpers.FindIncludingInactive(m_progress.CenterTransform, "Icon").GetComponent<UISprite>();

			m_progress.IconLeft = TransformHelpers.FindIncludingInactive(m_progress.LeftTransform, "IconLeft").GetComponent<UISprite>();
			m_progress.IconRight = TransformHelpers.FindIncludingInactive(m_progress.RightTransform, "IconRight").GetComponent<UISprite>();

			m_progress.IconFilterCenter = TransformHelpers.FindIncludingInactive(m_progress.CenterTransform, "Filter").GetComponent<UISprite>();
			m_progress.IconFilterLeft = TransformHelpers.FindIncludingInactive(m_progress.LeftTransform, "FilterLeft").GetComponent<UISprite>();
			m_progress.IconFilterRight = TransformHelpers.FindIncludingInactive(m_progress.RightTransform, "FilterRight").GetComponent<UISprite>();

			m_progress.TimeRemaining = TransformHelpers.FindIncludingInactive(m_progress.ArrowTransform, "TimeRemaining").GetComponent<UILabel>();
			m_progress.Slider = m_progress.ArrowTransform.GetComponent<UISlider>();
			m_progress.ActionLabel = TransformHelpers.FindIncludingInactive(m_progress.ArrowTransform, "ProgressLabel").GetComponent<UILabel>();

			m_workers.LocalTransform = TransformHelpers.FindIncludingInactive(Transform, "04Workers");
			// Wires each worker slot: the "Dude" sprites under 04Workers, plus the "Label" and
			// "Slider" children with the same number, which are looked up from the panel root
			// rather than from 04Workers.
			for (int dudeIndex = 0; dudeIndex < NumWorkerSlots; ++dudeIndex)
			{
				m_workers.Dudes[dudeIndex] = TransformHelpers.FindIncludingInactive(m_workers.LocalTransform, "Dude" + (dudeIndex + 1)).GetComponent<UISprite>();
				// All icons share one click handler, which tells them apart by the object name.
				m_workers.Dudes[dudeIndex].GetComponent<UIButtonClick>().OnClicked = OnWorkerDudeClicked;

				m_workers.Life[dudeIndex] = TransformHelpers.FindIncludingInactive(Transform, "Label" + (dudeIndex + 1)).GetComponent<UILabel>();

				Transform sliderTransform = TransformHelpers.FindIncludingInactive(Transform, "Slider" + (dudeIndex + 1));
				m_workers.Slider[dudeIndex] = sliderTransform.GetComponent<UISlider>();
				m_workers.SliderForeground[dudeIndex] = TransformHelpers.FindIncludingInactive(sliderTransform, "Foreground").GetComponent<UISprite>();
			}

			m_workForce.LocalTransform = TransformHelpers.FindIncludingInactive(Transform, "05WorkForce");
			m_workForce.LeftValue = TransformHelpers.FindIncludingInactive(m_workForce.LocalTransform, "ValueLeft").GetComponent<UILabel>();
			m_workForce.RightValue = TransformHelpers.FindIncludingInactive(m_workForce.LocalTransform, "ValueRight").GetComponent<UILabel>();

			// The MaximizedTab button collapses the panel and the MinimizedTab button expands it.
			TransformHelpers.FindIncludingInactive(Transform, "MaximizedTab").GetComponent<UIButtonClick>().OnClicked = OnMinimizeClicked;
			m_maximizeButton = TransformHelpers.FindIncludingInactive(Transform, "MinimizedTab").GetComponent<UIButton>();
			m_maximizeButton.recursiveChildColorTweening = true;
			m_maximizeButton.GetComponent<UIButtonClick>().OnClicked = OnMaximizeClicked;

			// The content widget and its grid are the same MaximizedContent object; the grid is
			// repositioned after each setup rebuild.
			m_maximizedContentWidget = TransformHelpers.FindIncludingInactive(Transform, "MaximizedContent").GetComponent<UIWidget>();
			m_maximizedInfoGrid = TransformHelpers.FindIncludingInactive(Transform, "MaximizedContent").GetComponent<UIGridExtended>();

			// Starts in the minimized layout; OnMinimizeClicked also hides every pool section and
			// sets m_settingUp, so the first frame runs a rebuild.
			NGUITools.SetActive(m_maximizedContentWidget.gameObject, false);
			NGUITools.SetActive(m_maximizedBackground.gameObject, false);
			NGUITools.SetActive(m_minimizedBackground.gameObject, true);
			OnMinimizeClicked(null);
		}

		/// <summary>
		/// Colours each &lt;Name&gt; tag in bonusText whose Name parses as a GridCellType: white
		/// when that type is in presentTypes, grey otherwise. The text is split on angle brackets,
		/// each piece is tried with Enum.Parse, and pieces that throw are skipped, so plain words
		/// stay untouched. For example "&lt;Farm&gt; or &lt;Grass&gt;" with only Farm present
		/// yields a white Farm tag and a grey Grass tag.
		/// </summary>
		public static string HighlightBonusEmoticons(string bonusText, HashSet<GridCellType> presentTypes)
		{
			// Enum.Parse here is case-sensitive, trims surrounding spaces and also accepts numeric
			// text, so a tag such as <3> would parse to the GridCellType value 3 and be coloured
			// too.
			List<string> highlightSplit = new List<string>(bonusText.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries));
			List<string> typeNames = new List<string>();
			List<GridCellType> uniqueCellTypes = new List<GridCellType>();
			for (int i = 0; i < highlightSplit.Count; i++)
			{
				try
				{
					GridCellType parsedCellType = (GridCellType)Enum.Parse(typeof(GridCellType), highlightSplit[i]);
					// Each type is kept once; string.Replace below swaps every occurrence of its
					// tag, so repeated tags need no second pass.
					if (!uniqueCellTypes.Contains(parsedCellType))
					{
						uniqueCellTypes.Add(parsedCellType);
						typeNames.Add(highlightSplit[i]);
					}
				}
				catch (Exception)
				{
					// do nothing
				}
			}
			for (int i = 0; i < typeNames.Count; i++)
			{
				string colouredTypeName = "<" + typeNames[i] + ">";
				// uniqueCellTypes and typeNames grow together, so index i pairs a type with the
				// exact spelling found in the text, which the Replace call needs to match.
				Color col = presentTypes.Contains(uniqueCellTypes[i]) ? Color.white : Color.gray;
				bonusText = bonusText.Replace(colouredTypeName, HTMLHelpers.Colour(colouredTypeName, col));
			}
			return bonusText;
		}

		/// <summary>
		/// Only flags the panel; the rebuild happens in the next PanelFrameStepUpdate, so several
		/// changes within one frame cost a single rebuild.
		/// </summary>
		public void RealmChanged()
		{
			m_dirty = true;
		}

		/// <summary>
		/// Stores the selection and requests a rebuild plus grid reposition on the next frame; no
		/// widget changes here, and a null selection is accepted.
		/// </summary>
		public void Setup(SelectionItem selectionItem)
		{
			m_selectionItem = selectionItem;
			m_settingUp = true;
		}

		/// <summary>
		/// Called after updating worker counts to setup a timer for a replacement worker from
		/// the next spawned. Once this timer has completed the panel will animate this worker.
		/// </summary>
		/// <param name="skilled"></param>
		public void OnWorkerReplaced(bool skilled)
		{
			// Turns the cell's next retiring timer index into an icon slot: skilled workers sit
			// after the military icons, normal workers after military and assigned skilled icons.
			// With 1 military worker, 2 skilled and a normal timer index of 1 the slot is 1 + 3 =
			// 4. Requires m_selectionItem to be set.
			int nextWorkerSpawnTimerIndex = skilled ? m_selectionItem.Cell.NextRetiringSkilledWorkerTimerIndex : m_selectionItem.Cell.NextRetiringWorkerTimerIndex;
			if (skilled)
				nextWorkerSpawnTimerIndex += m_selectionItem.Cell.MilitaryWorkerCount;
			else
				nextWorkerSpawnTimerIndex += FirstNormalWorkerSlotIndex;

			// The details snapshot the current selection's counts, so the highlight plays only
			// while the worker line-up stays as it is now.
			m_replacedWorkers.Add(new WorkerReplacementDetails(nextWorkerSpawnTimerIndex, m_selectionItem, m_workers));
		}

		/// <summary>
		/// Per-frame driver. A pending dirty or setup flag triggers a full rebuild; otherwise only
		/// the progress timer is refreshed. Grid repositioning happens only when m_settingUp was
		/// raised, by Setup or a tab click, not for RealmChanged alone.
		/// </summary>
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			if (m_dirty || m_settingUp)
			{
				var success = UpdateSections();
				if (success)
				{
					// The terrain row is appended after all type-specific rows, and only when the
					// minimized widget for this cell is not already terrain height.
					// HideUnusedSections must come after every ShowSection call because it relies
					// on the final m_sectionsShown.
					if (MinimizedInfoType != MinizedInfoType.TerrainHeight)
						ShowTerrain();
					HideUnusedSections();
				}

				// Highlight animations advance only here, so they progress only on frames that run
				// a full rebuild.
				UpdateReplacedWorkerAnims();


				m_dirty = false;
			}
			else
			{
				UpdateSectionsProgress();
			}

			if (m_settingUp)
			{
				// Reposition runs after the rebuild so the grid uses the sections' new heights and
				// visibility. If HideUnusedSections switched to the minimized layout, that raised
				// m_settingUp again, and it is cleared here within the same frame.
				m_maximizedInfoGrid.Reposition();
				m_specialInfoSection.RankGrid.Reposition();
				m_settingUp = false;
			}
		}

		/// <summary>
		/// Between rebuilds only selections with progress details refresh their timer; once the
		/// details become null the strip keeps its last state until the next rebuild.
		/// </summary>
		private void UpdateSectionsProgress()
		{
			if (m_selectionItem == null || m_selectionItem.ProgressDetails == null)
			{
				return;
			}

			UpdateSectionTimersOnly();
		}

		/// <summary>
		/// Shared by the rebuild and the per-frame refresh. Returns true when progress details
		/// exist, which ShowMinimizedInfo treats as the progress strip being visible; the early
		/// return also reports true because details exist there.
		/// </summary>
		private bool UpdateSectionTimersOnly()
		{
			m_cell = m_selectionItem.Cell;

			// With an invader lock the strip shows the invading cell's progress, looked up by the
			// cell's Invader id; if the lookup is not a ClientGridCell the cell passed on is null.
			ClientGridCell invaderCell = m_cell.HasInvaderLock ? m_clientRealm.ClientHexGrid.GetCell((uint)m_cell.Invader) as ClientGridCell : null;
			ClientGridCell progressCell = m_cell.HasInvaderLock ? invaderCell : m_cell;

			// The part of the panel requring updates once per second because it has frequent changes
			m_progressDetails = m_selectionItem.ProgressDetails;
			if (m_progressDetails != null)
			{
				// Skips redrawing when the time text is unchanged and the normalized timer has not
				// grown by more than 0.01. A falling timer gives a negative difference, so 0.50 to
				// 0.48 with the same text is skipped while 0.50 to 0.52 is redrawn.
				if (m_progressDetails.TimeRemainingText == m_previousTimeRemaining && m_progressDetails.TimerNormal - m_previousTimeNormal <= 0.01f)
				{
					return true;
				}
				m_previousTimeRemaining = m_progressDetails.TimeRemainingText;
				m_previousTimeNormal = m_progressDetails.TimerNormal;
			}

			// Also reached with null details, which switches the strip to its centre status
			// layout.
			ShowProgress(progressCell, m_progressDetails);

			return m_progressDetails != null;
		}

		/// <summary>
		/// Full rebuild; returns false only when there is no selection. The order matters: spacing
		/// is reset, the progress strip and minimized widget are refreshed, then the name claims
		/// slot 0 before any other row, then type rows, neighbour bonuses and the wetlands and
		/// irrigated rows follow.
		/// </summary>
		bool UpdateSections()
		{
			if (m_selectionItem == null)
			{
				return false;
			}

			m_cell = m_selectionItem.Cell;

			ClientGridCell invaderCell = m_cell.HasInvaderLock ? m_clientRealm.ClientHexGrid.GetCell((uint)m_cell.Invader) as ClientGridCell : null;
			ClientGridCell displayCell = m_cell.HasInvaderLock ? invaderCell : m_cell;

			// Starts the slot count at 0 and clears extra line spacing that a previous neighbour
			// bonus row may have left on any slot.
			m_sectionShowIndex = m_sectionsShown = 0;
			for (int sectionIndex = 0; sectionIndex < MaxSections; ++sectionIndex)
			{
				SetSectionLayout(m_sections[sectionIndex], false);
			}

			// Convenience pre-fetch for use in mobile-specific UI code below
			m_mobile = m_selectionItem as MobileSelection != null ? (m_selectionItem as MobileSelection).Mobile : null;

			// Resets the cached progress values so the timer check below compares against this
			// selection rather than the previous one before ShowMinimizedInfo uses its result.
			m_previousTimeNormal = 1f;
			m_previousTimeRemaining = string.Empty;

			// The result tells ShowMinimizedInfo whether a timer is shown, which hides the free
			// worker counts in the base view.
			ShowMinimizedInfo(UpdateSectionTimersOnly());

			// Set when a ruined or tracked cell replaces the type-specific rows; the wetlands and
			// irrigated rows are still considered afterwards.
			bool overrideSectionContent = false;
			if (displayCell != null)
			{
				if (m_mobile == null)
				{
					// Ruined cells get only the name section, whose text becomes the ruins
					// description; tracked cells get the name plus a tracking row.
					if (displayCell.IsRuined)
					{
						ShowNameSection(false);
						ShowPowerSection(false);
						
						overrideSectionContent = true;
					}
					else
						if (displayCell.IsBeingTracked)
						{
							ShowNameSection(false);
							ShowPowerSection(false);

							string info = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Tracking);
							string text = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Tracking);
							ShowSection(info, text);
							overrideSectionContent = true;
						}
				}
			}

			if (!overrideSectionContent && displayCell != null)
			{
				if (m_mobile == null)
				{
					// Non-mobile cell type specific info
					switch (displayCell.CellType)
					{
					// Each handler claims the name section, shows or hides the power row, and then
					// adds its own rows.
					case GridCellType.NaturalFood:
					case GridCellType.NaturalWood:
					case GridCellType.NaturalStone:
					case GridCellType.NaturalSilver:
						UpdateNaturalResourceInfo(displayCell);
						break;
					case GridCellType.HuntingBears:
					case GridCellType.HuntingBoars:
					case GridCellType.HuntingWolves:
						UpdateHuntingInfo(displayCell);
						break;
					case GridCellType.PineForest:
					case GridCellType.DecidForest:
						UpdateForestInfo(displayCell);
						break;
					case GridCellType.Base:
						UpdateBaseInfo(displayCell);
						break;
					case GridCellType.Market:
						UpdateMarketInfo(displayCell);
						break;
					case GridCellType.Blacksmith:
						UpdateBlacksmithInfo(displayCell);
						break;
					case GridCellType.Tavern:
						UpdateTavernInfo(displayCell);
						break;
					case GridCellType.Slums:
						UpdateSlumsInfo();
						break;
					case GridCellType.Houses:
						UpdateHousesInfo();
						break;
					case GridCellType.Mansions:
						UpdateMansionsInfo();
						break;
					case GridCellType.Church:
						UpdateChurchInfo(displayCell);
						break;
					case GridCellType.Farm:
						UpdateFarmInfo(displayCell);
						break;
					case GridCellType.SheepFarm:
						UpdateSheepFarmInfo(displayCell);
						break;
					case GridCellType.CattleFarm:
						UpdateCattleFarmInfo(displayCell);
						break;
					case GridCellType.Quarry:
						UpdateQuarryInfo(displayCell);
						break;
					case GridCellType.WoodCutter:
						UpdateWoodCutterInfo(displayCell);
						break;
					case GridCellType.Tomb:
						UpdateTombInfo();
						break;
					case GridCellType.Harbour:
						UpdateHarbourInfo(displayCell);
						break;
					case GridCellType.Grass:
						UpdateGrassInfo(displayCell);
						break;
					case GridCellType.Crop:
						UpdateCropInfo(displayCell);
						break;
					case GridCellType.Fish:
						UpdateFishInfo(displayCell);
						break;
					case GridCellType.InvaderCamp:
						UpdateInvaderCampInfo(displayCell);
						break;
					case GridCellType.RaiderCamp:
						UpdateRaiderCampInfo(displayCell);
						break;
					// Any other type shows only the name, with tier stars for military buildings
					// except the workshop.
					default:
						ShowNameSection(displayCell.IsMilitaryBuilding && !displayCell.IsWorkshop);
						ShowPowerSection(false);
						break;
					}

					// Appended for every non-mobile cell type, including the default case;
					// ShowNeighbourBonuses adds nothing when no bonus applies.
					ShowNeighbourBonuses();
				}
				else
				{
					ShowNameSection(false);
					ShowPowerSection(false);
					
					// Mobile type specific info
					string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Rank);
					// Herds show their group size against the maximum, for example 4 of 6, under
					// the rank header.
					string text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Herd), m_mobile.Grazer.GroupSize, m_mobile.Grazer.MaxGroupSize);
					ShowSection(header, text);
					m_maximizedSprite.MarkAsChanged(); // HACK: Needed to set correct sprite size when herd size changes
				}
			}

			// Considered for herds too whenever the displayed cell qualifies; the two tests are
			// independent, so a cell can get both rows.
			if (displayCell != null && ShowWetlandsIcon(displayCell))
			{
				string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Wetlands);
				string text = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Wetlands_Benefit);

				ShowSection(header, IconType.WetlandsSmall, text);
			}

			if (displayCell != null && ShowIrrigatedIcon(displayCell))
			{
				string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Irrigated);
				string text = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Irrigated_Benefit);
				
				ShowSection(header, IconType.Irrigated, text);
			}

			// Also true when displayCell is null, in which case no name is claimed and at most the
			// terrain row is added by the caller.
			return true;
		}

		/// <summary>
		/// Builds one row listing every level of a neighbour bonus. PotentialBonuses gives the
		/// bonus kind and the neighbour count needed for each level, Calculate gives the count
		/// actually active, and a level line is white when its count equals the active count, grey
		/// otherwise. With levels {2, 4, 6} and 4 active neighbours only the second line is white.
		/// </summary>
		private void ShowNeighbourBonuses()
		{
			int[] contributingNeighbours;
			var availableBonus = NeighboursBonus.PotentialBonuses(m_cell, out contributingNeighbours);
			int actualActiveNeighbours;
			NeighboursBonus.Calculate(m_cell, out actualActiveNeighbours);


			if (availableBonus != NeighboursBonusType.None)
			{
				// Each case starts with a space-padded header line, then one line per level joined
				// by newlines with none after the last.
				string text = string.Empty;
				switch (availableBonus)
				{
				case NeighboursBonusType.MilitaryWorkerBonus:
				{
					text += "           " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus_Header) + "\n";
					for (int i = 0; i < contributingNeighbours.Length; i++)
					{
						text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus),
								 i + 1, contributingNeighbours[i]) + (i < contributingNeighbours.Length - 1 ? "\n" : string.Empty),
								 actualActiveNeighbours == contributingNeighbours[i] ? Color.white : Color.gray);
					}
					break;
				}
				case NeighboursBonusType.WorkerCreationBonus:
				{
					text += "     " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HousingBonus_Header) + "\n";
					for (int i = 0; i < contributingNeighbours.Length; i++)
					{
						// Housing, harbour and military lines use per-level string keys built by
						// appending the level number, so level 1 reads the key ending in
						// HousingBonus1 and the string table needs one entry for each level.
						text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HousingBonus" + (i + 1)),
								 contributingNeighbours[i]) + (i < contributingNeighbours.Length - 1 ? "\n" : string.Empty),
								 actualActiveNeighbours == contributingNeighbours[i] ? Color.white : Color.gray);
					}

					break;
				}
				case NeighboursBonusType.UnitAttackBonus:
				{
					// The archery range uses the ranged header and ranged line keys; other
					// buildings use the standard military keys.
					text += m_cell.IsArcheryRange? "   " : "           ";
					text += LanguageManager.GetLocalizedString(m_cell.IsArcheryRange ? LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged_Header : LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus_Header) + "\n";
					string comparison = m_cell.IsArcheryRange ? "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged" : "AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus";
					for (int i = 0; i < contributingNeighbours.Length; i++)
					{
						text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(comparison + (i + 1)),
								 contributingNeighbours[i]) + (i < contributingNeighbours.Length - 1 ? "\n" : string.Empty),
								 actualActiveNeighbours == contributingNeighbours[i] ? Color.white : Color.gray);
					}
					break;
				}
				case NeighboursBonusType.OrderCooldownBonus:
				{
					text += "     " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus_Header) + "\n";
					for (int i = 0; i < contributingNeighbours.Length; i++)
					{
						// The second format value is twice the level number: 2, 4 and 6 for the
						// first three levels.
						text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_OrderBonus),
								 contributingNeighbours[i], (i + 1) * 2) + (i < contributingNeighbours.Length - 1 ? "\n" : string.Empty),
								 actualActiveNeighbours == contributingNeighbours[i] ? Color.white : Color.gray);
					}
					break;
				}
				case NeighboursBonusType.FishingBonus:
				{
					text += "    " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_NeighbourBonus_HarbourBonus_Header) + "\n";
					for (int i = 0; i < contributingNeighbours.Length; i++)
					{
						text += HTMLHelpers.Colour(string.Format(LanguageManager.GetLocalizedString("AdvInfoPanel_Info_NeighbourBonus_HarbourBonus" + (i + 1)),
								 contributingNeighbours[i]) + (i < contributingNeighbours.Length - 1 ? "\n" : string.Empty),
								 actualActiveNeighbours == contributingNeighbours[i] ? Color.white : Color.gray);
					}
					break;
				}}

				// With no active neighbour, type tags in the text are coloured by whether each
				// contributing type is present nearby.
				if (actualActiveNeighbours == 0)
				{
					text = HighlightBonusEmoticons(text, NeighboursBonus.PresentContributorTypes(m_cell));
				}

				string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_NeighbourBonus);
				// Extra spacing goes onto the slot that ShowSection is about to fill, and the next
				// rebuild resets it. NextSection is null once all seven slots are taken, and
				// ShowSection then drops the row as well.
				Section nextSection = NextSection;
				if (nextSection != null)
				{ 
					SetSectionLayout(nextSection, true);
				}
				ShowSection(header, text);
			}
		}

		/// <summary>
		/// Line spacing of 10 for the neighbour bonus row and 0 otherwise; SetDirty makes the label
		/// rebuild with the new value.
		/// </summary>
		private void SetSectionLayout(Section section, bool extraSpacing)
		{
			section.Text.spacingY = (extraSpacing ? 10 : 0);
			section.Text.SetDirty();
		}

		/// <summary>
		/// Shows looting when the selected cell is a castle and a siege message otherwise, both
		/// with the camp structure's percentage. The castle test reads the selected cell, while the
		/// percentage comes from the displayed cell's structure cast to ClientRaiderCampStructure.
		/// </summary>
		private void UpdateRaiderCampInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = string.Empty;
			string text = string.Empty;

			if (m_selectionItem.Cell.IsCastle)
			{
				header = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Looting);
				text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Looting), ((ClientRaiderCampStructure)cell.Structure).Percentage);
			}
			else
			{
				header = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_UnderSiege);
				text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_UnderSiege), ((ClientRaiderCampStructure)cell.Structure).Percentage);
			}

			ShowSection(header, text);
		}

		/// <summary>
		/// Invader camps always get the looting row with the camp structure's percentage.
		/// </summary>
		private void UpdateInvaderCampInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Looting);
			string text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Looting), ((ClientInvaderCampStructure)cell.Structure).Percentage);

			ShowSection(header, text);
		}

		/// <summary>
		/// Extraction time and amount for the four natural resource types; the string ID stays None
		/// for any other type.
		/// </summary>
		private void UpdateNaturalResourceInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);

			LocalizedStringID stringID = LocalizedStringID.None;
			switch (cell.CellType)
			{
				case GridCellType.NaturalFood: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Deer; break;
				case GridCellType.NaturalSilver: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_TravelingMerchant; break;
				case GridCellType.NaturalStone: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Boulders; break;
				case GridCellType.NaturalWood: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_DeadWood; break;
			}

			// Counts are shown times ten, so 5 becomes 50. With the deer master effect active on a
			// food cell the value rises by EffectValue percent and is truncated, so 50 with 20
			// percent becomes 60.
			int extractionValue = cell.ExtractableCount * 10;

			if (cell.CellType == GridCellType.NaturalFood && ClientRealmState.ActiveGlobalMasterEffects.Contains(MasterEffectType.IncreasedFoodFromDeer))
			{
				extractionValue += (int)(extractionValue * ClientRealmState.BattleSystemSettings.GetMasterDetailsByEffect(MasterEffectType.IncreasedFoodFromDeer).EffectValue / 100f);
			}

			string text =
				string.Format("<BULLET> " + LanguageManager.GetLocalizedString(stringID),
				UIManager.FormatTimePartial(ClientRealmState.GetStructureSetup(cell.CellType).ExtractionSeconds, UIManager.TimeFormat.Single),
				extractionValue);

			ShowSection(header, text);
		}

		private void UpdateHuntingInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			// Hunting duration and minimum value are shared settings; only boars multiply the
			// minimum by ten.
			string huntingDuration = UIManager.FormatTimePartial(ClientRealmState.HuntingPrey.HuntingSeconds, UIManager.TimeFormat.Single);

			int huntingMin = ClientRealmState.HuntingPrey.MinHuntingValue;
			LocalizedStringID stringID = LocalizedStringID.None;
			switch (cell.CellType)
			{
			case GridCellType.HuntingBears: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Bears; break;
			case GridCellType.HuntingBoars: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Boar; huntingMin *= 10; break;
			case GridCellType.HuntingWolves: stringID = LocalizedStringID.AdvInfoPanel_Upgrade1_Wolves; break;
			}

			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(stringID), huntingDuration, huntingMin);

			ShowSection(header, text);
		}

		/// <summary>
		/// Hidden fish show nothing. Visible fish build an Info row whose text stays empty unless
		/// the cell is a fishing hut, and ShowSection does not show or count a row with empty text.
		/// </summary>
		private void UpdateFishInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			if (!cell.IsHiddenFish)
			{
				string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);

				string text = string.Empty;

				if (cell.IsFishingHut)
				{
					text += "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Fish),
						UIManager.FormatTimePartial(ClientRealmState.GetStructureSetup(GridCellType.Fish).ExtractionSeconds, UIManager.TimeFormat.Dynamic),
						cell.TierExtractionValue(0) * 10);
				}
			
				ShowSection(header, text);
			}
		}

		private void UpdateForestInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			// Nothing is shown in winter. Otherwise growth time is the seasonal modifier times the
			// per-rank seconds at this water distance times the number of ranks, for example 1.5
			// times 60 times 4 = 360 seconds.
			if (ClientRealmState.Season != SeasonType.Winter)
			{
				string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_WaterBonus);

				string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_WaterBonus_WaterDistance), cell.WaterDistance);

				StructureSetup ss = ClientRealmState.GetStructureSetup(cell.CellType);

				float seasonalModifier = ClientRealmState.SeasonalProductionTimeModifier(cell.CellType);

				int maxRank = ss.MaxProductionRank;
				int waterModifier = ss.RankAdvanceSeconds(cell.CellType, cell.WaterDistance);
				text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_WaterBonus_GrowthTime),
					UIManager.FormatTimePartial(seasonalModifier * waterModifier * maxRank, UIManager.TimeFormat.Dynamic));

				ShowSection(header, text);
			}
		}

		private void UpdateCropInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			if (ClientRealmState.Season != SeasonType.Winter)
			{
				// The cell's water distance becomes 1 when any farm within the tier-0 farm
				// collection range carries the master effect for crops considered at water; the
				// first such farm ends the search.
				int waterDistance = cell.WaterDistance;

				// Recall farm water distance for planted cell, as farm grid can change while cell remains.
				var nearbyFarms = cell.GetCellTypesInRange(ClientRealmState.StructureCollectionRange(GridCellType.Farm, 0), GridCellType.Farm);
				foreach (KeyValuePair<KingdomsRealm.GridCell, int> farmKeyVal in nearbyFarms)
				{
					if (farmKeyVal.Key.AssignedMasterEffectType == MasterEffectType.FarmsCropConsideredAtWater)
					{
						waterDistance = 1;
						break;
					}
				}


				string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);

				string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_WaterBonus_WaterDistance), waterDistance);

				// Growing crops show the total growth time, computed as in UpdateForestInfo;
				// decaying crops show the crop decay time instead.
				if (!cell.IsBeingDecayed)
				{
					StructureSetup ss = ClientRealmState.GetStructureSetup(cell.CellType);

					float seasonalModifier = ClientRealmState.SeasonalProductionTimeModifier(cell.CellType);

					int maxRank = ss.MaxProductionRank;
					int waterModifier = ss.RankAdvanceSeconds(cell.CellType, waterDistance);

					text += "\n<BULLET> " + string.Format(
						LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_WaterBonus_GrowthTime),
						UIManager.FormatTimePartial(seasonalModifier * waterModifier * maxRank, UIManager.TimeFormat.Dynamic));
				}
				else
				{
					text += "\n<BULLET> " + string.Format(
						LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_DecayTime),
						UIManager.FormatTimePartial(ClientRealmState.GetStructureSetup(GridCellType.Crop).DecaySeconds, UIManager.TimeFormat.Dynamic));
				}

				ShowSection(header, text);
			}
		}

		private void UpdateGrassInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			// Regrowth time is computed by ClientRealmState for this cell and is shown in every
			// season.
			int growthTime = ClientRealmState.TotalGrassRegrowthSeconds(cell);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_WaterBonus_GrowthTime), UIManager.FormatTimePartial(growthTime, UIManager.TimeFormat.Dynamic));
		
			ShowSection(header, text);
		}

		/// <summary>
		/// Active collections against the action limit, then fishing time and the fish value for
		/// this harbour's tier, shown times ten.
		/// </summary>
		private void UpdateHarbourInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Harbour),
				cell.ActiveCollections.Count, cell.ActiveActionsLimit);

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_Harbour),
				UIManager.FormatTimePartial(ClientRealmState.GetStructureSetup(GridCellType.Fish).ExtractionSeconds, UIManager.TimeFormat.Single),
				ClientRealmState.GetStructureSetup(GridCellType.Fish).TierExtractionValue(cell.Tier) * 10);

			ShowSection(header, text);
		}

		/// <summary>
		/// Exploring time and the minimum and maximum extraction values come from the tomb
		/// structure setup only, so every tomb shows the same numbers.
		/// </summary>
		private void UpdateTombInfo()
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			StructureSetup ss = ClientRealmState.GetStructureSetup(GridCellType.Tomb);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Tomb),
				UIManager.FormatTimePartial(ss.ExtractionSeconds, UIManager.TimeFormat.Dynamic),
				ss.ExtractionValueMin, ss.ExtractionValueMax);

			ShowSection(header, text);
		}

		/// <summary>
		/// Rows: normal collections against the limit, oak and pine collection time and tier value
		/// times ten, rushed collections, and rushed felling time and value; the tracking row
		/// follows.
		/// </summary>
		private void UpdateWoodCutterInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			StructureSetup deciduousStructureSetup = ClientRealmState.GetStructureSetup(GridCellType.DecidForest);
			StructureSetup coniferousStructureSetup = ClientRealmState.GetStructureSetup(GridCellType.PineForest);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Woodcutter), cell.GetActiveCollectionCount(false), cell.ActiveActionsLimit);

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_Woodcutter),
				UIManager.FormatTimePartial(deciduousStructureSetup.CollectSeconds, UIManager.TimeFormat.Single),
				deciduousStructureSetup.TierCollectionValue(cell.Tier, false) * 10);

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade3_Woodcutter),
				UIManager.FormatTimePartial(coniferousStructureSetup.CollectSeconds, UIManager.TimeFormat.Single),
				coniferousStructureSetup.TierCollectionValue(cell.Tier, false) * 10);

			// The rushed total is the number of capability area cells returned for rushed
			// collection plus the active rushed count, so 3 cells and 2 active read as 2 of 5.
			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade4_Woodcutter), cell.GetActiveCollectionCount(true), cell.Structure.GetCapabilityAreaCells(true, GrazerActionType.None).Count + cell.GetActiveCollectionCount(true));

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade5_Woodcutter),
				UIManager.FormatTimePartial(deciduousStructureSetup.RushedCollectionSeconds, UIManager.TimeFormat.Dynamic),
				deciduousStructureSetup.TierCollectionValue(cell.Tier, true) * 10);

			ShowSection(header, text);

			ShowTrackingInfo();
		}

		private void UpdateQuarryInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);

			// Prospecting and stone extraction times depend on the season. Stone and silver values
			// are shown times ten, coal and gold as they are.
			string prospectTime = UIManager.FormatTimePartial(cell.Structure.ProspectTime(ClientRealmState.Season), UIManager.TimeFormat.Dynamic);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Quarry), prospectTime);

			string extractTime = UIManager.FormatTimePartial(cell.Structure.ExtractionTime(ClientRealmState.Season, GridCellType.StoneDeposit), UIManager.TimeFormat.Dynamic);
			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_Quarry), 
										extractTime, 
										ClientRealmState.GetStructureSetup(GridCellType.StoneDeposit).TierExtractionValue(cell.Tier) * 10,
										ClientRealmState.GetStructureSetup(GridCellType.CoalDeposit).TierExtractionValue(cell.Tier),
										ClientRealmState.GetStructureSetup(GridCellType.SilverDeposit).TierExtractionValue(cell.Tier) * 10,
										ClientRealmState.GetStructureSetup(GridCellType.GoldDeposit).TierExtractionValue(cell.Tier));

			ShowSection(header, text);
		}

		private void UpdateCattleFarmInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			// Trading shows its time, the reward after the seasonal modifier truncated and then
			// times ten, and a gold chance scaled by tier + 1, so tier 2 triples the base chance.
			// The skinning reward is truncated but not scaled by ten.
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_CattleFarm),
				cell.ActiveCattleFarmCollections.Count, cell.ActiveActionsLimit);

			MobileSetup mobileSetup = ClientRealmState.GetMobileSetup(MobileType.Cattle);

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_CattleFarm),
				UIManager.FormatTimePartial(mobileSetup.GrazerCollectionSeconds(GrazerActionType.Trade), UIManager.TimeFormat.Single) ,
				(int)(mobileSetup.TierCollectionValue(GrazerActionType.Trade, cell.Tier) * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Trade)) * 10,
				ClientRealmState.GetStructureSetup(GridCellType.CattleFarm).CattleTradingGoldChance * (cell.Tier + 1));

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade3_CattleFarm),
				UIManager.FormatTimePartial(mobileSetup.GrazerCollectionSeconds(GrazerActionType.Skin), UIManager.TimeFormat.Single),
				(int)(mobileSetup.TierCollectionValue(GrazerActionType.Skin, cell.Tier) * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Skin)));

			ShowSection(header, text);

			ShowTrackingInfo();
		}

		private void UpdateSheepFarmInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			// Shearing reward is shown as is and butchering reward times ten; both apply the
			// seasonal modifier before truncation.
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_SheepFarm),
				cell.ActiveSheepFarmCollections.Count, cell.ActiveActionsLimit);

			MobileSetup mobileSetup = ClientRealmState.GetMobileSetup(MobileType.Sheep);
			
			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_SheepFarm),
				UIManager.FormatTimePartial(mobileSetup.GrazerCollectionSeconds(GrazerActionType.Shear), UIManager.TimeFormat.Single),
				(int)(mobileSetup.TierCollectionValue(GrazerActionType.Shear, cell.Tier) * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Shear)));

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade3_SheepFarm),
				UIManager.FormatTimePartial(mobileSetup.GrazerCollectionSeconds(GrazerActionType.Butcher), UIManager.TimeFormat.Single),
				(int)(mobileSetup.TierCollectionValue(GrazerActionType.Butcher, cell.Tier) * ClientRealmState.SeasonalGrazerActionRewardModifier(GrazerActionType.Butcher)) * 10);
			
			ShowSection(header, text);

			ShowTrackingInfo();
		}

		/// <summary>
		/// Same layout as the woodcutter rows but read from the crop structure setup.
		/// </summary>
		private void UpdateFarmInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Farm), cell.GetActiveCollectionCount(false), cell.ActiveActionsLimit);

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_Farm),
				UIManager.FormatTimePartial(ClientRealmState.GetStructureSetup(GridCellType.Crop).CollectSeconds, UIManager.TimeFormat.Single), 
				ClientRealmState.GetStructureSetup(GridCellType.Crop).TierCollectionValue(cell.Tier, false) * 10);

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade3_Farm), cell.GetActiveCollectionCount(true), cell.Structure.GetCapabilityAreaCells(true, GrazerActionType.None).Count + cell.GetActiveCollectionCount(true));

			text += "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade4_Farm),
				UIManager.FormatTimePartial(ClientRealmState.GetStructureSetup(GridCellType.Crop).RushedCollectionSeconds, UIManager.TimeFormat.Dynamic),
				ClientRealmState.GetStructureSetup(GridCellType.Crop).TierCollectionValue(cell.Tier, true) * 10);

			ShowSection(header, text);

			ShowTrackingInfo();
		}

		/// <summary>
		/// Claims the name with tier stars and shows the power row only when the structure has a
		/// power.
		/// </summary>
		private void UpdateChurchInfo(ClientGridCell cell)
		{
			ShowNameSection(true);

			PowerType power = cell.Structure.GetPower();
			ShowPowerSection(power != PowerType.None, power);
		}

		/// <summary>
		/// Mansions, houses and slums each show their own structure's skilled worker chance;
		/// mansions and houses share the same text key.
		/// </summary>
		private void UpdateMansionsInfo()
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Houses), ClientRealmState.GetStructureSetup(GridCellType.Mansions).SkilledWorkerChance);
			
			ShowSection(header, text);
		}

		private void UpdateHousesInfo()
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Houses), ClientRealmState.GetStructureSetup(GridCellType.Houses).SkilledWorkerChance);
			
			ShowSection(header, text);
		}

		private void UpdateSlumsInfo()
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Slums), ClientRealmState.GetStructureSetup(GridCellType.Slums).SkilledWorkerChance);
			
			ShowSection(header, text);
		}

		/// <summary>
		/// The skilled bonus fraction is turned into a whole percent, 0.25 becoming 25, and the row
		/// is drawn grey until the tavern is fully skilled.
		/// </summary>
		private void UpdateTavernInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Tavern),
				cell.TierCollectionValue(cell.Tier, false) * 10);

			ShowSection(header, text);

			header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_SkilledWorkerBonus);
			text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_SkilledBonus_Tavern), (int)(ClientRealmState.TownVendorFullSkilledWorkersBonus(GridCellType.Tavern) * 100f));

			ShowSection(header, text, cell.IsFullySkilled ? Color.white : Color.gray);

			// The travellers row needs a fully staffed tavern and a minimum chance above zero.
			if (cell.IsFullyStaffed)
			{
				int minTravellersChancePercent;
				int maxTravellersChancePercent = cell.Structure.TavernProductionGoldChancePercent(cell.Tier, out minTravellersChancePercent);

				if (minTravellersChancePercent > 0)
				{
					header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_TravellersBonus);
					text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_TravellersBonus_Tavern), minTravellersChancePercent, maxTravellersChancePercent);

					ShowSection(header, text);
				}
			}
		}

		private void UpdateBlacksmithInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade1_Blacksmith), cell.TierCollectionValue(cell.Tier, false) * 10);
			
			ShowSection(header, text);

			header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_SkilledWorkerBonus);
			// Crafting speed-up is all required workers, skilled plus normal, times the
			// per-craftsman speed-up, for example (2 + 1) times 5 = 15. It reads m_cell, the
			// selected cell, rather than the cell argument.
			int craftingSpeedUp = (m_cell.SkilledWorkersRequired + m_cell.WorkersRequired) * ClientRealmState.BattleSystemSettings.CraftingSettings.CraftsmanSpeedup;
			text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_SkilledBonus1_Blacksmith), (int)(ClientRealmState.TownVendorFullSkilledWorkersBonus(GridCellType.Blacksmith) * 100f))
					+ "\n<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_SkilledBonus2_Blacksmith), craftingSpeedUp);

			ShowSection(header, text, cell.IsFullySkilled ? Color.white : Color.gray);
		}

		private void UpdateMarketInfo(GridCell cell)
		{
			ShowNameSection(false);
			ShowPowerSection(false);

			// Shows the full skilled bonus percent and the skilled worker count across all
			// markets, grey until this market is fully skilled.
			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_SkilledWorkerBonus);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_SkilledBonus_Market), ClientRealmState.FullSkilledWorkersBonusPercent(GridCellType.Market), ClientRealmState.GlobalMarketsSkilledWorkerCount());

			ShowSection(header, text, cell.IsFullySkilled ? Color.white : Color.gray);
		}

		/// <summary>
		/// Castle rows: walls against the tier's maximum, connections for this tier, and town
		/// workers against the maximum; tier numbers are shown one-based.
		/// </summary>
		private void UpdateBaseInfo(GridCell cell)
		{
			ShowNameSection(true);
			ShowPowerSection(false);

			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Info);
			string text = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade2_Castle),
										cell.TotalTownWallsCount, ClientRealmState.MaxCityWalls(cell.Tier)) + "\n";

			text += "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Upgrade3_Castle),
										cell.CastleConnectionCountForTier, cell.Tier + 1) + "\n";

			text += "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Castle_TotalWorkers),
										cell.TownWorkerCount, cell.MaxTownWorkers, cell.Tier + 1);

			ShowSection(header, text);
		}

		/// <summary>
		/// Appended after the farm, sheep farm, cattle farm and woodcutter rows.
		/// </summary>
		private void ShowTrackingInfo()
		{
			string header = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Tracking);
			string text = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Tracking);
			ShowSection(header, text);
		}

		/// <summary>
		/// Shows the one widget picked by MinimizedInfoType and hides the rest by visiting every
		/// type; when the pick is None all of them end up hidden.
		/// </summary>
		private void ShowMinimizedInfo(bool progressVisible)
		{
			//get the type of minimized info to display and then show it.
			MinizedInfoType minType = MinimizedInfoType;

			for (int i = 0; i < (int)MinizedInfoType.Count; ++i)
			{
				ShowMinimizedInfoType((MinizedInfoType)i, i == (int)minType, progressVisible);
			}
		}

		/// <summary>
		/// Each Show method hides its widget when show is false, which is how the types not picked
		/// get cleared.
		/// </summary>
		private void ShowMinimizedInfoType(MinizedInfoType infoType, bool show, bool progressVisible)
		{
			switch (infoType)
			{
				case MinizedInfoType.TerrainHeight:
					ShowTerrainHeight(show);
					break;
				
				case MinizedInfoType.ResourceCapacity:
					ShowResourceCapacity(show);
					break;
				
				case MinizedInfoType.CollectionLimit:
					ShowCollectionLimit(show);
					break;
				
				case MinizedInfoType.RecruitedUnit:
					ShowRecruitedUnit(show);
					break;
				
				case MinizedInfoType.SelectedOrder:
					ShowSelectedOrder(show);
					break;

				case MinizedInfoType.WorkerSlots:
					ShowWorkerSlots(show);
					break;
				
				case MinizedInfoType.AvailableWorkersAndBuildings:
					ShowAvailableWorkersAndBuildings(show, progressVisible);
					break;

				case MinizedInfoType.HerdSize:
					ShowHerdSize(show);
					break;
			}
		}

		/// <summary>
		/// Reads the herd size from the mobile on m_cell; this type is picked only when the cell
		/// has grazers.
		/// </summary>
		private void ShowHerdSize(bool show)
		{
			Transform sectionTransform = TransformHelpers.FindIncludingInactive(Transform, "11HerdSize");
			NGUITools.SetActive(sectionTransform.gameObject, show);
			if (show)
			{
				string header = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Header_HerdSize);
				TransformHelpers.FindIncludingInactive(sectionTransform, "HerdSizeTitle").GetComponent<UILabel>().text = header;
				
				UILabel text = TransformHelpers.FindIncludingInactive(sectionTransform, "HerdSizeText").GetComponent<UILabel>();
				text.text = m_cell.Mobile.Grazer.GroupSize.ToString();

			}

		}

		/// <summary>
		/// Fills the icons in a fixed order: military workers, assigned skilled workers with
		/// lifetime sliders, empty skilled slots, assigned normal workers with sliders, then
		/// either-empty icons for the rest. dudeIndex runs across all groups, and every loop stops
		/// at the last icon.
		/// </summary>
		private void ShowWorkerSlots(bool show)
		{
			SelectionItemWorkerRequirementDetails workerRequirementDetails = m_selectionItem != null ? m_selectionItem.WorkerRequirementDetails : null;

			// Hidden when not picked or when the selection has no worker requirement details.
			bool visible = show && workerRequirementDetails != null; // disable if cells won't have work forces
			NGUIHelpers.SetActive(m_workers.LocalTransform.gameObject, visible);
			if (!visible)
				return;

			// Hides icons and life labels past the required total before the loops below set each
			// slot.
			DisableExcessIcons(workerRequirementDetails);

			int dudeIndex = 0;

			// Display Military Workers

			for (int workerIndex = 0; workerIndex < m_cell.MilitaryWorkerCount; ++workerIndex, ++dudeIndex)
			{
				// Military icons use the soldier sprite with no slider or label.
				if (dudeIndex >= m_workers.Dudes.Length)
				{
					break;
				}

				UISprite dude = m_workers.Dudes[dudeIndex];
				UILabel life = m_workers.Life[dudeIndex];
				UISlider slider = m_workers.Slider[dudeIndex];

				NGUIHelpers.SetActive(dude.gameObject, true);
				NGUIHelpers.SetActive(life.gameObject, false);
				NGUIHelpers.SetActive(slider.gameObject, false);

				UISprite dudeSprite = dude.GetComponent<UISprite>();
				dude.spriteName = MilitaryWorkerSpriteName;
				dudeSprite.GetComponent<UIButton>().isEnabled = true;
			}

			// Display Skilled Workers

			//for skilled workers assigned
			for (int workerIndex = 0; workerIndex < m_cell.SkilledWorkersAssigned; ++workerIndex, ++dudeIndex)
			{
				if (dudeIndex >= m_workers.Dudes.Length)
				{
					break;
				}

				UISprite dude = m_workers.Dudes[dudeIndex];
				UILabel life = m_workers.Life[dudeIndex];
				UISlider slider = m_workers.Slider[dudeIndex];
				UISprite sliderForeground = m_workers.SliderForeground[dudeIndex];
				
				NGUIHelpers.SetActive(dude.gameObject, true);
				NGUIHelpers.SetActive(life.gameObject, false);
				NGUIHelpers.SetActive(slider.gameObject, true);
				
				// The slider shows remaining lifetime from 0 to 1, and the foreground colour is
				// interpolated from the depleted to the full colour, so 0.25 lies a quarter of the
				// way towards full.
				float skilledSliderValue = workerRequirementDetails.SkilledWorkerTimeRemainingNormalized(workerIndex);

				slider.value = skilledSliderValue;
				
				sliderForeground.color = Color.Lerp(ClientRealm.ProgressBarSettings.Depleted, ClientRealm.ProgressBarSettings.Full, skilledSliderValue);
				sliderForeground.overbright = ClientRealm.ProgressBarSettings.Brightness;
				
				UISprite dudeSprite = dude.GetComponent<UISprite>();
				dude.spriteName = SkilledSpriteName;
				dudeSprite.GetComponent<UIButton>().isEnabled = true;
			}

			// skilled worker slots not yet assigned
			for (int workerIndex = dudeIndex; workerIndex < workerRequirementDetails.RequiredSkilledWorkers; ++workerIndex, ++dudeIndex)
			{
				if (dudeIndex >= m_workers.Dudes.Length)
				{
					break;
				}

				// Empty skilled icons continue from dudeIndex, which already counts military and
				// assigned skilled icons, until it reaches RequiredSkilledWorkers; with 1
				// military, 1 skilled and 3 required this adds one empty icon at slot 2.
				UISprite dude = m_workers.Dudes[dudeIndex];
				UILabel life = m_workers.Life[dudeIndex];
				UISlider slider = m_workers.Slider[dudeIndex];
				
				NGUIHelpers.SetActive(dude.gameObject, true);
				NGUIHelpers.SetActive(life.gameObject, false);
				NGUIHelpers.SetActive(slider.gameObject, false);

				UISprite dudeSprite = dude.GetComponent<UISprite>();
				dude.spriteName = SkilledEmptySpriteName;
				// Empty slots disable their button, so only filled icons raise
				// OnWorkerDudeClicked.
				dudeSprite.GetComponent<UIButton>().isEnabled = false;
			}

			// Display Normal Workers

			for (int workerIndex = 0; workerIndex < m_cell.WorkersAssigned; ++workerIndex, ++dudeIndex)
			{
				if (dudeIndex >= m_workers.Dudes.Length)
				{
					break;
				}
				
				UISprite dude = m_workers.Dudes[dudeIndex];
				UILabel life = m_workers.Life[dudeIndex];
				UISlider slider = m_workers.Slider[dudeIndex];
				UISprite sliderForeground = m_workers.SliderForeground[dudeIndex];
				
				NGUIHelpers.SetActive(dude.gameObject, true);
				NGUIHelpers.SetActive(life.gameObject, false);
				NGUIHelpers.SetActive(slider.gameObject, true);
				
				// Normal workers use the same slider colouring as skilled workers, indexed by
				// their position in the normal group.
				float normalWorkerSliderValue = workerRequirementDetails.WorkerTimeRemainingNormalized(workerIndex);
				
				slider.value = normalWorkerSliderValue;
				
				sliderForeground.color = Color.Lerp(ClientRealm.ProgressBarSettings.Depleted, ClientRealm.ProgressBarSettings.Full, normalWorkerSliderValue);
				sliderForeground.overbright = ClientRealm.ProgressBarSettings.Brightness;
				
				UISprite dudeSprite = dude.GetComponent<UISprite>();
				dude.spriteName = WorkerSpriteName;
				dudeSprite.GetComponent<UIButton>().isEnabled = true;
			}

			// Every slot left up to NumWorkerSlots gets the either-empty sprite, active with its
			// button disabled.
			for (int workerIndex = dudeIndex; workerIndex < NumWorkerSlots; ++workerIndex, ++dudeIndex)
			{
				if (dudeIndex >= m_workers.Dudes.Length)
				{
					break;
				}
				
				UISprite dude = m_workers.Dudes[dudeIndex];
				UILabel life = m_workers.Life[dudeIndex];
				UISlider slider = m_workers.Slider[dudeIndex];
				
				NGUIHelpers.SetActive(dude.gameObject, true);
				NGUIHelpers.SetActive(life.gameObject, false);
				NGUIHelpers.SetActive(slider.gameObject, false);

				UISprite dudeSprite = dude.GetComponent<UISprite>();
				dude.spriteName = EitherEmptySpriteName;
				dudeSprite.GetComponent<UIButton>().isEnabled = false;
			}
		}

		/// <summary>
		/// Base view: town building count against the tier's maximum, and free skilled and normal
		/// worker counts, which are hidden while a progress timer is visible.
		/// </summary>
		void ShowAvailableWorkersAndBuildings(bool show, bool progressVisible)
		{
			Transform castleBuildingsSectionTransform = TransformHelpers.FindIncludingInactive(Transform, "12CastleBuildings");

			NGUITools.SetActive(castleBuildingsSectionTransform.gameObject, show);
			if (show)
			{
				string castleBuildingsHeader = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_TownBuildings);

				TransformHelpers.FindIncludingInactive(castleBuildingsSectionTransform, "CastleBuildingsTitle").GetComponent<UILabel>().text = castleBuildingsHeader;
				UILabel castleBuildingsText = TransformHelpers.FindIncludingInactive(castleBuildingsSectionTransform, "CastleBuildingsText").GetComponent<UILabel>();
				castleBuildingsText.text = string.Format(m_cell.TownBuildingCount + " / " + ClientRealmState.MaxCitySize(m_cell.Tier)) + "\n";
			}
			//WorkForceDetails labels

			SelectionItemWorkForceDetails workForceDetails = m_selectionItem != null ? m_selectionItem.WorkForceDetails : null;

			bool visible = show && workForceDetails != null && !progressVisible; // disable if cells won't have work forces
			NGUIHelpers.SetActive(m_workForce.LocalTransform.gameObject, visible);
			if (visible)
			{
				m_workForce.LeftValue.text = workForceDetails.FreeSkilledWorkers.ToString();
				m_workForce.RightValue.text = workForceDetails.FreeWorkers.ToString();
			}
		}

		/// <summary>
		/// Shows the resident unit's name, with its rank appended unless it is artillery, or the
		/// "none" portrait text when the cell has no unit.
		/// </summary>
		void ShowRecruitedUnit(bool show)
		{
			Transform militarySectionTransform = TransformHelpers.FindIncludingInactive(Transform, "08RecruitedUnit");

			NGUITools.SetActive(militarySectionTransform.gameObject, show);
			if (show)
			{
				string militaryHeader = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_RecruitedUnit);
				
				TransformHelpers.FindIncludingInactive(militarySectionTransform, "RecruitedUnitTitle").GetComponent<UILabel>().text = militaryHeader;
				UILabel militaryText = TransformHelpers.FindIncludingInactive(militarySectionTransform, "RecruitedUnitText").GetComponent<UILabel>();

				MilitaryConfig.Unit unit = m_cell.ResidentUnit;
				string militarytextString = LanguageManager.GetLocalizedString(unit != null ? UnitTypeInfo.GetNameLocalizedStringID(m_cell.ResidentUnit.Type) : LocalizedStringID.Portrait_None);
				if (unit != null && !unit.IsArtillery)
				{
					militarytextString += " " + UIArmyLayout.GetRankString(unit.RankIndex, "<RANK0>");
				}

				militaryText.text = militarytextString;
			}
		}

		/// <summary>
		/// Shows the cell's active power and level; the rank string takes a zero-based index, so
		/// level 1 maps to index 0.
		/// </summary>
		void ShowSelectedOrder(bool show)
		{
			Transform orderSectionTransform = TransformHelpers.FindIncludingInactive(Transform, "09SelectedPower");
			
			NGUITools.SetActive(orderSectionTransform.gameObject, show);
			if (show)
			{
				string orderHeader = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_BattleOrder);

				TransformHelpers.FindIncludingInactive(orderSectionTransform, "SelectedPowerTitle").GetComponent<UILabel>().text = orderHeader;
				UILabel orderText = TransformHelpers.FindIncludingInactive(orderSectionTransform, "SelectedPowerText").GetComponent<UILabel>();
				
				int powerLevel;
				PowerType selectedPower = m_cell.ActivePower(out powerLevel);
				
				string powerText = LanguageManager.GetLocalizedString(selectedPower != PowerType.None ? PowerTypeInfo.GetNameLocalizedStringID(selectedPower) : LocalizedStringID.Portrait_None);
				if (selectedPower != PowerType.None)
				{
					powerText += " " + UIArmyLayout.GetRankString(powerLevel - 1, "<RANK0>");
				}

				orderText.text = powerText;
			}
		}

		/// <summary>
		/// Current actions counted by GetCellActiveCapabilityActions(false) against the action
		/// limit, for example "2/3".
		/// </summary>
		void ShowCollectionLimit(bool show)
		{
			Transform collectionLimitSectionTransform = TransformHelpers.FindIncludingInactive(Transform, "07CollectionLimit");
			NGUITools.SetActive(collectionLimitSectionTransform.gameObject, show);
			if (show)
			{
				string collectionLimitHeader = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Header_CollectionLimit);
				TransformHelpers.FindIncludingInactive(collectionLimitSectionTransform, "CollectionLimitTitle").GetComponent<UILabel>().text = collectionLimitHeader;

				int currentActions = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;

				UILabel collectionLimitText = TransformHelpers.FindIncludingInactive(collectionLimitSectionTransform, "CollectionLimitText").GetComponent<UILabel>();
				string activeLimitText = currentActions + "/" + m_cell.ActiveActionsLimit;
				collectionLimitText.text = activeLimitText;
			}
		}

		/// <summary>
		/// The header key is built from the resource name, so Stone gives
		/// InfoPanel_Header_StoneRemaining. Capacity is the extractable count, or 0 for other
		/// cells, and is shown times ten for food, silver, stone, wood and honour, so 12 stone
		/// reads 120.
		/// </summary>
		void ShowResourceCapacity(bool show)
		{
			Transform resourceCapacitySectionTransform = TransformHelpers.FindIncludingInactive(Transform, "10ResourceCapacity");
			NGUITools.SetActive(resourceCapacitySectionTransform.gameObject, show);
			if (show)
			{
				ResourceType resourceType = m_cell.IsExtractableType ? m_cell.ExtractableResource : m_cell.ProducedResource;
				int resourceCapacity = m_cell.IsExtractableType ? m_cell.ExtractableCount : 0;
				string header = "InfoPanel_Header_" + resourceType + "Remaining";
				string resourceCapacityHeader = LanguageManager.GetLocalizedString(header);
				TransformHelpers.FindIncludingInactive(resourceCapacitySectionTransform, "ResourceCapacityTitle").GetComponent<UILabel>().text = resourceCapacityHeader;

				UILabel resourceCapacityText = TransformHelpers.FindIncludingInactive(resourceCapacitySectionTransform, "ResourceCapacityText").GetComponent<UILabel>();

				if (resourceType == ResourceType.Food || resourceType == ResourceType.Silver || resourceType == ResourceType.Stone || resourceType == ResourceType.Wood || resourceType == ResourceType.Honour) 
				{
					resourceCapacity *= 10;
				}
				resourceCapacityText.text = resourceCapacity.ToString();
			}
		}

		/// <summary>
		/// The colour index is the cell level clamped to the last entry, so with five colours level
		/// 7 uses index 4.
		/// </summary>
		void ShowTerrainHeight(bool show)
		{
			Transform terrainHeightSectionTransform = TransformHelpers.FindIncludingInactive(Transform, "06TerrainHeight");
			NGUITools.SetActive(terrainHeightSectionTransform.gameObject, show);
			if (show)
			{
				string terrainHeightHeader = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_TerrainHeight);
				TransformHelpers.FindIncludingInactive(terrainHeightSectionTransform, "TerrainHeightTitle").GetComponent<UILabel>().text = terrainHeightHeader;

				UILabel terrainHeightText = TransformHelpers.FindIncludingInactive(terrainHeightSectionTransform, "TerrainHeightText").GetComponent<UILabel>();
				string text = LanguageManager.GetLocalizedString(ClientGridCell.GetLocalizedTerrainHeight(m_selectionItem.Cell.Level));
				terrainHeightText.text = text;
				Color[] colors = ClientRealm.CellLevelColorsSettings.Colors;
				terrainHeightText.color = colors[Mathf.Min(colors.Length - 1, m_cell.Level)];
			}
		}

		/// <summary>
		/// Iterates a copy so finished entries can be removed from m_replacedWorkers inside the
		/// loop.
		/// </summary>
		void UpdateReplacedWorkerAnims()
		{
			List<WorkerReplacementDetails> list = new List<WorkerReplacementDetails>(m_replacedWorkers);

			foreach (WorkerReplacementDetails replacedWorker in list)
			{
				if (replacedWorker.UpdateHighlight(m_selectionItem))
				{
					m_replacedWorkers.Remove(replacedWorker);
				}
			}
		}

		/// <summary>
		/// Switches to the minimized layout: hides the maximized background, content and every pool
		/// section, shows the shared name, hides the separator, and requests a rebuild and
		/// reposition; m_cell is reassigned by that rebuild.
		/// </summary>
		void OnMinimizeClicked(GameObject button)
		{
			m_cell = null;

			NGUITools.SetActive(m_maximizedBackground.gameObject, false);
			NGUITools.SetActive(m_maximizedContentWidget.gameObject, false);
			NGUITools.SetActive(m_minimizedBackground.gameObject, true);

			foreach (Section section in m_sections)
			{
				NGUITools.SetActive(section.TitleTransform.gameObject, false);
				NGUITools.SetActive(section.TextTransform.gameObject, false);
			}

			NGUITools.SetActive(m_sharedNameTransform.gameObject, true); ;
			NGUITools.SetActive(m_separator.gameObject, false);
			NGUITools.SetActive(m_separator.gameObject, false);

			m_isMinimized = true;
			m_settingUp = true;
		}

		/// <summary>
		/// Shows the maximized background, content and separator, hides the minimized background
		/// and shared name, and sets the grid to vertically stacked, variable-height, inverted
		/// items before requesting a rebuild.
		/// </summary>
		void OnMaximizeClicked(GameObject button)
		{
			m_cell = null;

			NGUITools.SetActive(m_maximizedBackground.gameObject, true);
			NGUITools.SetActive(m_maximizedContentWidget.gameObject, true);
			NGUITools.SetActive(m_separator.gameObject, true);
			NGUITools.SetActive(m_minimizedBackground.gameObject, false);
			NGUITools.SetActive(m_sharedNameTransform.gameObject, false);

			m_maximizedInfoGrid.enabled = true;
			m_maximizedInfoGrid.arrangement = UIGridExtended.Arrangement.VerticalVariableSizedItems;
			m_maximizedInfoGrid.invertOrder = true;

			m_isMinimized = false;
			m_settingUp = true;
		}

		/// <summary>
		/// Always claims slot 0 and raises m_sectionsShown, so later ShowSection calls start at
		/// slot 1. In the minimized layout the name goes to the shared label and the pool slot is
		/// not written.
		/// </summary>
		void ShowNameSection(bool showStars)
		{
			// Stars come from the cell's tier through the same rank string used for units.
			string rankString = showStars ? UIArmyLayout.GetRankString(m_selectionItem.Cell.Tier, "<RANK0>") : string.Empty;
			string nameText = m_selectionItem.Name;

			m_sectionShowIndex = m_sectionsShown++;

			if (m_isMinimized)
			{
				NGUITools.SetActive(m_sharedNameTransform.gameObject, true);
				m_sharedNameLabel.text = showStars ? nameText + " " + rankString : nameText;

				// Show icons in title section too
				NGUITools.SetActive(m_minimizedNameIrrigatedIcon, ShowIrrigatedIcon(m_selectionItem.Cell));
				NGUITools.SetActive(m_minimizedNameWetlandsIcon, ShowWetlandsIcon(m_selectionItem.Cell));
			}
			else
			{
				NGUITools.SetActive(m_sharedNameTransform.gameObject, false);
				NGUITools.SetActive(m_sections[0].TitleTransform.gameObject, true);
				NGUITools.SetActive(m_sections[0].TextTransform.gameObject, true);

				// Live cells add stars when requested and show the cell or herd description;
				// ruined cells show the plain name and the ruins description.
				if (!m_selectionItem.Cell.IsRuined)
				{
					m_sections[0].SetTitle(showStars ? nameText + " " + rankString : nameText);
					m_sections[0].SetDescriptionText(m_mobile == null ? GetCellDescriptionText(m_selectionItem.Cell) : GetMobilesDescriptionText(m_mobile.Type), Color.white);
				}
				else
				{
					// Shared name is for live cells only
					m_sections[0].SetTitle(nameText);
					m_sections[0].SetDescriptionText(GetCellDescriptionText(m_cell), Color.white);
				}

				// Show icons at the top of the maximized panel
				NGUITools.SetActive(m_maximizedNameIrrigatedIcon, ShowIrrigatedIcon(m_selectionItem.Cell));
				NGUITools.SetActive(m_maximizedNameWetlandsIcon, ShowWetlandsIcon(m_selectionItem.Cell));
			}
		}

		/// <summary>
		/// The wetland icon appears only for wetted crop, forest or stump cells.
		/// </summary>
		private static bool ShowWetlandsIcon(ClientGridCell cell)
		{
			if (!cell.IsWetted)
				return false;
			
			// Barren, riverbed, sand cases handled already, where no icon is seen regardless

			return cell.IsCropType || cell.IsForestType || cell.IsStumpsType;
		}
		
		/// <summary>
		/// The irrigated icon appears for irrigated cells without water that are vegetation, barren
		/// or riverbed.
		/// </summary>
		private static bool ShowIrrigatedIcon(KingdomsRealm.GridCell cell)
		{
			if (cell.HasWater || !cell.IsIrrigated)
				return false;

			if (GridCellTypeInfo.IsVegetation(cell.CellType))
			{
				return true;
			}
			
			return cell.CellType == GridCellType.Barren || cell.CellType == GridCellType.Riverbed;
		}

		/// <summary>
		/// Maps the clicked icon back to a worker. The slot comes from the last character of the
		/// object name, "Dude1" giving 0; slots below the military count show the soldier message
		/// and the rest read a lifetime from the skilled or normal list.
		/// </summary>
		void OnWorkerDudeClicked(GameObject button)
		{
			//parse the index from the end of the object name.
			int dudeIndex = int.Parse(button.name.Substring(button.name.Length - 1, 1)) - 1; //list is zero indexed and this is 1 indexed as displayed to the player

			string message;

			if (dudeIndex < m_cell.MilitaryWorkerCount)
			{
				// Military Worker Lifetime
				message = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Soldier_Message_About);
			}
			else
			{
				// Regular Worker Support
				int workerIndex = dudeIndex;

				// Normal icons start after max(required skilled, assigned skilled + military).
				// With 1 military, 1 skilled assigned and 3 required, Dude4 gives slot 3, which is
				// at least 3, so it reads WorkerLifetimes[0]; Dude2 gives slot 1 and reads
				// SkilledWorkerLifetimes[0].
				int maxWorkers = Math.Max(m_cell.SkilledWorkersRequired, m_cell.SkilledWorkersAssigned + m_cell.MilitaryWorkerCount);
				bool normalWorker = dudeIndex >= maxWorkers;
				if (normalWorker)
				{
					// normalWorker + skilled OR normalWorker + skilled + empty
					workerIndex = workerIndex - System.Math.Max(m_cell.SkilledWorkersRequired, m_cell.SkilledWorkersAssigned + m_cell.MilitaryWorkerCount);
				}
				else
				{
					// army worker + skilled OR army worker + empty
					workerIndex = workerIndex - m_cell.MilitaryWorkerCount;
				}

				float age = normalWorker ? m_cell.WorkerLifetimes[workerIndex].TimeRemaining : m_cell.SkilledWorkerLifetimes[workerIndex].TimeRemaining;

				string formattedAge = UIManager.FormatTimePartial(age);
			
				if (m_cell.IsMarket)
				{
					message = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Market_Message_ExchangesLeft);
				}
				else
				{
					message = Client.Instance.LanguageManager.GetLocalizedString(normalWorker ? LocalizedStringID.Peasant_Message_Retirement : LocalizedStringID.Craftsman_Message_Retirement);
				}

				// Markets show remaining exchanges as lifetime over exchange age, rounded up:
				// 250.5 seconds at 100 per exchange gives (int)349.5 = 349, then 349 / 100 = 3.
				// Other buildings show the formatted remaining time.
				int exchangeAge = ClientRealmState.GetStructureSetup(GridCellType.Market).MarketExchangeWorkerAgeSeconds;
				message = m_cell.IsMarket ? 
					string.Format(message, (int)(age + exchangeAge - 1) / exchangeAge) : 
					string.Format(message, formattedAge);

			}

			ClientRealmState.ShowMessage(message);
		}

		/// <summary>
		/// Two layouts. Without progress details the centre icon and status label describe the cell
		/// or herd; with details the left and right icons, slider, time and action label describe
		/// the running timer.
		/// </summary>
		void ShowProgress(ClientGridCell cell, SelectionItemProgressDetails progressDetails = null)
		{
			if (progressDetails == null)
			{
				NGUIHelpers.SetActive(m_progress.LeftTransform.gameObject, false);
				NGUIHelpers.SetActive(m_progress.RightTransform.gameObject, false);
				NGUIHelpers.SetActive(m_progress.ArrowTransform.gameObject, false);
				NGUIHelpers.SetActive(m_progress.CenterTransform.gameObject, true);

				NGUIHelpers.SetActive(m_progress.IconLeft.gameObject, false);
				NGUIHelpers.SetActive(m_progress.IconRight.gameObject, false);

				NGUIHelpers.SetActive(m_progress.TimeRemaining.gameObject, false);
				NGUIHelpers.SetActive(m_progress.ActionLabel.gameObject, true);
				m_progress.Slider.value = 0f;

				// Herds show their animal icon and either the migrating or the grazing text.
				if (m_mobile != null)
				{
					NGUITools.SetActive(m_progress.IconFilterCenter.gameObject, false);
					m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName(GetCenterIcon(m_mobile.Type));
					m_progress.CenterLabel.text = (m_mobile.MovingBetweenCells ? LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Migrating) : GetCellDefaultString(m_mobile.Type));
				}
				else if (cell != null)
				{
					// Cursed cells return before the icon and label are set, leaving what they
					// showed before; castles hide the centre part entirely.
					if (cell.IsBeingCursed)
					{
						return;
					}

					if (cell.IsCastle)
					{
						NGUIHelpers.SetActive(m_progress.CenterTransform.gameObject, false);
						return;
					}

					// Icon choice: ruins and burst dams first, then open water as a water source,
					// winter ice away from the sea or plain water, then sea-connected cells, then
					// the generic cell icon.
					if (cell.Structure != null && cell.IsRuined)
					{
						// Don't show CellType here - it can be different from the structure type because structures can be upgraded
						m_progress.IconCenter.spriteName = cell.IsDam ? IconTypeInfo.GetIconSpriteName(IconType.DamBurst) : IconTypeInfo.GetIconSpriteName(IconType.BuildingRuin);
					}
					else if (cell.Structure == null && cell.HasWater)
					{
						IconType iconType = cell.IsWaterSource ? IconType.WaterSource :
														   ClientRealmState.Season == SeasonType.Winter && !cell.IsConnectedToSea ? IconType.Ice :
														   IconType.Water;
						m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName(iconType);
					}
					else if (cell.Structure == null && cell.IsConnectedToSea)
					{
						// Sea cells must not show resource type icons - normal water only
						m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName(IconType.Water);
					}
					else
					{
						m_progress.IconCenter.spriteName = IconTypeInfo.GetIconSpriteName(cell, cell.HasWater, cell.IsWetted, cell.ExtractableResource);
					}


					// In winter, farms, harbours, crops, grass, trees and water sources count as
					// frozen: the centre filter shows and the label reads frozen.
					bool isFrozen = false;
					if (ClientRealmState.Season == SeasonType.Winter)
					{
						// these can freeze in winter
						isFrozen = cell.IsFarm || cell.IsHarbour || cell.IsCropType || cell.IsGrass || cell.IsTreeType || cell.IsWaterSource;
					}
					NGUITools.SetActive(m_progress.IconFilterCenter.gameObject, isFrozen);

					// The first matching status wins: frozen, ruined, turning to ruin, flooding
					// outside winter, dried-up harbour, missing workers, idle, disconnected cattle
					// farm, then the default ready text. The cattle farm test reads m_cell rather
					// than cell.
					if (isFrozen)
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Frozen);
					}
					else if (cell.HasStructure && cell.IsRuined)
					{
						// Clear name to only show progress below for ruined cells
						m_progress.CenterLabel.text = string.Empty;
					}
					else if (cell.HasStructure && cell.IsBeingRuined)
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_TurnToRuin);
					}
					else if (cell.HasStructure && cell.IsFlooded && !cell.IsRuined && ClientRealmState.Season != SeasonType.Winter)
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Progress_Flooding);
					}
					else if (cell.HasStructure && cell.IsHarbour && !cell.HasWater) 
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_DriedUp);
					}
					else if (cell.HasStructure && cell.RequiresPopulating && !cell.IsFullyStaffed && !cell.IsBeingRuined)
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_RequiresWorkers);
					}
					else if (cell.ShowIdle)
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Idle);
					}
					else if (m_cell.IsCattleFarm && !m_cell.HasConnectedPathNeighbours)
					{
						m_progress.CenterLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Disconnected);
					}
					else
					{
						// Clear to normally show cell default message
						m_progress.CenterLabel.text = GetCellDefaultString(cell.CellType);
					}
				}
				else
				{
					m_progress.CenterLabel.text = string.Empty;
				}
			}
			else
			{
				// Frozen timer types hide the time text, show the right filter and are passed to
				// the bar colour; sheep freezing also shows the right filter but keeps its time.
				var isFrozenTimerType = IsFrozenProgressType(progressDetails.GameTimerType);

				NGUIHelpers.SetActive(m_progress.LeftTransform.gameObject, true);
				NGUIHelpers.SetActive(m_progress.RightTransform.gameObject, true);
				NGUIHelpers.SetActive(m_progress.ArrowTransform.gameObject, true);
				NGUIHelpers.SetActive(m_progress.CenterTransform.gameObject, false);

				NGUIHelpers.SetActive(m_progress.IconLeft.gameObject, true);
				NGUIHelpers.SetActive(m_progress.IconRight.gameObject, true);

				NGUIHelpers.SetActive(m_progress.TimeRemaining.gameObject, !isFrozenTimerType);
				NGUIHelpers.SetActive(m_progress.ActionLabel.gameObject, true);

				string iconLeft;
				string iconRight;
				GetProgressIconNames(out iconLeft, out iconRight, progressDetails.GameTimerType, progressDetails.IsRushed, 
					ClientRealmState.Season == SeasonType.Winter);

				NGUITools.SetActive(m_progress.IconFilterLeft.gameObject, false);
				NGUITools.SetActive(m_progress.IconFilterRight.gameObject, isFrozenTimerType || progressDetails.GameTimerType == GameTimerType.SheepFreezing);

				m_progress.IconLeft.spriteName = iconLeft;
				m_progress.IconRight.spriteName = iconRight;
				m_progress.TimeRemaining.text = progressDetails.TimeRemainingText;
				m_progress.Slider.value = progressDetails.TimerNormal ;

				// Bar colour comes from the seconds remaining and the frozen flag through
				// ClientRealmState.ProgressBarColor.
				m_progress.SliderSprite.color = ClientRealmState.ProgressBarColor(ClientRealm.RealmUISettings, progressDetails.SecondsRemaining, isFrozenTimerType);

				// Action label overrides, in order: turning to ruin, flooding outside winter when
				// not being cleared or demolished, and missing workers when not upgrading,
				// constructing, ruining, ruined or demolished; otherwise the timer's own text from
				// GetProgressTypeString.
				if (cell.Structure != null && cell.IsBeingRuined)
				{
					m_progress.ActionLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_TurnToRuin);
				}
				else if (cell.Structure != null && cell.IsFlooded && !cell.IsRuined && !cell.IsBeingCleared && !cell.IsBeingDemolished && ClientRealmState.Season != SeasonType.Winter)
				{
					m_progress.ActionLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Progress_Flooding);
				}
				else if (cell.Structure != null && cell.RequiresPopulating && !cell.IsBeingUpgraded && !cell.IsFullyStaffed && !cell.IsBeingConstructed && !cell.IsBeingRuined && !cell.IsRuined && !cell.IsBeingDemolished)
				{
					m_progress.ActionLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_RequiresWorkers);
				}
				else
				{
					string actionText = GetProgressTypeString(progressDetails.GameTimerType, progressDetails.IsRushed);
					m_progress.ActionLabel.text = actionText;
				}
			}
		}

		/// <summary>
		/// The five frozen growth timers; GetProgressIconNames gives them the icons of their
		/// growing counterparts.
		/// </summary>
		private static bool IsFrozenProgressType(GameTimerType gameTimerType)
		{
			switch (gameTimerType)
			{
				case GameTimerType.DirtFrozen:
				case GameTimerType.GrassFrozen:				
				case GameTimerType.OakFrozen:
				case GameTimerType.PineFrozen:				
				case GameTimerType.CropFrozen:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Hidden when not requested, in the minimized layout, or without a selected cell.
		/// Otherwise fills the battle order title, power name and description and its icon, and
		/// hides all three stars.
		/// </summary>
		void ShowPowerSection(bool show, PowerType power = PowerType.None)
		{
			if (!show || m_isMinimized || m_selectionItem == null || m_selectionItem.Cell == null)
			{
				NGUITools.SetActive(m_specialInfoSection.TitleTransform.gameObject, false);
				NGUITools.SetActive(m_specialInfoSection.TextTransform.gameObject, false);

				return;
			}
			else
			{
				NGUITools.SetActive(m_specialInfoSection.TitleTransform.gameObject, true);
				NGUITools.SetActive(m_specialInfoSection.TextTransform.gameObject, true);

				string orderHeader = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_BattleOrder);

				string text = GamePanelManager.GetPowerName(power) + ": " + GamePanelManager.GetPowerDescriptionText(power);
				
				m_specialInfoSection.SetTitle(orderHeader);
				m_specialInfoSection.SetDescriptionText(text, Color.white);

				m_specialInfoSection.Icon.spriteName = PowerTypeInfo.GetRealmPowerSpriteName(power);

				for (int index = 0; index < 3; ++index)
				{
					NGUITools.SetActive(m_specialInfoSection.Stars[index].gameObject, false);
				}

				// Longer tex for now so sprite is visibe
				m_specialInfoSection.SetDescriptionText("\n\n" + text, Color.white);
			}
		}

		/// <summary>
		/// Slot the next ShowSection call will fill, or null once all seven are taken.
		/// </summary>
		Section NextSection
		{
			get
			{
				return m_sectionsShown >= m_sections.Length ? null : m_sections[m_sectionsShown];
			}
		}

		/// <summary>
		/// Claims the next pool slot. Rows beyond seven are dropped; rows in the minimized layout,
		/// without a selected cell, or with an empty title or text are hidden and not counted, so
		/// the next row reuses the same slot.
		/// </summary>
		void ShowSection(string titleText, IconType titleIcon, string text, bool centerAlignText, Color color)
		{
			m_sectionShowIndex = m_sectionsShown; // This setting lost if called externally by custom sections
			if (m_sectionShowIndex >= m_sections.Length)
			{
				return;
			}

			Section section = m_sections[m_sectionShowIndex];
			if (m_isMinimized || m_selectionItem == null || m_selectionItem.Cell == null || string.IsNullOrEmpty(titleText) || string.IsNullOrEmpty(text))
			{
				NGUITools.SetActive(section.TitleTransform.gameObject, false);
				NGUITools.SetActive(section.TextTransform.gameObject, false);
				section.SetDescriptionTextColor(color); // must apply for mobiles when not maximized
			}
			else
			{
				NGUITools.SetActive(section.TitleTransform.gameObject, true);
				NGUITools.SetActive(section.TextTransform.gameObject, true);
				
				// Centred text anchors bottom-centre, as the terrain row does; every other row
				// anchors bottom-left.
				section.SetDescriptionTextPivot(centerAlignText ? UIWidget.Pivot.Bottom : UIWidget.Pivot.BottomLeft);
				section.SetTitle(titleText, titleIcon);
				section.SetDescriptionText(text, color);

				m_sectionsShown++;
			}
		}

		/// <summary>
		/// Convenience overloads default to left-aligned white text.
		/// </summary>
		void ShowSection(string titleText, IconType titleIcon, string text)
		{
			ShowSection(titleText, titleIcon, text, false, Color.white);
		}

		void ShowSection(string titleText, string text)
		{
			ShowSection(titleText, IconType.None, text, false, Color.white);
		}

		void ShowSection(string titleText, string text, Color color)
		{
			ShowSection(titleText, IconType.None, text, false, color);
		}

		/// <summary>
		/// Appends the terrain height row centred and in the level's colour, with the colour index
		/// clamped as in ShowTerrainHeight.
		/// </summary>
		void ShowTerrain()
		{
			// Pre-fetch terrain height
			Color[] colors = ClientRealm.CellLevelColorsSettings.Colors;
			Color col = colors[Mathf.Min(colors.Length - 1, m_selectionItem.Cell.Level)];
			string terrainHeightHeader = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_TerrainHeight);
			string terrainHeightText = LanguageManager.GetLocalizedString(ClientGridCell.GetLocalizedTerrainHeight(m_selectionItem.Cell.Level));
			ShowSection(terrainHeightHeader, IconType.None, terrainHeightText, true, col);
		}

		/// <summary>
		/// Shows exactly the first m_sectionsShown slots and hides the rest, so 3 claimed leaves
		/// slots 3 to 6 hidden. With no slot claimed the panel falls back to the minimized layout
		/// through OnMinimizeClicked.
		/// </summary>
		void HideUnusedSections()
		{
			for (int sectionIndex = 0; sectionIndex < MaxSections; ++sectionIndex)
			{
				NGUITools.SetActive(m_sections[sectionIndex].TitleTransform.gameObject, sectionIndex < m_sectionsShown);
				NGUITools.SetActive(m_sections[sectionIndex].TextTransform.gameObject, sectionIndex < m_sectionsShown);
			}

			if (m_sectionsShown <= 0)
			{
				OnMinimizeClicked(null);
			}
		}

		/// <summary>
		/// Hides icons and life labels at or beyond the required total, normal plus skilled; with 2
		/// + 1 required, slots 3 and 4 are hidden. The loop stops at the end of the array or at the
		/// first null icon.
		/// </summary>
		private void DisableExcessIcons(SelectionItemWorkerRequirementDetails workerRequirementDetails)
		{
			UISprite dude;
			int dudeIndex = 0;
			int charactersNeeded = workerRequirementDetails.RequiredWorkers + workerRequirementDetails.RequiredSkilledWorkers;
			do
			{
				if (dudeIndex > m_workers.Dudes.Length - 1)
				{
					break;
				}
				dude = m_workers.Dudes[dudeIndex];
				if (dude != null && dudeIndex >= charactersNeeded)
				{
					NGUIHelpers.SetActive(dude.gameObject, false);
					NGUIHelpers.SetActive(m_workers.Life[dudeIndex].gameObject, false);
				}
				dudeIndex++;
			} while (dude != null);
		}

		/// <summary>
		/// Maps each timer type to a before and after icon; unlisted types keep empty names.
		/// Felling and harvesting switch to rushed icons when rushed.
		/// </summary>
		static void GetProgressIconNames(out string leftIconName, out string rightIconName, GameTimerType gameTimerType, bool rushed, bool isWinter)
		{
			leftIconName = string.Empty;
			rightIconName = string.Empty;
			switch (gameTimerType)
			{
				case GameTimerType.Tracking:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Tracking);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.QuestionMark);
					break;
			
				case GameTimerType.HuntingBears:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.HuntingBears);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CraftingMaterial);
					break;

				case GameTimerType.HuntingBoars:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.HuntingBoars);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Honour);
					break;

				case GameTimerType.HuntingWolves:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.HuntingWolves);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Gold);
					break;

				case GameTimerType.BuyingSheep:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Silver);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Sheep);
					break;

				case GameTimerType.BuyingCattle:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Silver);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Cattle);
					break;

				case GameTimerType.Constructing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.BuildingScaffolding);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Building);
					break;
				case GameTimerType.Upgrading:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.BuildingScaffolding);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Building);
					break;
				case GameTimerType.Demolishing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Building);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					break;
				case GameTimerType.BeingExtinguished:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Exclamation);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Building);
					break;

				case GameTimerType.Burning:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Exclamation);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.BuildingRuin);
					break;

				case GameTimerType.Clearing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Clear);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					break;

				case GameTimerType.Ruining:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Building);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.BuildingRuin);
					break;

				case GameTimerType.Disrupted:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Exclamation);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Exclamation);
					break;

				case GameTimerType.Smithing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Smithing);
					// Some cases pass a ResourceType rather than an IconType to pick the
					// resource's sprite.
					rightIconName = IconTypeInfo.GetIconSpriteName(ResourceType.Silver);
					break;

				case GameTimerType.Taverning:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Tavern);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.QuestionMark);
					break;

				case GameTimerType.Looting:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Looting);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.QuestionMark);
					break;

				case GameTimerType.Raiding:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.UnderSiege);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.BuildingRuin);
					break;

				case GameTimerType.SlumProducingWorker:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Slums);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WorkerSlashSkilled);
					break;
				case GameTimerType.HouseProducingWorker:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Houses);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WorkerSlashSkilled);
					break;
				case GameTimerType.MansionProducingWorker:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mansions);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WorkerSlashSkilled);
					break;

				case GameTimerType.PlantingCrops:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WheatSprout);
					break;
				case GameTimerType.PlantingTrees:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.TreeSprout);
					break;
				case GameTimerType.BreedingSheep:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Sheep);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepMax);
					break;
				case GameTimerType.BreedingCattle:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Cattle);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CattleMax);
					break;
				case GameTimerType.FarmSowing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WheatSprout);
					break;
				case GameTimerType.FarmHarvesting:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Harvesting);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.CattleFarmSkinning:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Skinning);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.CattleFarmButchering:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Butchering);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.CattleFarmTrading:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Trading);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Honour);
					break;
				case GameTimerType.SheepFarmShearing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Shearing);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CraftingMaterial);
					break;
				case GameTimerType.SheepFarmButchering:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Butchering);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.WoodcutterFelling:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Felling);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.QuarryMining:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Silver);
					break;
				case GameTimerType.ChurchPledging:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.ChurchPickup);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Pledge);
					break;
				case GameTimerType.Lowering:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.TerrainLower);
					break;
				case GameTimerType.Raising:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.TerrainRaise);
					break;
				case GameTimerType.Digging:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.TerrainLower);
					break;
				case GameTimerType.Prospecting:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Excavating);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Digsite);
					break;
				case GameTimerType.ExtractingStone:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Stone);
					break;
				case GameTimerType.ExtractingSilver:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Silver);
					break;
				case GameTimerType.ExtractingCraftingMaterial:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CraftingMaterial);
					break;
				case GameTimerType.ExtractingGold:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Gold);
					break;
				case GameTimerType.ExploringTomb:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mining);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.QuestionMark);
					break;

				case GameTimerType.StumpsToGrass:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.TreeStump);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					break;
				// Frozen timers share the icons of their growing version; the frozen look comes
				// from the right filter that ShowProgress enables.
				case GameTimerType.DirtToGrass:
				case GameTimerType.DirtFrozen:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Mud);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WheatSprout);
					break;
				case GameTimerType.GrassGrowing:
				case GameTimerType.GrassFrozen:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.WheatSprout);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Grass);
					break;
				case GameTimerType.OakGrowing:
				case GameTimerType.OakFrozen:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.TreeSprout);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.OakTree);
					break;
				case GameTimerType.PineGrowing:
				case GameTimerType.PineFrozen:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.TreeSprout);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.PineTree);
					break;
				case GameTimerType.CropGrowing:
				case GameTimerType.CropFrozen:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.WheatSprout);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Wheat);
					break;
				case GameTimerType.CropDecaying:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Wheat);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.WheatDecayed);
					break;
				case GameTimerType.FishBeingFished:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Fishing);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.TreesBeingFelled:
					leftIconName = rushed ? IconTypeInfo.GetIconSpriteName(IconType.RushedFelling) : IconTypeInfo.GetIconSpriteName(IconType.Felling);
					rightIconName = IconTypeInfo.GetIconSpriteName(ResourceType.Wood);
					break;
				case GameTimerType.CattleBeingSkinned:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Skinning);
					rightIconName = IconTypeInfo.GetIconSpriteName(ResourceType.CraftingMaterial);
					break;
				case GameTimerType.SheepBeingSheared:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Shearing);
					rightIconName = IconTypeInfo.GetIconSpriteName(ResourceType.CraftingMaterial);
					break;
				case GameTimerType.CattleBeingTraded:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Trading);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.QuestionMark);
					break;
				case GameTimerType.SheepBeingButchered:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Butchering);
					rightIconName = IconTypeInfo.GetIconSpriteName(ResourceType.Food);
					break;
				case GameTimerType.CropBeingHarvested:
					leftIconName = rushed ? IconTypeInfo.GetIconSpriteName(IconType.RushedHarvesting) : IconTypeInfo.GetIconSpriteName(IconType.Harvesting);
					rightIconName = IconTypeInfo.GetIconSpriteName(ResourceType.Food);
					break;

				case GameTimerType.FullyGrownGrass:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Grass);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Grass);
					break;
			    case GameTimerType.FullyGrownOak:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.OakTree);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.OakTree);
					break;
			    case GameTimerType.FullyGrownPine:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.PineTree);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.PineTree);
					break;
				case GameTimerType.ReadyToHarvest:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Wheat);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Wheat);
					break;
				case GameTimerType.ReadyToFish:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Fishing);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.None);
					break;
				case GameTimerType.ReadyToStockSheep:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepMax);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepMax);
					break;
				case GameTimerType.ReadyToStockCattle:
					leftIconName =IconTypeInfo.GetIconSpriteName(IconType.CattleMax);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CattleMax);
					break;
				case GameTimerType.SheepGrazing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Sheep);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepMax);
					break;
				case GameTimerType.CattleGrazing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Cattle);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CattleMax);
					break;
				case GameTimerType.SheepFreezing:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepSheard);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepSheard);
					break;
				case GameTimerType.SheepProducingWool:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.SheepSheard);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Sheep);
					break;
				case GameTimerType.SheepDecaying:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Sheep);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Cross);
					break;
				case GameTimerType.CattleDecaying:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Cattle);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Cross);
					break;
				case GameTimerType.ExtractingNaturalFood:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.NaturalFood);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Food);
					break;
				case GameTimerType.ExtractingNaturalSilver:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.NaturalSilver);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Silver);
					break;
				case GameTimerType.ExtractingNaturalStone:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.NaturalStone);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Stone);
					break;
				case GameTimerType.ExtractingNaturalWood:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.NaturalWood);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.Wood);
					break;
				case GameTimerType.FillingDam:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Dam);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.TerrainRaise);
					break;
				case GameTimerType.CraftingItem:
					leftIconName = IconTypeInfo.GetIconSpriteName(IconType.Smithing);
					rightIconName = IconTypeInfo.GetIconSpriteName(IconType.CraftedItem);
					break;
			}
		}

		/// <summary>
		/// Action label for a running timer. Unlisted types, woodcutter felling and fully grown
		/// grass give an empty label; all frozen growth types read frozen, and growing grass, oak,
		/// pine and crops share one growing text.
		/// </summary>
		string GetProgressTypeString(GameTimerType gameTimerType, bool rushed)
		{
			switch (gameTimerType)
			{
				case GameTimerType.BuyingSheep:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_BuyingSheep);
				case GameTimerType.BuyingCattle:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_CattleFarm_Progress_BuyingCattle);
				case GameTimerType.Constructing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Construct_Progress_Constructing);
				case GameTimerType.Demolishing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Demolish_Progress_Demolishing);
				case GameTimerType.Upgrading:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Upgrading);
				case GameTimerType.Disrupted:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Disconnected);
				case GameTimerType.Clearing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Clear_Progress_Clearing);
				case GameTimerType.Ruining:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_TurnToRuin);
				case GameTimerType.Burning:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Progress_Burning);
				case GameTimerType.BeingExtinguished:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Extinguish);
				case GameTimerType.PlantingCrops:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Sowing);
				case GameTimerType.PlantingTrees:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_PlantingTrees);
				case GameTimerType.BreedingSheep:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_BreedingSheep);
				case GameTimerType.BreedingCattle:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_BreedingCattle);
				case GameTimerType.DirtToGrass:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_TurnToGrass);
				case GameTimerType.StumpsToGrass:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_TurningToMud);
				case GameTimerType.GrassGrowing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing);
				case GameTimerType.DirtFrozen:
				case GameTimerType.GrassFrozen:
				case GameTimerType.OakFrozen:
				case GameTimerType.PineFrozen:
				case GameTimerType.CropFrozen:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Frozen);
				case GameTimerType.OakGrowing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing);
				case GameTimerType.PineGrowing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing);
				case GameTimerType.CropGrowing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_CropsTrees_Progress_Growing);
				case GameTimerType.CropDecaying:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Decaying);
				case GameTimerType.SlumProducingWorker:
				case GameTimerType.HouseProducingWorker:
				case GameTimerType.MansionProducingWorker:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_HousingWorkers);
				case GameTimerType.Smithing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Blacksmith_Progress_Smithing);
				case GameTimerType.Taverning:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_ServingPatrons);
				case GameTimerType.Looting:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Looting);
				case GameTimerType.Raiding:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_UnderSiege);
				case GameTimerType.Lowering:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Lower_Progress_LoweringTerrain);
				case GameTimerType.Raising:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Raise_Progress_RaisingTerrain);
				case GameTimerType.Digging:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Digging);
				case GameTimerType.Prospecting:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Prospecting);
				case GameTimerType.ExtractingStone:
				case GameTimerType.ExtractingSilver:
				case GameTimerType.ExtractingCraftingMaterial:
				case GameTimerType.ExtractingGold:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Quarry_Progress_Mining);
				case GameTimerType.ExploringTomb:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Explore);
				case GameTimerType.TreesBeingFelled:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Woodcutter_Progress_RushChopping);
				case GameTimerType.CattleBeingSkinned:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_CattleFarm_Progress_Skinning);
				case GameTimerType.SheepBeingSheared:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_Shearing);
				case GameTimerType.CattleBeingTraded:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_CattleFarm_Progress_Trading);
				case GameTimerType.SheepBeingButchered:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_Butchering);
				case GameTimerType.FishBeingFished:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Fishing);
				case GameTimerType.FishBeingTrawled:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Trawling);

				case GameTimerType.CropBeingHarvested:
					return rushed ? LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Farm_Progress_RushHarvesting) : LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Farm_Progress_Harvesting);
				case GameTimerType.FarmSowing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Sowing);
				case GameTimerType.FarmHarvesting:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Farm_Progress_Harvesting);
				case GameTimerType.CattleFarmSkinning:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_CattleFarm_Progress_Skinning);
				case GameTimerType.CattleFarmButchering:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_Butchering);
				case GameTimerType.CattleFarmTrading:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_CattleFarm_Progress_Trading);
				case GameTimerType.SheepFarmShearing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_Shearing);
				case GameTimerType.SheepFarmButchering:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_Butchering);
				case GameTimerType.WoodcutterFelling:
					return string.Empty;
				case GameTimerType.QuarryMining:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Quarry_Progress_Mining);
				case GameTimerType.ChurchPledging:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Pledging);
				case GameTimerType.SheepGrazing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepCattle_Grazing);
				case GameTimerType.SheepFreezing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Sheep_Freezing);
				case GameTimerType.CattleGrazing:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepCattle_Grazing);
				case GameTimerType.FullyGrownGrass:
					return string.Empty;
			    case GameTimerType.FullyGrownOak:
			    case GameTimerType.FullyGrownPine:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Ready_Trees);
				case GameTimerType.ReadyToHarvest:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_FullyGrown);
				case GameTimerType.ReadyToFish:
					return "Localize \"Ready to catch\"";
				case GameTimerType.ReadyToStockSheep:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Ready_Sheep);
				case GameTimerType.ReadyToStockCattle:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Ready_Cattle);
				case GameTimerType.SheepProducingWool:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepFarm_Progress_Growing);
				case GameTimerType.SheepDecaying:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Sheep_Name);
				case GameTimerType.CattleDecaying:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Cattle_Name);
				case GameTimerType.ExtractingNaturalFood:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Hunting);
				case GameTimerType.ExtractingNaturalSilver:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Collecting);
				case GameTimerType.ExtractingNaturalStone:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Gathering);
				case GameTimerType.ExtractingNaturalWood:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_Gathering);
				case GameTimerType.FillingDam:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Progress_FillingDam);
				case GameTimerType.CraftingItem:
					return LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Title_Crafting);
				case GameTimerType.Tracking:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Progress_Tracking);
				case GameTimerType.HuntingBears:
				case GameTimerType.HuntingBoars:
				case GameTimerType.HuntingWolves:
					return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Progress_Hunting);
			}

			return string.Empty;
		}

		/// <summary>
		/// Herd icon for sheep and cattle, None otherwise.
		/// </summary>
		private static IconType GetCenterIcon(KingdomsRealm.MobileType mobileType)
		{
			switch (mobileType)
			{
				case MobileType.Sheep:
					return IconType.Sheep;
				case MobileType.Cattle:
					return IconType.Cattle;
			}

			return IconType.None;
		}

		/// <summary>
		/// Default centre text once growth is done: ready for both forest types, fully grown for
		/// crops, empty otherwise.
		/// </summary>
		private string GetCellDefaultString(GridCellType cellType)
		{
			switch (cellType)
			{
				// Growable
				case GridCellType.PineForest:   return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Ready_Trees);
				case GridCellType.DecidForest:  return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Ready_Trees);
				case GridCellType.Crop:			return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_FullyGrown);
			}

			return string.Empty;
		}
		/// <summary>
		/// Sheep and cattle herds show the grazing text by default.
		/// </summary>
		private string GetCellDefaultString(KingdomsRealm.MobileType mobileType)
		{
			switch (mobileType)
			{
				case MobileType.Sheep:		
				case MobileType.Cattle:			return LanguageManager.GetLocalizedString(LocalizedStringID.Infopanel_SheepCattle_Grazing);
			}

			return string.Empty;
		}

		/// <summary>
		/// Checks run in order: ruined first, then visible fish in winter, then water cells that
		/// are clear or hidden fish, and only then the cell type. Barren and riverbed read as
		/// wetlands when wetted, otherwise fertile dirt or mud.
		/// </summary>
		string GetCellDescriptionText(KingdomsRealm.GridCell cell)
		{
			if (cell.IsRuined)
			{
				return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Ruins);
			}

			if (cell.IsFish && !cell.IsHiddenFish && ClientRealmState.Season == SeasonType.Winter)
			{
				return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_FishingShed);
			}

			if (cell.HasWater && (cell.IsClearType || cell.IsHiddenFish))
			{
				if (cell.IsWaterSource)
				{
					return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_WaterSource);
				}
				else if (ClientRealmState.Season == SeasonType.Winter && !cell.IsConnectedToSea)
				{
					// Inland water reads as ice in winter and deep water as thick ice;
					// sea-connected water always reads as open water.
					return cell.IsDeepWater ? LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_ThickIce) : LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Ice);
				}
				else
				{
					return cell.IsDeepWater ? LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_DeepWater) : LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Water);
				}
			}

			switch (cell.CellType)
			{
				case GridCellType.Clearing:		return LanguageManager.GetLocalizedString(LocalizedStringID.InfoPanel_Clear_Progress_Clearing);
				case GridCellType.Tomb: 		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Tomb);
				case GridCellType.Barren:
				case GridCellType.Riverbed:
					if (cell.IsWetted)
					{
						return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Wetlands);
					}
					return cell.IsFertile ? LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_FertileDirt) : LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Mud);
				case GridCellType.StoneDeposit:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_StoneDeposit);
				case GridCellType.CoalDeposit:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_CoalDeposit);
				case GridCellType.SilverDeposit:return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_SilverDeposit);
				case GridCellType.GoldDeposit:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_GoldDeposit);
				case GridCellType.Grass:		return cell.IsFertile ? LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_FertileGrass) : LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Grass);
				case GridCellType.PineForest:   return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_PineTrees);
				case GridCellType.DecidForest:  return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_OakTrees);
				case GridCellType.Tree:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_OakTrees);
				case GridCellType.Crop:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Wheat);
				case GridCellType.Base:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Castle);
				case GridCellType.Farm:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Farm);
				case GridCellType.WoodCutter:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Woodcutter);
				case GridCellType.Digsite:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Digsite);
				case GridCellType.Quarry:       return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Quarry);
				case GridCellType.DecidStumps:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_TreeStumps);
				case GridCellType.PineStumps:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_TreeStumps);
				case GridCellType.Ruins:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Ruins);
				case GridCellType.Tavern:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Tavern);
				case GridCellType.Church:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Church);
				case GridCellType.Market:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Market);
				case GridCellType.Blacksmith:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Blacksmith);
				case GridCellType.Slums:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Slums);
				case GridCellType.Houses:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Houses);
				case GridCellType.Mansions:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Mansions);
				case GridCellType.SheepFarm:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_SheepFarm);
				case GridCellType.CattleFarm:   return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_CattleFarm);
				// Military buildings compose a description line followed by bullet lines, each on
				// its own line with no trailing newline.
				case GridCellType.Barracks:		
					string barracksText = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Barracks) + "\n";
					barracksText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Barracks) + "\n";
					barracksText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_Barracks) + "\n";
					barracksText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_Barracks) + "\n";
					barracksText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info4_Barracks);
					return barracksText;
				case GridCellType.ArcheryRange:	
					string archeryText = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_ArcheryRange) + "\n";
					archeryText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_ArcheryRange) + "\n";
					archeryText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_ArcheryRange) + "\n";
					archeryText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_ArcheryRange) + "\n";
					archeryText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info4_ArcheryRange);
					return archeryText;
				case GridCellType.Stables:		
					string stablesText = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Stable) + "\n";
					stablesText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Stable) + "\n";
					stablesText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_Stable) + "\n";
					stablesText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_Stable);
					return stablesText;
				case GridCellType.KnightsQuarters:
					string knightsText = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_KnightsManor) + "\n";
					knightsText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_KnightsManor) + "\n";
					knightsText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_KnightsManor) + "\n";
					knightsText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_KnightsManor);
					return knightsText;
				case GridCellType.Workshop:		
					string workshopText = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Workshop) + "\n";
					workshopText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info1_Workshop) + "\n";
					workshopText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info2_Workshop) + "\n";
					workshopText += "<BULLET> " + LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info3_Workshop);
					return workshopText;
				case GridCellType.Path:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Road);
				case GridCellType.Dam:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Dam);
				case GridCellType.Bridge:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Bridge);
				case GridCellType.Harbour:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Harbour);
				case GridCellType.Fish:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Fish);
				case GridCellType.EnemyTowerBase:return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_IncompleteWatchtower);
				case GridCellType.EnemyTower:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Watchtower);
				case GridCellType.BanditCamp:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_BanditCamp);
				case GridCellType.InvaderCamp:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Invaders);
				case GridCellType.RaiderCamp:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Raiders);
				case GridCellType.Raising:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_RaisingTerrain);
				case GridCellType.Lowering:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_LoweringTerrain);
				case GridCellType.Sand:			return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Sand);
				case GridCellType.Sea:			return string.Empty;
				case GridCellType.NaturalFood:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Deer);
				case GridCellType.NaturalSilver:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_TravelingMerchant);
				case GridCellType.NaturalStone:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Boulders);
				case GridCellType.NaturalWood:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_DeadWood);
				case GridCellType.HuntingBears:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Bears);
				case GridCellType.HuntingBoars:		return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Boar);
				case GridCellType.HuntingWolves:	return LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Info_Wolves);
			}

			return string.Empty;
		}

		/// <summary>
		/// Sheep and cattle have descriptions; any other type looks up LocalizedStringID.None.
		/// </summary>
		string GetMobilesDescriptionText(KingdomsRealm.MobileType mobileType)
		{
			LocalizedStringID stringID = LocalizedStringID.None;
			switch (mobileType)
			{
				case MobileType.Sheep:		stringID = LocalizedStringID.AdvInfoPanel_Info_Sheep; break;
				case MobileType.Cattle:		stringID = LocalizedStringID.AdvInfoPanel_Info_Cattle; break;
			}
			return LanguageManager.GetLocalizedString(stringID);
		}

		/// <summary>
		/// Picks the minimized widget for m_cell: None without a cell or for ruins, HerdSize when
		/// grazers are present, else the first table entry holding the cell type. Hidden fish
		/// always switch to terrain height, and so do water cells with no other pick, because
		/// &amp;&amp; binds before ||.
		/// </summary>
		MinizedInfoType MinimizedInfoType
		{
			get
			{
				MinizedInfoType minType = MinizedInfoType.None;

				if (m_cell != null)
				{
					if (!m_cell.IsRuined)
					{
						if (m_cell.HasGrazers)
						{
							minType = MinizedInfoType.HerdSize;
						}
						else
						{
							foreach (KeyValuePair<MinizedInfoType, HashSet<GridCellType>> kvp in MinimizedInfoTypes)
							{
								if (kvp.Value.Contains(m_cell.CellType))
								{
									minType = kvp.Key;
									break;
								}
							}
						}

						// Hidden fish and unlisted water cells show terrain height
						if (m_cell.IsHiddenFish || minType == MinizedInfoType.None && m_cell.HasWater)
						{
							minType = MinizedInfoType.TerrainHeight;
						}
					}
				}

				return minType;
			}
		}
	}
}
