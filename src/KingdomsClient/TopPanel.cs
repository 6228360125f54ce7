/*
 * Shows the player's five resource amounts and a season wheel at the top of the screen, and
 * animates changes to them each frame. SetResourceAmount stores a new amount in that resource's
 * ResourceItem and stamps a highlight start time when the amount rises. PanelFrameStepUpdate then
 * reads realm state and those stamps to colour the labels, pulse the label of a resource the realm
 * reports as capped, and flash its icon. Icon clicks show a localized message about that resource,
 * and a click on the wheel opens the season change panel.
 */
namespace KingdomsClient
{
	using System.Collections.Generic;


	using UnityEngine;

	/// <summary>
	/// Top panel displays all the resources (gold, wood, stone, food, and silver) that the player has
	/// </summary>
	public class TopPanel : GamePanel
	{
		/// <summary>
		/// Display state of a single resource
		/// </summary>
		private class ResourceItem
		{
			public UILabel Label;
			public int Amount;
			/// <summary>
			/// Stays false until the first SetResourceAmount for this resource, so filling the
			/// label for the first time never triggers a highlight.
			/// </summary>
			public bool PostInitialFlag;

			/// <summary>
			/// Time.realtimeSinceStartup at which the current highlight began; zero means no icon
			/// highlight is running. The capped pulse and the icon flash both measure from this one
			/// stamp.
			/// </summary>
			public float HighlightTime;
            public UISprite Icon;
            /// <summary>
            /// True while the capped pulse runs on the label; set when the realm reports the
            /// resource as capped and cleared once HighlightCappedTotalTime has passed.
            /// </summary>
            public bool ShowingCapped;
		}
		private readonly Dictionary<ResourceType, ResourceItem> m_items = new Dictionary<ResourceType, ResourceItem>();

        private readonly Transform m_seasonsWheel;

        /// <summary>
        /// A capped pulse lasts 2.25 s and each single pulse 0.75 s, so a capped resource's label
        /// pulses three times.
        /// </summary>
        private const float HighlightCappedTotalTime = 2.25f;
        private const float HighlightCappedPulseTime = 0.75f;
        /// <summary>
        /// Icon flash timing in seconds: the flash falls from full to zero over the first 0.5 s,
        /// stays at zero until 1.0 s, then rises again until the highlight ends at 1.5 s.
        /// </summary>
        private const float HighlightAttackTime = 0.5f;
        private const float HighlightHoldTime = 0.5f;
        private const float HighlightDecayTime = 1.0f;
        private const float HighlightTotalTime = 1.5f;

		/// <summary>
		/// Constructs an instance of this class
        /// </summary>
        public TopPanel(PanelManager panelManager) : base( panelManager, GamePanelType.TopPanel )
		{
			// All labels
			var goldLabel = GetLabel( "GoldLabel" );
			var silverLabel = GetLabel( "SilverLabel" );
			var foodLabel = GetLabel( "FoodLabel" );
			var stoneLabel = GetLabel( "StoneLabel" );
			var woodLabel = GetLabel( "WoodLabel" );

            UISprite goldSprite = GetSprite("GoldIcon");
            UISprite silverSprite = GetSprite("SilverIcon");
            UISprite foodSprite = GetSprite("FoodIcon");
            UISprite stoneSprite = GetSprite("StoneIcon");
            UISprite woodSprite = GetSprite("WoodIcon");
            
            // Initialize sort
            this.m_items[ResourceType.Gold] = new ResourceItem() { Amount = 0, HighlightTime = 0, Icon = goldSprite, Label = goldLabel, PostInitialFlag = false };
            this.m_items[ResourceType.Silver] = new ResourceItem() { Amount = 0, HighlightTime = 0, Icon = silverSprite, Label = silverLabel, PostInitialFlag = false };
            this.m_items[ResourceType.Food] = new ResourceItem() { Amount = 0, HighlightTime = 0, Icon = foodSprite, Label = foodLabel, PostInitialFlag = false };
            this.m_items[ResourceType.Stone] = new ResourceItem() { Amount = 0, HighlightTime = 0, Icon = stoneSprite, Label = stoneLabel, PostInitialFlag = false };
            this.m_items[ResourceType.Wood] = new ResourceItem() { Amount = 0, HighlightTime = 0, Icon = woodSprite, Label = woodLabel, PostInitialFlag = false };

            // Callbacks for sprites
            goldSprite.gameObject.GetComponent<UIButtonClick>().OnClicked = OnResourceClicked;
            silverSprite.gameObject.GetComponent<UIButtonClick>().OnClicked = OnResourceClicked;
            foodSprite.gameObject.GetComponent<UIButtonClick>().OnClicked = OnResourceClicked;
            stoneSprite.gameObject.GetComponent<UIButtonClick>().OnClicked = OnResourceClicked;
            woodSprite.gameObject.GetComponent<UIButtonClick>().OnClicked = OnResourceClicked;

            // Capture the season wheel and its click callback
            var seasonButtonTransform = this.Transform.FindIncludingInactive("SeasonsWheel");
            // UpdateSeasonWheel rotates only this Background child, while the click is taken on
            // the parent SeasonsWheel object.
            this.m_seasonsWheel = seasonButtonTransform.transform.FindChild( "Background" );
            seasonButtonTransform.GetComponent<UIButtonClick>().OnClicked = OnSeasonButtonClicked;
		}

