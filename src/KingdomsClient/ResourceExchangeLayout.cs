/*
 * Runs a resource exchange inside a panel: the player picks a resource to give and one to receive,
 * sets a share of the stock with the slider, and sends the order. The constructor maps each named
 * button to its resource and hooks it to a click handler. The chosen pair lives in SourceResource
 * and the target field. FrameStepUpdate turns the slider into an amount, prices it at the active
 * markets, fills the labels and enables only the buttons whose choice would change something.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// The exchange part of a panel: one button per resource to give ("Source" + resource) and
    /// per resource to receive ("Target" + resource), a slider for the share of the stock to give
    /// ("AmountSlider"), what it brings at the markets' rate, and the "ExchangeButton" that sends
    /// the exchange order.
    /// </summary>
    public class ResourceExchangeLayout
    {
        private readonly GamePanel m_panel;
        private readonly ResourceType[] m_sourceResources;
        private readonly ResourceType[] m_targetResources;
        private readonly Dictionary<GameObject, ResourceType> m_sourceButtons = new Dictionary<GameObject, ResourceType>();
        private readonly Dictionary<GameObject, ResourceType> m_targetButtons = new Dictionary<GameObject, ResourceType>();
        private readonly UISlider m_amountSlider;
        private readonly UILabel m_sourceAmountLabel;
        private readonly UILabel m_targetAmountLabel;
        private readonly UILabel m_infoLabel;
        private readonly UIButton m_exchangeButton;

        private ResourceType m_targetResource;
        /// <summary>
        /// The amount to give, recomputed from the slider in each FrameStepUpdate and sent
        /// unchanged by the exchange click.
        /// </summary>
        private int m_amount;

        public ResourceExchangeLayout(GamePanel panel, ResourceType[] sourceResources, ResourceType[] targetResources, LocalizedStringID headerID)
        {
            m_panel = panel;
            m_sourceResources = sourceResources;
            m_targetResources = targetResources;
            // Both arrays must hold at least one resource, and the first source and target may be
            // the same until a source is selected.
            SourceResource = sourceResources[0];
            m_targetResource = targetResources[0];

            Transform root = panel.Transform;
            foreach (ResourceType resource in sourceResources)
            {
                // Each resource needs a child named "Source" plus the resource; the same resource
                // listed twice finds the same button, and the dictionary Add then throws.
                Transform button = root.FindIncludingInactive("Source" + resource);
                button.GetComponent<UIButtonClick>().OnClicked = OnSourceClicked;
                m_sourceButtons.Add(button.gameObject, resource);
            }
            foreach (ResourceType resource in targetResources)
            {
                Transform button = root.FindIncludingInactive("Target" + resource);
                button.GetComponent<UIButtonClick>().OnClicked = OnTargetClicked;
                m_targetButtons.Add(button.gameObject, resource);
            }

            root.FindIncludingInactive("HeaderLabel").GetComponent<UILabel>().text = Client.Instance.LanguageManager.GetLocalizedString(headerID);
            m_amountSlider = root.FindIncludingInactive("AmountSlider").GetComponent<UISlider>();
            m_sourceAmountLabel = root.FindIncludingInactive("SourceAmountLabel").GetComponent<UILabel>();
            m_targetAmountLabel = root.FindIncludingInactive("TargetAmountLabel").GetComponent<UILabel>();
            m_infoLabel = root.FindIncludingInactive("InfoLabel").GetComponent<UILabel>();
            Transform exchangeButton = root.FindIncludingInactive("ExchangeButton");
            exchangeButton.GetComponent<UIButtonClick>().OnClicked = OnExchangeClicked;
            m_exchangeButton = exchangeButton.GetComponent<UIButton>();
        }

        public ResourceType SourceResource { get; private set; }

        /// <summary>
        /// Picks the first resource to give that the player has, and the first other resource to
        /// receive; false when the player has none of them.
        /// </summary>
        public bool TrySetInitialResourceSelection()
        {
            // The slider is reset first, so no leftover share applies to the newly chosen source.
            m_amountSlider.value = 0.0f;
            foreach (ResourceType resource in m_sourceResources)
            {
                if (m_panel.ClientRealmState.GetResourceAmount(resource) > 0)
                {
                    SelectSource(resource);
                    return true;
                }
            }

            // With no stock of any source resource, the first one is still selected and the caller
            // learns of it from the false result.
            SelectSource(m_sourceResources[0]);
            return false;
        }

        public void FrameStepUpdate(string infoText)
        {
            ClientRealmState realmState = m_panel.ClientRealmState;
            m_infoLabel.text = infoText;

            // The slider gives the share of the current stock, e.g. 0.5 of 300 wood is 150.
            m_amount = (int)(m_amountSlider.value * realmState.GetResourceAmount(SourceResource));
            // The cast truncates, so a small share of a small stock can come to nothing (0.05 of
            // 10 is 0); the received amount is priced at the active markets.
            int received = realmState.CalculateResourceExchangeAmount(realmState.ActiveMarkets, SourceResource, m_amount, true);
            m_sourceAmountLabel.text = m_amount + " " + IconTypeInfo.GetResourceEmoticon(SourceResource);
            m_targetAmountLabel.text = received + " " + IconTypeInfo.GetResourceEmoticon(m_targetResource);

            // An exchange needs something given, something received, and two different resources.
            m_exchangeButton.isEnabled = m_amount > 0 && received > 0 && SourceResource != m_targetResource;

            foreach (var button in m_sourceButtons)
            {
                // The chosen source's button is disabled to mark it, and the others stay
                // clickable.
                button.Key.GetComponent<UIButton>().isEnabled = button.Value != SourceResource;
            }
            foreach (var button in m_targetButtons)
            {
                // A target that equals the source or is already chosen is disabled, which keeps
                // the two choices apart.
                button.Key.GetComponent<UIButton>().isEnabled = button.Value != SourceResource && button.Value != m_targetResource;
            }
        }

        /// <summary>
        /// The resource received cannot be the one given, so it moves to the first other one.
        /// </summary>
        private void SelectSource(ResourceType resource)
        {
            SourceResource = resource;
            if (m_targetResource == resource)
            {
                // If every target equals the new source, the target is left unchanged and still
                // equal to it, so the exchange button stays disabled.
                foreach (ResourceType target in m_targetResources)
                {
                    if (target != resource)
                    {
                        m_targetResource = target;
                        break;
                    }
                }
            }
        }

        private void OnSourceClicked(GameObject button)
        {
            SelectSource(m_sourceButtons[button]);
            // A new source has a different stock, so the share starts again from zero.
            m_amountSlider.value = 0.0f;
        }

        private void OnTargetClicked(GameObject button)
        {
            m_targetResource = m_targetButtons[button];
        }

        private void OnExchangeClicked(GameObject button)
        {
            // Sends the amount worked out at the last FrameStepUpdate, then resets the slider so
            // the same share is not offered again straight away.
            m_panel.ClientRealmState.IssueCurrencyExchange(SourceResource, m_targetResource, m_amount);
            m_amountSlider.value = 0.0f;
        }
    }
}
