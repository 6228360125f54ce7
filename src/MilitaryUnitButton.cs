/*
 * Slot button in the army setup grid that tells its ArmySetupPanel when a dragged item enters or
 * leaves it. Setup must run before any drag reaches the button, because both handlers call the
 * stored panel.
 */
using KingdomsClient;
using UnityEngine;

public class MilitaryUnitButton : UIButton
{
    private ArmySetupPanel m_armySetupPanel;
    private UIArmyLayout.UnitSlot m_unitSlot;

    public void Setup(ArmySetupPanel armySetupPanel, UIArmyLayout.UnitSlot unitSlot)
    {
        m_armySetupPanel = armySetupPanel;
        m_unitSlot = unitSlot;
    }

    protected override void OnDragOver()
    {
        m_armySetupPanel.OnHoverSlot(this, m_unitSlot, true);
        base.OnDragOver();
    }

    protected override void OnDragOut()
    {
        m_armySetupPanel.OnHoverSlot(this, m_unitSlot, false);
        base.OnDragOut();
    }
}
