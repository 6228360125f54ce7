/*
 * Power slot button that reports drag hover enter and leave for its UIPowerItem to
 * PowerSetupPanel. Until Setup runs, hovers reach only the base UIButton.
 */
using KingdomsClient;
using UnityEngine;

public class PowerButton : UIButton
{
	private PowerSetupPanel m_powerSetupPanel;
	private PowerSetupPanel.UIPowerItem m_powerItem;

	public void Setup(PowerSetupPanel powerSetupPanel, PowerSetupPanel.UIPowerItem unitStand)
	{
		m_powerSetupPanel = powerSetupPanel;
		m_powerItem = unitStand;
	}
	
	protected override void OnDragOver()
	{
        if (m_powerSetupPanel != null)
        {
            m_powerSetupPanel.OnHoverSlot(m_powerItem, true);
        }
		base.OnDragOver();
	}
	
	protected override void OnDragOut()
	{
        if (m_powerSetupPanel != null)
        {
            m_powerSetupPanel.OnHoverSlot(m_powerItem, false);
        }
		base.OnDragOut();
	}
}
