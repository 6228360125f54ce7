/*
 * Each class here stores its constructor arguments in readonly fields and hands them to one
 * specific panel when Initialise is called. Initialise casts the given GamePanel with "as" to the
 * panel type it expects and passes the stored values to that panel's Setup, then returns true. If
 * the panel is of another type the cast yields null and the Setup call throws a
 * NullReferenceException, so each initialiser must be paired with its matching panel. Because the
 * fields are readonly, calling Initialise again passes the same values again.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class EnemyInvaderPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Cell of the invading enemy, passed to EnemyInvaderPanel.Setup unchanged.
        /// </summary>
        private readonly KingdomsRealm.GridCell m_invaderCell;

        public EnemyInvaderPanelInitialiser(KingdomsRealm.GridCell invaderCell)
        {
            m_invaderCell = invaderCell;
        }

        /// <summary>
        /// Returns true on every call; a mismatched panel throws rather than returning false.
        /// </summary>
        public override bool Initialise(GamePanel panel)
        {
            (panel as EnemyInvaderPanel).Setup(m_invaderCell);
            return true;
        }
    }

    public class MarketExchangePanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Market the exchange panel is set up for; it is passed through as-is without a null
        /// check.
        /// </summary>
        private readonly ClientMarketStructure m_market;

        public MarketExchangePanelInitialiser(ClientMarketStructure market)
        {
            m_market = market;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as MarketExchangePanel).Setup(m_market);
            return true;
        }
    }

    public class ChurchPledgePanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Church the pledge panel works with, given to ChurchPledgePanel.Setup.
        /// </summary>
        private readonly ClientChurchStructure m_church;

        public ChurchPledgePanelInitialiser(ClientChurchStructure church)
        {
            m_church = church;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as ChurchPledgePanel).Setup(m_church);
            return true;
        }
    }

    public class CraftingMenuPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Cell of the crafting building, handed to the crafting menu panel.
        /// </summary>
        private readonly KingdomsRealm.GridCell m_cell;

        public CraftingMenuPanelInitialiser(KingdomsRealm.GridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as CraftingMenuPanel).Setup(m_cell);
            return true;
        }
    }

    public class CraftingItemPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Five values are captured, and Setup receives them in the constructor's parameter order
        /// rather than the order the fields are declared in.
        /// </summary>
        private readonly KingdomsRealm.GridCell m_cell;
        private readonly MilitaryConfig.Unit m_unit;
        private readonly CraftingItemType m_itemType;
        /// <summary>
        /// Passed to Setup without a range check, so any bounds rule is left to CraftingItemPanel.
        /// </summary>
        private readonly int m_itemIndex;
        private readonly KingdomsRealm.GridCell m_selectUnitCell;

        
        /// <summary>
        /// The unit argument comes fourth here and also fourth in the Setup call. Keep the two
        /// orders matched if either one changes.
        /// </summary>
        public CraftingItemPanelInitialiser(KingdomsRealm.GridCell cell, CraftingItemType itemType, int itemIndex, MilitaryConfig.Unit unit, KingdomsRealm.GridCell selectUnitCell)
        {
            m_cell = cell;
            m_unit = unit;
            m_itemType = itemType;
            m_itemIndex = itemIndex;
            m_selectUnitCell = selectUnitCell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as CraftingItemPanel).Setup(m_cell, m_itemType, m_itemIndex, m_unit, m_selectUnitCell);
            return true;
        }
    }

    /// <summary>
    /// The result, failed, equipment-result and sell initialisers below all store a single cell and
    /// differ only in the panel type they cast to.
    /// </summary>
    public class CraftingResultPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_cell;

        public CraftingResultPanelInitialiser(KingdomsRealm.GridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as CraftingResultPanel).Setup(m_cell);
            return true;
        }
    }

    public class CraftingFailedPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_cell;

        public CraftingFailedPanelInitialiser(KingdomsRealm.GridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as CraftingFailedPanel).Setup(m_cell);
            return true;
        }
    }

    /// <summary>
    /// Takes the same cell-only shape as CraftingResultPanelInitialiser but targets
    /// EquipmentCraftingResultPanel.
    /// </summary>
    public class EquipmentCraftingResultPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_cell;

        public EquipmentCraftingResultPanelInitialiser(KingdomsRealm.GridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as EquipmentCraftingResultPanel).Setup(m_cell);
            return true;
        }
    }

    public class SellCraftingItemPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_cell;

        public SellCraftingItemPanelInitialiser(KingdomsRealm.GridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as SellCraftingItemPanel).Setup(m_cell);
            return true;
        }
    }

    public class UnitCustomizationPanelInitialiser : GamePanelInitialiser
    {
        private readonly MilitaryConfig.Unit m_unit;
        /// <summary>
        /// Forwarded as Setup's second argument. This initialiser does not act on it.
        /// </summary>
        private readonly bool m_returnToArmySetupScreen;

        public UnitCustomizationPanelInitialiser(MilitaryConfig.Unit unit, bool returnToArmySetupScreen)
        {
            m_unit = unit;
            m_returnToArmySetupScreen = returnToArmySetupScreen;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as UnitCustomizationPanel).Setup(m_unit, m_returnToArmySetupScreen);
            return true;
        }
    }

    /// <summary>
    /// The mission, quest and duel initialisers each store only the returnToBattlegrounds flag and
    /// differ just in the panel type.
    /// </summary>
    public class MissionsBattlePanelInitialiser : GamePanelInitialiser
    {
        private readonly bool m_returnToBattlegrounds;

        public MissionsBattlePanelInitialiser(bool returnToBattlegrounds)
        {
            m_returnToBattlegrounds = returnToBattlegrounds;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as MissionsBattlePanel).Setup(m_returnToBattlegrounds);
            return true;
        }
    }

    public class QuestBattlePanelInitialiser : GamePanelInitialiser
    {
        private readonly bool m_returnToBattlegrounds;
        public QuestBattlePanelInitialiser(bool returnToBattlegrounds)
        {
            m_returnToBattlegrounds = returnToBattlegrounds;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as QuestBattlePanel).Setup(m_returnToBattlegrounds);
            return true;
        }
    }

    public class DuelBattlePanelInitialiser : GamePanelInitialiser
    {
        private readonly bool m_returnToBattlegrounds;

        public DuelBattlePanelInitialiser(bool returnToBattlegrounds)
        {
            m_returnToBattlegrounds = returnToBattlegrounds;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as DuelBattlePanel).Setup(m_returnToBattlegrounds);
            return true;
        }
    }

    public class ChurchPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Cell holding the church, passed to ChurchPanel.Setup. This is separate from
        /// ChurchPledgePanelInitialiser, which takes a church structure instead.
        /// </summary>
        private readonly KingdomsRealm.GridCell m_churchCell;

        public ChurchPanelInitialiser(KingdomsRealm.GridCell churchCell)
        {
            m_churchCell = churchCell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as ChurchPanel).Setup(m_churchCell);
            return true;
        }
    }

    /// <summary>
    /// Carries no state. Initialise only calls the parameterless Setup on a BattleTypePanel.
    /// </summary>
    public class BattleTypePanelInitialiser : GamePanelInitialiser
    {
        public BattleTypePanelInitialiser()
        {

        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as BattleTypePanel).Setup();
            return true;
        }
    }
    
    public class GameMenuPanelInitialiser : GamePanelInitialiser
    {
        private readonly bool m_canRegister;

        public GameMenuPanelInitialiser(bool canRegister)
        {
            m_canRegister = canRegister;
        }

        /// <summary>
        /// The second Setup argument is always the literal true. Only the register flag varies
        /// between instances.
        /// </summary>
        public override bool Initialise(GamePanel panel)
        {
            (panel as GameMenuPanel).Setup(m_canRegister, true);
            return true;
        }
    }

    /// <summary>
    /// Two constructors fill either the translated string or the localised ID, and Initialise picks
    /// the Setup overload to match.
    /// </summary>
    public class WarningPanelInitialiser : GamePanelInitialiser
    {
        private readonly LocalizedStringID m_message;
        private readonly LocalizedStringID m_text;
        /// <summary>
        /// Null when the LocalizedStringID constructor is used. It is non-null only if the caller
        /// supplied a string.
        /// </summary>
        private readonly string m_translatedText;
        private readonly UIButtonClick.Clicked m_onAccept;
        private readonly UIButtonClick.Clicked m_onCancel;

        /// <summary>
        /// The string form stores LocalizedStringID.None as the ID. If the string later counts as
        /// null or empty, the panel gets None.
        /// </summary>
        public WarningPanelInitialiser(string text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel, LocalizedStringID message)
        {
            m_translatedText = text;
            m_onAccept = onAccept;
            m_onCancel = onCancel;
            m_message = message;
            m_text = LocalizedStringID.None;
        }

        /// <summary>
        /// The ID form leaves m_translatedText null, so Initialise always takes the ID branch for
        /// it.
        /// </summary>
        public WarningPanelInitialiser(LocalizedStringID text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel, LocalizedStringID message)
        {
            m_translatedText = null;
            m_onAccept = onAccept;
            m_onCancel = onCancel;
            m_message = message;
            m_text = text;
        }


        public override bool Initialise(GamePanel panel)
        {
            // The branch depends only on the string being null or empty. For example, new
            // WarningPanelInitialiser(someId, ok, cancel, msg) stores a null string and calls
            // Setup(someId, ok, cancel, msg).
            if (string.IsNullOrEmpty(m_translatedText))
            {
                (panel as WarningPanel).Setup(m_text, m_onAccept, m_onCancel, m_message);
            }
            else
            {
                (panel as WarningPanel).Setup(m_translatedText, m_onAccept, m_onCancel, m_message);
            }
            return true;
        }
    }

    public class MotdPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// Message text passed straight to MotdPanel.Setup along with the accept callback.
        /// </summary>
        private readonly string m_message;
        private readonly UIButtonClick.Clicked m_onAccept;

        /// <summary>
        /// The accept callback is stored as given. Only this callback is supplied, so the panel
        /// gets no cancel handler from here.
        /// </summary>
        public MotdPanelInitialiser(string message, UIButtonClick.Clicked onAccept)
        {
            m_message = message;
            m_onAccept = onAccept;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as MotdPanel).Setup(m_message, m_onAccept);
            return true;
        }
    }

    /// <summary>
    /// Unlike the others, Initialise casts to the IAdvisorPanel interface, so any panel
    /// implementing it can be set up.
    /// </summary>
    public class AdvisorPanelInitialiser : GamePanelInitialiser
    {
        private readonly bool m_hideDismiss;
        private readonly string m_textOrQuestNameLabel;
        /// <summary>
        /// The constructor takes the text first and the flag second, and Setup receives them in
        /// that same order.
        /// </summary>
        public AdvisorPanelInitialiser(string textOrQuestNameLabel, bool hideDismiss)
        {
            m_hideDismiss = hideDismiss;
            m_textOrQuestNameLabel = textOrQuestNameLabel;
        }
        public override bool Initialise(GamePanel panel)
        {
            (panel as IAdvisorPanel).Setup(m_textOrQuestNameLabel, m_hideDismiss);
            return true;
        }
    }

    public class AcceptConditionsPanelInitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// List&lt;T&gt; is a reference type, so the caller's list is shared. Changes made to it
        /// before Initialise runs are what the panel sees.
        /// </summary>
        private readonly List<TermsOfServicePanel.TermsOfServiceSelectionType> m_agreementOrder;

        public AcceptConditionsPanelInitialiser(List<TermsOfServicePanel.TermsOfServiceSelectionType> agreementOrder)
        {
            m_agreementOrder = agreementOrder;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as AcceptConditionsPanel).Setup(false, m_agreementOrder);
            return true;
        }
    }

}
