/*
 * Fills the heroes-of-the-decade tab from the realm state's hero details, both when shown and on
 * each realm deserialization the panel is told of. Refresh writes the remaining time, then fills
 * the matching "HeroN" node for each hero type with its title, top player name and action count.
 * The static title and action tables are indexed by hero type, so each type below Count needs an
 * entry in both.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The records tab of the heroes of the decade: for each hero category ("Hero" + index) its
    /// top player and what they did, and the time left in the decade.
    /// </summary>
    public class HeroesPanel : GamePanel
    {
        private static readonly LocalizedStringID[] CategoryTitles = { LocalizedStringID.Heroes_Header_SaintProtector, LocalizedStringID.Heroes_Header_GreatestDuelist };
        private static readonly LocalizedStringID[] CategoryActions = { LocalizedStringID.Heroes_Header_PledgesMade, LocalizedStringID.Heroes_Header_DuelsWon };

        private readonly UILabel m_timeRemainingLabel;

        public HeroesPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.HeroesPanel)
        {
            SetTitle(LocalizedStringID.Heroes_Title);
            InitialiseLabel("TimeRemainingTitle", LocalizedStringID.Heroes_Header_TimeRemaining);
            m_timeRemainingLabel = GetLabel("TimeRemaining");
            InitialiseButton("Exit", OnExitClicked);
        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);
            Refresh();
        }

        public override void PostRealmDeserialization(int ackID)
        {
            Refresh();
        }

        private void Refresh()
        {
            HeroesCategoriesDetails heroes = ClientRealmState.HeroesCategoriesDetails;
            // With no details yet, the labels keep whatever they last showed.
            if (heroes == null)
            {
                return;
            }

            // Past a day the days are shown as well.
            int hours = heroes.RemainingHoursInDecade;
            // For example, 50 hours reads as 2 days and 2 hours, while 23 hours uses the
            // hours-only string.
            m_timeRemainingLabel.text = hours >= 24
                ? string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_TimeRemaining_With_Days), hours / 24, hours % 24)
                : string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_TimeRemaining_Only_Hours), hours);

            for (var heroType = (HeroType)0; heroType < HeroType.Count; ++heroType)
            {
                Transform category = TransformHelpers.FindIncludingInactive(Transform, "Hero" + (int)heroType);
                InitialiseLabel("CategoryTitle", CategoryTitles[(int)heroType], category);
                HeroDetails hero = heroes.GetHeroCategoryDetails(heroType).TopHeroDetails;
                InitialiseLabel("Name", hero != null ? hero.Name : string.Empty, category);
                // The action line is the localised action, a space and the count. With no top
                // hero, both the name and the action are blank.
                InitialiseLabel("Action", hero != null ? LanguageManager.GetLocalizedString(CategoryActions[(int)heroType]) + " " + hero.ActionCount : string.Empty, category);
            }
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