		/// <summary>
		/// Updates the top panel
		/// </summary>
        public override void PanelFrameStepUpdate( float deltaTime )
		{
			base.PanelFrameStepUpdate( deltaTime );

            // Update resources
            foreach (var pair in this.m_items)
            {
                var type = pair.Key;
                var item = pair.Value;

                // Check capped
                if( this.ClientRealmState.CappedResources.Contains(type) )
                {
                    if( item.ShowingCapped == false )
                    {
                        item.ShowingCapped = true;
                        item.HighlightTime = Time.realtimeSinceStartup;
                    }

                    this.ClientRealmState.CappedResources.Remove(type);
                }

                // A resource counts as over the threshold only when its last set amount is at
                // least 100000 and the realm treats it as a common resource; such resources get
                // the capped text colour and skip the icon flash below.
                bool isOverTheMinimumSilver = item.Amount >= 100000 && this.ClientRealmState.IsCommonResource(type);

                // Check if over the cap
                var color = isOverTheMinimumSilver ? ClientRealm.RealmUISettings.ResourceTextCappedColor : ClientRealm.RealmUISettings.ResourceTextNormalColor;
                item.Label.color = color;

                // Highlight for capped
                if(item.ShowingCapped)
                {
                    float currentTimeForHighlight = Time.realtimeSinceStartup - item.HighlightTime;

                    // The pulse functions as a sine function truncated to display pulses of PulseTime
                    float pulseValue = (currentTimeForHighlight % HighlightCappedPulseTime) / HighlightCappedPulseTime;
                    item.Icon.overbright = 0;
                    item.Label.overbright = Mathf.Sin(Mathf.PI * pulseValue);
                    if (currentTimeForHighlight >= HighlightCappedTotalTime)
                    {
                        item.ShowingCapped = false;
                        item.HighlightTime = 0;
                        item.Label.overbright = 0;
                    }
                }

                // Only highlight resources below the cap
                if (!isOverTheMinimumSilver)
                {
                    // Scale: 0->1->0.5->0
                    if (pair.Value.HighlightTime > 0)
                    {
                        var currentTimeForHighlight = Time.realtimeSinceStartup - item.HighlightTime;
                        var bonus = 0.0f;
                        
                        // Attack->Hold->Decay
                        if (currentTimeForHighlight > HighlightDecayTime)
                        {
                            bonus = (currentTimeForHighlight - HighlightDecayTime) / HighlightDecayTime;
                        }
                        else if (currentTimeForHighlight <= HighlightAttackTime)
                        {
                            bonus = 1.0f - Mathf.Sin((Mathf.PI * 0.5f) * (currentTimeForHighlight / HighlightAttackTime));
                        }

                        pair.Value.Icon.overbright = bonus;

                        // Reached the end of the highlight
                        if (currentTimeForHighlight >= HighlightTotalTime)
                        {
                            item.HighlightTime = 0;
                        }
                    }
                    else
                    {
                        item.Icon.overbright = 0;
                    }
                }
            }

            // Update the seasons wheel
            UpdateSeasonWheel();
		}

