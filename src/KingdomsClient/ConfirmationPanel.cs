/*
 * A shared yes/no dialog for disbanding a unit or destroying a crafting item. The constructor
 * finds two alternative content sections, one for a unit with name, rank and portrait and one for
 * equipment with name and icon, plus the text labels and buttons. Each Setup overload shows one
 * section and hides the other, copies the title, message and button text from its initialiser, and
 * attaches the initialiser's accept and cancel callbacks to the buttons. Crafting items of the
 * military-unit type go through the unit layout; other items use the equipment layout.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ConfirmationPanel : GamePanel
    {
        /// <summary>
        /// Groups the unit section's root and widgets so they can be shown, hidden and filled
        /// together.
        /// </summary>
        private class UnitSection
        {
            public Transform Transform;
            public UILabel NameLabel;
            public UILabel RankLabel;
            public UISprite PortraitSprite;
        }

        /// <summary>
        /// Same grouping for the equipment section, which replaces the unit section for non-unit
        /// crafting items.
        /// </summary>
        private class EquipmentSection
        {
            public Transform Transform;
            public UILabel NameLabel;
            public UISprite IconSprite;
        }

        private readonly UnitSection m_unitSection;
        private readonly EquipmentSection m_equipmentSection;

        private readonly UILabel m_titleLabel;
        private readonly UILabel m_messageLabel;
        private readonly UILabel m_confirmButtonLabel;

        private readonly Transform m_confirmTransform;
        private readonly Transform m_cancelTransform;

        public ConfirmationPanel(PanelManager panelManager) : base(panelManager, GamePanelType.ConfirmationPanel)
        {
            m_titleLabel = GetTitleLabel();
            m_messageLabel = TransformHelpers.FindIncludingInactive(Transform, "Message").GetComponent<UILabel>();

            m_unitSection = new UnitSection
            {
                Transform = TransformHelpers.FindIncludingInactive(Transform, "Unit"),
                NameLabel = TransformHelpers.FindIncludingInactive(Transform, "UnitNameLabel").GetComponent<UILabel>(),
                PortraitSprite = TransformHelpers.FindIncludingInactive(Transform, "UnitSprite").GetComponent<UISprite>(),
                RankLabel = TransformHelpers.FindIncludingInactive(Transform, "UnitRankLabel").GetComponent<UILabel>()
            };

            m_equipmentSection = new EquipmentSection
            {
                Transform = TransformHelpers.FindIncludingInactive(Transform, "Equipment"),
                NameLabel = TransformHelpers.FindIncludingInactive(Transform, "EquipmentLabel").GetComponent<UILabel>(),
                IconSprite = TransformHelpers.FindIncludingInactive(Transform, "IconSprite").GetComponent<UISprite>(),
            };

            var buttonsSection = TransformHelpers.FindIncludingInactive(Transform, "Buttons");
            m_cancelTransform = TransformHelpers.FindIncludingInactive(buttonsSection, "Cancel");
            m_confirmTransform = TransformHelpers.FindIncludingInactive(buttonsSection, "Confirm");
            m_confirmButtonLabel = TransformHelpers.FindIncludingInactive(m_confirmTransform, "Label").GetComponent<UILabel>();
        }

        public void Setup(ConfirmDisbandUnitPanelInitialiser initialiser)
        {
            SetupUnitConfirmationPanel(initialiser.Title, initialiser.Message, initialiser.ButtonText, initialiser.UnitType, initialiser.UnitRank, initialiser.OnAccept, initialiser.OnCancel);
        }

        public void Setup(ConfirmDestroyCraftingItemPanelInitialiser initialiser)
        {
            if (initialiser.CraftingItem.Type == CraftingItemType.MilitaryUnit)
            {
                // A military-unit item's ItemIndex is cast to UnitType, and -1 is given as the
                // rank.
                SetupUnitConfirmationPanel(initialiser.Title, initialiser.Message, initialiser.ButtonText, (UnitType)initialiser.CraftingItem.ItemIndex, -1, initialiser.OnAccept, initialiser.OnCancel);
            }
            else
            {
                NGUITools.SetActive(m_unitSection.Transform.gameObject, false);
                NGUITools.SetActive(m_equipmentSection.Transform.gameObject, true);

                m_titleLabel.text = initialiser.Title;
                m_messageLabel.text = initialiser.Message;
                m_confirmButtonLabel.text = initialiser.ButtonText;

                // The name comes from the item's type and index rather than from the initialiser's
                // text.
                m_equipmentSection.NameLabel.text = LanguageManager.GetLocalizedString(KingdomsRealm.CraftingItem.GetNameID(initialiser.CraftingItem.Type, initialiser.CraftingItem.ItemIndex));

                // Crafting types not listed below leave spriteName null, and that null is assigned
                // to the icon.
                string spriteName = null;
                switch (initialiser.CraftingItem.Type)
                {
                    case CraftingItemType.Troopsequipments:
                        spriteName = EquipmentItemTypeInfo.GetEquipmentSpriteName(KingdomsRealm.CraftingItem.GetEquipmentType(initialiser.CraftingItem.ItemIndex));
                        break;
                    case CraftingItemType.Medals:
                        spriteName = EquipmentItemTypeInfo.GetEquipmentItemSpriteName(KingdomsRealm.CraftingItem.GetMedalType(initialiser.CraftingItem.ItemIndex));
                        break;
                    case CraftingItemType.BattleConsumable:
                        // Every battle consumable uses the same bracelet sprite, whatever its
                        // index.
                        spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName();
                        break;
                    default:
                        break;
                }
                m_equipmentSection.IconSprite.spriteName = spriteName;

                // Set button events
                m_confirmTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = initialiser.OnAccept;
                // Callbacks are reassigned on every Setup, replacing those from the previous use
                // of this shared panel.
                m_cancelTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = initialiser.OnCancel;

                // Refreshes straight away so the filled panel is laid out before the next frame.
                PanelFrameStepUpdate(0.0f);
            }
        }

        /// <summary>
        /// Shared by the disband path and by crafting items that are military units; it shows the
        /// unit section first, then hides it again when the unit type is None.
        /// </summary>
        private void SetupUnitConfirmationPanel(string title, string message, string buttonText, UnitType unitType, int unitRank, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
        {
            NGUITools.SetActive(m_unitSection.Transform.gameObject, true);
            NGUITools.SetActive(m_equipmentSection.Transform.gameObject, false);

            m_titleLabel.text = title;
            m_messageLabel.text = message;
            m_confirmButtonLabel.text = buttonText;

            // Without a unit type (workers) there is no name, rank or portrait, so the unit section is hidden and only
            // the text remains.
            if (unitType != UnitType.None)
            {
                m_unitSection.NameLabel.text = ClientRealmState.GetUnitNameString(unitType);
                // The <Star> tag is passed as the rank symbol; on the crafting-item path unitRank
                // is -1.
                m_unitSection.RankLabel.text = UIArmyLayout.GetRankString(unitRank, "<Star>");
                m_unitSection.PortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType);
            }
            else
            {
                NGUITools.SetActive(m_unitSection.Transform.gameObject, false);
            }

            // Set button events
            m_confirmTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = onAccept;
            // Both buttons get new handlers on each call, including when no unit is shown.
            m_cancelTransform.gameObject.GetComponent<UIButtonClick>().OnClicked = onCancel;

            PanelFrameStepUpdate(0.0f);
        }
    }
}
