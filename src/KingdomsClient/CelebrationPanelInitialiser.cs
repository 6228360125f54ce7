/*
 * Stores the arguments for one celebration panel at construction and hands them over later. Each
 * constructor records a SetupType tag and only the fields its kind needs. Initialise switches on
 * that tag and passes those fields to the matching CelebrationPanel.Setup overload. Fields the
 * chosen kind does not set keep their defaults and are not read. Initialise returns true for every
 * kind.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// One constructor per kind of celebration; Initialise calls the CelebrationPanel.Setup
    /// overload that matches the constructor used.
    /// </summary>
    public class CelebrationPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// One value per constructor, and it picks the Setup overload.
        /// </summary>
        private enum SetupType
        {
            Quest,
            Celebration,
            Purchase,
            Gift,
            GatedContent,
            Master
        }

        /// <summary>
        /// Set only in constructors. Amount serves Celebration and Purchase, and the celebration
        /// type serves Celebration, Purchase and Gift.
        /// </summary>
        private readonly SetupType m_setupType;
        private readonly CelebrationType m_celebrationType;
        private readonly int m_amount;
        private readonly ClientGridCell m_cellPickup;
        private readonly ShopItemType m_purchaseType;
        private readonly Gift m_gift;
        private readonly GatedContentType m_contentType;
        private readonly MasterType m_masterType;
        private readonly string m_questNameLabel;
        private readonly QuestReward[] m_questRewards;

        public CelebrationPanelInitialiser(string questNameLabel, QuestReward[] questRewards)
        {
            m_setupType = SetupType.Quest;
            m_questNameLabel = questNameLabel;
            m_questRewards = questRewards;
        }

        public CelebrationPanelInitialiser(CelebrationType celebrationType, int amount, ClientGridCell cellPickup)
        {
            m_setupType = SetupType.Celebration;
            m_celebrationType = celebrationType;
            m_amount = amount;
            m_cellPickup = cellPickup;
        }

        /// <summary>
        /// A purchase celebrates the amount and the item the transaction brought.
        /// </summary>
        public CelebrationPanelInitialiser(CelebrationType celebrationType, ShopTransactionResult result)
        {
            m_setupType = SetupType.Purchase;
            m_celebrationType = celebrationType;
            // Only Amount and ItemType are copied, and the result object itself is not kept.
            m_amount = result.Amount;
            m_purchaseType = result.ItemType;
        }

        public CelebrationPanelInitialiser(CelebrationType celebrationType, Gift gift)
        {
            m_setupType = SetupType.Gift;
            m_celebrationType = celebrationType;
            m_gift = gift;
        }

        public CelebrationPanelInitialiser(GatedContentType contentType)
        {
            m_setupType = SetupType.GatedContent;
            m_contentType = contentType;
        }

        public CelebrationPanelInitialiser(MasterType masterType)
        {
            m_setupType = SetupType.Master;
            m_masterType = masterType;
        }

        public override bool Initialise(GamePanel panel)
        {
            // The panel must be a CelebrationPanel. Otherwise the cast gives null and the Setup
            // call throws a NullReferenceException.
            var celebrationPanel = panel as CelebrationPanel;
            switch (m_setupType)
            {
                case SetupType.Quest:
                    celebrationPanel.Setup(m_questNameLabel, m_questRewards);
                    break;
                case SetupType.Celebration:
                    celebrationPanel.Setup(m_celebrationType, m_amount, m_cellPickup);
                    break;
                case SetupType.Purchase:
                    // Celebration and Purchase both pass a type and an amount. The third argument,
                    // a pickup cell or a shop item type, selects the overload.
                    celebrationPanel.Setup(m_celebrationType, m_amount, m_purchaseType);
                    break;
                case SetupType.Gift:
                    celebrationPanel.Setup(m_celebrationType, m_gift);
                    break;
                case SetupType.GatedContent:
                    celebrationPanel.Setup(m_contentType);
                    break;
                case SetupType.Master:
                    celebrationPanel.Setup(m_masterType);
                    break;
            }
            // Returned whichever kind was set up.
            return true;
        }
    }
}