		/// <summary>
		/// Set the amount of a <see cref="ResourceType"/>
		/// </summary>
		public void SetResourceAmount(ResourceType type, int amount)
		{
			var label = this.m_items[type].Label;

			// A rise is flagged only when the label already shows text and the new amount is
			// larger than the stored one; for example 500 then 600 highlights, while 600 then 500
			// does not.
			bool shouldHighlight = !string.IsNullOrEmpty( label.text ) && amount > this.m_items[type].Amount;

			label.text = amount.ToString();
			// White lasts only until the next frame update, which sets the label colour from the
			// threshold check.
			label.color = Color.white;

            if (this.m_items[type].PostInitialFlag && shouldHighlight)
            {
                this.m_items[type].HighlightTime = Time.realtimeSinceStartup;
            }

            this.m_items[type].PostInitialFlag = true;
			this.m_items[type].Amount = amount;
        }

        /// <summary>
        /// Updates the season wheel
        /// </summary>
        private void UpdateSeasonWheel()
        {
            // Update wheel
            var rotation = SeasonRotation(this.ClientRealmState.Season);
            // The wheel turns 90 degrees backwards from the season's base angle as SeasonProgress
            // goes from 0 to 1, so Summer at 0.5 gives 180. Each season ends at the next one's
            // base angle (Summer 225 to Autumn 135, Winter 45 to -45, which is Spring's 315), so
            // the wheel turns smoothly from one season into the next.
            this.m_seasonsWheel.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotation, rotation - 90, this.ClientRealmState.SeasonProgress));
        }

        /// <summary>
        /// Determine the season wheel rotation for a <see cref="SeasonType"/>
        /// </summary>
        private float SeasonRotation(SeasonType season)
        {
            switch( season )
            {
                case SeasonType.Summer:
                    return 225.0f;
                case SeasonType.Autumn:
                    return 135;
                case SeasonType.Winter:
                    return 45.0f;
                case SeasonType.Spring:
                    return 315.0f;
            }

            return 0;
        }

        private void OnResourceClicked(GameObject button)
        {
            int amount = 0;
            LocalizedStringID localisedStringID = LocalizedStringID.None;

            // Silver, food, stone and wood switch to the reached-limit message at 100000 or more,
            // while gold always gets its how-to message; a button with any other name leaves the
            // ID at None and the amount at 0.
            switch (button.name)
            {
                case "GoldIcon":
                    amount = this.ClientRealmState.GetResourceAmount(ResourceType.Gold);
                    localisedStringID = LocalizedStringID.Gold_Message_HowToAcquire;
                    break;
                case "SilverIcon":
                    amount = this.ClientRealmState.GetResourceAmount(ResourceType.Silver);
                    bool reachedSilverLimit = this.ClientRealmState.GetResourceAmount(ResourceType.Silver) >= 100000;
                    localisedStringID = (reachedSilverLimit ? LocalizedStringID.Resource_Message_Reached100kMessage : LocalizedStringID.Silver_Message_HowToAcquire);
                    break;
                case "FoodIcon":
                    amount = this.ClientRealmState.GetResourceAmount(ResourceType.Food);
                    bool reachedFoodLimit = this.ClientRealmState.GetResourceAmount(ResourceType.Food) >= 100000;
                    localisedStringID = reachedFoodLimit ? LocalizedStringID.Resource_Message_Reached100kMessage : LocalizedStringID.Food_Message_HowToAcquire;
                    break;
                case "StoneIcon":
                    amount = this.ClientRealmState.GetResourceAmount(ResourceType.Stone);
                    bool reachedStoneLimit = this.ClientRealmState.GetResourceAmount(ResourceType.Stone) >= 100000;
                    localisedStringID = reachedStoneLimit ? LocalizedStringID.Resource_Message_Reached100kMessage : LocalizedStringID.Stone_Message_HowToAcquire;
                    break;
                case "WoodIcon":
                    amount = this.ClientRealmState.GetResourceAmount(ResourceType.Wood);
                    bool reachedWoodLimit = this.ClientRealmState.GetResourceAmount(ResourceType.Wood) >= 100000;
                    localisedStringID = reachedWoodLimit ? LocalizedStringID.Resource_Message_Reached100kMessage : LocalizedStringID.Wood_Message_HowToAcquire;
                    break;
            }

            this.ClientRealmState.ShowMessage(string.Format(this.LanguageManager.GetLocalizedString(localisedStringID), amount), false, 0f, false);
        }

        private void OnSeasonButtonClicked(GameObject button)
        {
            this.ClientRealmState.UIManager.GamePanelManager.TryShowSeasonChangePanel(this.ClientRealmState.Season);
        }
    }
}
