/*
 * Drives the market exchange screen. The constructor hands the four tradeable resources, as both
 * source and target lists, to a ResourceExchangeLayout, fills the static header labels with
 * localised text and wires the exit button. Setup picks an initial resource selection and then
 * runs one update straight away. After that, the layout receives a freshly built info string every
 * frame. After each realm update the panel closes itself once no active markets remain.
 */
namespace KingdomsClient
{
    using System.Collections.Generic;
    using UnityEngine;
    using KingdomsRealm;

    public class MarketExchangePanel : GamePanel
    {
        /// <summary>
        /// Resources the player may give. The layout receives this and TargetResources as separate
        /// lists even though their contents are the same.
        /// </summary>
        private static readonly ResourceType[] SourceResources =
        {
            ResourceType.Silver,
            ResourceType.Food,
            ResourceType.Stone,
            ResourceType.Wood
        };

        private static readonly ResourceType[] TargetResources =
        {
            ResourceType.Silver,
            ResourceType.Food,
            ResourceType.Stone,
            ResourceType.Wood
        };

        private readonly ResourceExchangeLayout m_exchangeLayout;
        
        public MarketExchangePanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.MarketExchangePanel)
        {
            m_exchangeLayout = new ResourceExchangeLayout(this, SourceResources, TargetResources, LocalizedStringID.Market_Header_ChooseExchange);
            Transform.FindIncludingInactive("HeaderTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Market_Title_Exchange);
            Transform.FindIncludingInactive("InfoTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Market_Header_SelectAmount);
            Transform.FindIncludingInactive("ExchangeButtonLabel").GetComponent<UILabel>().text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Exchange_ConfirmExchange);

            InitialiseButton("ExitButton", OnExitClicked);
        }

        public override void PostRealmDeserialization(int ackID)
        {
            // Close the panel down if there are no active markets remaining (can occur if the panel was open during a market overthrow)
            if (ClientRealmState.ActiveMarkets.Count <= 0)
            {
                GamePanelManager.HideCurrentPanel();
            }
        }

        public void Setup(ClientMarketStructure market)
        {
            m_exchangeLayout.TrySetInitialResourceSelection();
            // Passing zero runs the normal per-frame refresh at once, so the info text matches the
            // new selection before the next frame arrives.
            PanelFrameStepUpdate(0);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            if (m_exchangeLayout == null)
            {
                return;
            }
            m_exchangeLayout.FrameStepUpdate(DynamicInfoText);
        }

        /// <summary>
        /// Rebuilt on every call from the current realm state. The first bullet gives the
        /// market-count exchange rate percentage and the number of active markets, with its wording
        /// chosen by whether the source is Gold. A second bullet for the skilled-worker bonus is
        /// appended only when that bonus is above zero. For example, 3 active markets with a 0
        /// percent bonus yield a single bullet line.
        /// </summary>
        string DynamicInfoText
        {
            get
            {
                List<GridCell> activeMarkets = ClientRealmState.ActiveMarkets;
                bool isGold = m_exchangeLayout.SourceResource == ResourceType.Gold;
                int skilledWorkersCount = ClientRealmState.GlobalMarketsSkilledWorkerCount(activeMarkets);
                int playerMarketCountPercent = ClientRealmState.MarketCountExchangeRatePercentage(activeMarkets, m_exchangeLayout.SourceResource, false);
                string dynamicInfoText = "<BULLET> " + string.Format(LanguageManager.GetLocalizedString(isGold ? LocalizedStringID.Exchange_MarketNumber : LocalizedStringID.Exchange_MarketNumber_SoftCurrency), playerMarketCountPercent, activeMarkets.Count);

                int fullSkilledWorkersBonusPercent = ClientRealmState.MarketExchangeFullSkilledWorkersBonusPercent(activeMarkets);
                if (fullSkilledWorkersBonusPercent > 0)
                {
                    dynamicInfoText += "\n<BULLET> " + string.Format(Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Exchange_SkilledWorkers), fullSkilledWorkersBonusPercent, skilledWorkersCount);
                }

                return dynamicInfoText;
            }
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    } // End of MarketExchangePanel class scope
} // End of namespace
