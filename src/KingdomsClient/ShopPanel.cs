/*
 * Shows the gold shop. On each Show it takes the realm's current shop and rebuilds one ShopItem
 * per item transform named after a ShopItemType value, leaving out either the starter pack or the
 * first gold pack. Each ShopItem fills in its name, cost and gold amount once, and its buy button
 * goes through BuyShopItem, which starts a transaction only when the shop is ready. Every frame
 * the panel switches between the item grid, an unavailable or processing label and a spinning wait
 * icon, based on the shop's flags.
 */
using KingdomsRealm;

namespace KingdomsClient
{
	public class ShopPanel : GamePanel
	{
		/// <summary>
		/// One shop row, bound to the transform named after its item type. Name, cost and gold
		/// amount are written once at construction; only the bonus sticker changes afterwards.
		/// </summary>
		private class ShopItem
		{
			private readonly ClientShop m_shop;
			private readonly ShopItemType m_itemType;
			private readonly ShopPanel m_parentPanel;
			private readonly UnityEngine.Transform m_transform;
			private readonly UILabel m_costLabel;

			public ShopItem(ShopPanel parentPanel, ShopItemType itemType, ClientShop shop)
			{
				m_shop = shop;
				m_itemType = itemType;
				m_parentPanel = parentPanel;
				m_transform = TransformHelpers.FindIncludingInactive(parentPanel.Transform, itemType.ToString());

				TransformHelpers.FindIncludingInactive(m_transform, "Name").GetComponent<UILabel>().text = parentPanel.LanguageManager.GetLocalizedString("Shop_Item_" + itemType);

				TransformHelpers
					.FindIncludingInactive(m_transform, "CostButton")
					.GetComponent<UIButtonClick>()
					.OnClicked = OnBuyClicked;

				var costText = m_shop.GetItemCostString(parentPanel.ClientRealmState, itemType);
				m_costLabel = TransformHelpers.FindIncludingInactive(m_transform, "Cost").GetComponent<UILabel>();
				m_costLabel.text = costText;

				// The starter pack never shows the bonus sticker at construction; rows without a
				// bonus_sticker child are skipped.
				var showBonus = (itemType != ShopItemType.StarterPack && m_shop.BonusPurchaseAvailable);
				var bonusTransform = TransformHelpers.FindIncludingInactive(m_transform, "bonus_sticker");
				if (bonusTransform != null) {
					NGUITools.SetActive(bonusTransform.gameObject, showBonus);
				}

				// Packages are indexed by the item type's integer value, and the label shows gold
				// plus bonus: 500 gold with a bonus of 100 reads "600".
				var package = parentPanel.ClientRealmState.BattleSystemSettings.ShopPackages[(int) itemType];
				var goldAmount = package.GoldAmount + m_shop.BonusAmount(itemType, package.GoldAmount);
				TransformHelpers.FindIncludingInactive(m_transform, "Value").GetComponent<UILabel>().text = goldAmount.ToString();
			}

			public void FrameStepUpdate()
			{
				var bonusTransform = TransformHelpers.FindIncludingInactive(m_transform, "bonus_sticker");
				if (bonusTransform != null) {
					NGUITools.SetActive(bonusTransform.gameObject, m_shop.BonusPurchaseAvailable);
				}
			}

			private void OnBuyClicked(UnityEngine.GameObject button)
			{
				var itemName = m_parentPanel.LanguageManager.GetLocalizedString("Shop_Item_" + m_itemType);
				m_parentPanel.BuyShopItem(m_itemType, itemName);
			}
		}

		/// <summary>
		/// Null until the first Show, which PanelFrameStepUpdate relies on having run.
		/// </summary>
		private ClientShop m_shop;

		private readonly UIGrid m_itemGrid;
		private readonly UIButton m_exitButton;
		private readonly UISprite m_waitingIcon;
		private readonly UnityEngine.Transform m_unavailableLabel;

		private readonly System.Collections.Generic.List<ShopItem> m_shopItems = new System.Collections.Generic.List<ShopItem>();

		public ShopPanel(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.ShopPanel)
		{
			SetTitle(LocalizedStringID.Shop_Title);
			m_exitButton = InitialiseButton("Exit", OnExitClicked);
			m_waitingIcon = GetSprite("WaitingIcon");

			m_unavailableLabel = TransformHelpers.FindIncludingInactive(Transform, "UnavailableLabel");

			m_itemGrid = TransformHelpers.FindIncludingInactive(Transform, "Grid").GetComponent<UIGrid>();
		}

		/// <summary>
		/// While no transaction result is recorded, the user has to close the panel themselves.
		/// </summary>
		public override bool UserMustClose { get { return ClientRealmState.LastShopTransactionResult == null; } }

		public override void Show(bool fade = false)
		{
			m_shop = ClientRealmState.ClientRealm.Shop;

			base.Show(fade);
			CreatePurchasableItems();
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			var shopAvailable = m_shop.Available;

			NGUITools.SetActive(m_itemGrid.gameObject, shopAvailable && !m_shop.Busy && !m_shop.ShowBusyIcon);
			var showUnavailable = !shopAvailable || m_shop.Busy;
			NGUITools.SetActive(m_unavailableLabel.gameObject, showUnavailable);
			if (showUnavailable) {
				// When the shop is both unavailable and busy, the unavailable message wins.
				m_unavailableLabel.GetComponent<UILabel>().text = !shopAvailable ? "SHOP NOT AVAILABLE AT THIS TIME" : "PROCESSING TRANSACTION";
			}

			NGUITools.SetActive(m_waitingIcon.gameObject, m_shop.ShowBusyIcon);
			NGUITools.SetActive(m_exitButton.gameObject, !m_shop.ShowBusyIcon);
			
			if (m_shop.ShowBusyIcon) {
				// -180 degrees per second about z gives one full turn every two seconds.
				m_waitingIcon.transform.Rotate(0, 0, -180.0f * deltaTime);
			}

			foreach (var item in m_shopItems) {
				item.FrameStepUpdate();
			}

			m_itemGrid.Reposition();
		}

		private void CreatePurchasableItems()
		{
			// Rows are rebuilt on every Show so cost and bonus texts are current; each new row
			// binds its buy button again.
			m_shopItems.Clear();
			var noStarterPack = !m_shop.HasPurchasedStarterPack;

			for (var shopItemType = ShopItemType.StarterPack; shopItemType < ShopItemType.Count; ++shopItemType) {
				// Before the starter pack is bought, it is shown and GoldPack0 is hidden;
				// afterwards the starter pack is hidden and GoldPack0 is shown.
				if ((shopItemType == ShopItemType.StarterPack && !noStarterPack) || (noStarterPack && shopItemType == ShopItemType.GoldPack0)) {
					NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, shopItemType.ToString()).gameObject, false);
					continue;
				}
				else {
					m_shopItems.Add(new ShopItem(this, shopItemType, m_shop));
					NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, shopItemType.ToString()).gameObject, true);
				}
			}

			m_itemGrid.Reposition();
		}

		private void OnExitClicked(UnityEngine.GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
		}

		private void BuyShopItem(ShopItemType itemType, string itemName)
		{
			// Clicks while the shop is not Ready are dropped without feedback.
			if (!m_shop.Ready) {
				return;
			}

			m_shop.StartTransaction(itemType, itemName);
		}
	}
}
