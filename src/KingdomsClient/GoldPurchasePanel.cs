/*
 * Runs the gold exchange tab: gold is the only source, and silver, food, stone and wood are the
 * targets, all handed to a ResourceExchangeLayout that does the selecting and exchanging. Each
 * frame step checks the active markets. With none, it shows a message and disables the exchange
 * button; otherwise it passes the layout a rate line built from the market count.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The finances tab that exchanges gold for the other resources at the markets' gold rate.
    /// </summary>
    public class GoldPurchasePanel : GamePanel
    {
        private static readonly ResourceType[] SourceResources = { ResourceType.Gold };

        private static readonly ResourceType[] TargetResources =
        {
            ResourceType.Silver,
            ResourceType.Food,
            ResourceType.Stone,
            ResourceType.Wood
        };

        private readonly ResourceExchangeLayout m_exchangeLayout;

        public GoldPurchasePanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.GoldPurchasePanel)
        {
            m_exchangeLayout = new ResourceExchangeLayout(this, SourceResources, TargetResources, LocalizedStringID.GoldExchange_Header_SelectGoldAmount);
            SetTitle(LocalizedStringID.GoldExchange_Title);
            InitialiseButton("Exit", OnExitClicked);
        }

        public override void Show(bool fade = false)
        {
            // The selection is tried before base.Show, so it is already in place when the manager
            // hears that the panel has started showing.
            m_exchangeLayout.TrySetInitialResourceSelection();
            base.Show(fade);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // The rate tables start at one market: with none there is no rate and no exchange
            // (as the evaluator's exchange needs an active market).
            if (ClientRealmState.ActiveMarkets.Count == 0)
            {
                Transform.FindIncludingInactive("InfoLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Market_Message_NoActiveMarkets);
                Transform.FindIncludingInactive("ExchangeButton").GetComponent<UIButton>().isEnabled = false;
                return;
            }

            // The rate is the first format argument of the Exchange_MarketNumber string and the
            // market count is the second, so 3 markets at a rate of 80 fill that line with 80 and
            // 3.
            int ratePercent = ClientRealmState.MarketCountExchangeRatePercentage(ClientRealmState.ActiveMarkets, ResourceType.Gold, false);
            m_exchangeLayout.FrameStepUpdate("<BULLET> " + string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Exchange_MarketNumber), ratePercent, ClientRealmState.ActiveMarkets.Count));
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
