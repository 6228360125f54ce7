/*
 * Shows a notification about a raider or invader event in one of two forms, chosen by the event
 * type. The attack form shows the army name, the loot percentage and a Locate button; the
 * completed-looting form lists the looted items in a grid. Setup must run before showing and keeps
 * the event, and the raider flag selects text and art in both forms. After each realm update an
 * attack notification closes itself once the event's cell is no longer a raider or invader camp.
 * Locate pans the camera to that cell and closes the panel.
 */
using KingdomsRealm;
using UnityEngine;

public class RaidersInvadersPanel : KingdomsClient.GamePanel
{
    /// <summary>
    /// Duration passed to TryPanCamera for the Locate pan.
    /// </summary>
    private const float LocateSeconds = 1f;

    private readonly UIButton m_locateButton;
    /// <summary>
    /// Kept from Setup for PostRealmDeserialization and OnLocateClicked; it is null until Setup
    /// runs.
    /// </summary>
    private RaiderInvaderEvent m_event;

    public RaidersInvadersPanel(KingdomsClient.PanelManager panelManager)
        : base(panelManager, KingdomsClient.GamePanelType.RaidersInvadersPanel)
    {
        KingdomsClient.TransformHelpers.FindIncludingInactive(this.Transform, "Confirm").GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnConfirmClicked;
        
        m_locateButton = KingdomsClient.TransformHelpers.FindIncludingInactive(this.Transform, "LocateButton").GetComponent<UIButton>();
        KingdomsClient.TransformHelpers.FindIncludingInactive(m_locateButton.transform, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_Locate);
        m_locateButton.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnLocateClicked;
    }

    public void Setup(RaiderInvaderEvent raiderInvaderEvent)
    {
        m_event = raiderInvaderEvent;
        var isRaider = raiderInvaderEvent.IsRaider;
        var isLooting = m_event.EventType == RaiderInvaderEventType.CompletesLooting;

        // Four possible titles: looting or attack, crossed with raider or invader.
        var title = isLooting
            ? isRaider ? LocalizedStringID.CastleLooted_Title : LocalizedStringID.LandLooted_Title
            : isRaider ? LocalizedStringID.RaidersAttack_Title : LocalizedStringID.InvadersAttack_Title;
        SetTitle(title);

        KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Image").GetComponent<UISprite>().spriteName = isRaider ? "RE_enemy_raiders" : "RE_enemy_invaders";

        var infoTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Info");
        var headerLabel = KingdomsClient.TransformHelpers.FindIncludingInactive(KingdomsClient.TransformHelpers.FindIncludingInactive(infoTransform, "Header"), "Label").GetComponent<UILabel>();
        // The attack form uses the army name itself as the localisation key, while the looting
        // form uses the header ID's name as a string key.
        var headerKey = isLooting
            ? isRaider ? LocalizedStringID.RaiderLoot_Header.ToString() : LocalizedStringID.InvaderLoot_Header.ToString()
            : raiderInvaderEvent.ArmyName;
        headerLabel.text = LanguageManager.GetLocalizedString(headerKey);

        var infoText = KingdomsClient.TransformHelpers.FindIncludingInactive(infoTransform, "Text").GetComponent<UILabel>();
        // Only the attack description is formatted, with LootPercent filling its placeholder; the
        // looting description is used as is.
        var infoString = isLooting
            ? LanguageManager.GetLocalizedString(isRaider ? LocalizedStringID.RaidersLoot_Description : LocalizedStringID.InvadersLoot_Description)
            : string.Format(LanguageManager.GetLocalizedString(isRaider ? LocalizedStringID.RaidersAttack_Description : LocalizedStringID.InvadersAttack_Description), raiderInvaderEvent.LootPercent);
        infoText.text = infoString;

        var bottomSectionTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "BottomSection");
        // The Locate button appears only in the attack form, and the item grid only in the looting
        // form.
        KingdomsClient.TransformHelpers.FindIncludingInactive(bottomSectionTransform, "LocateButton").gameObject.SetActive(!isLooting);
        var gridTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(bottomSectionTransform, "Grid");
        gridTransform.gameObject.SetActive(isLooting);

        if (isLooting)
        {
            // Hide them all.
            foreach (Transform child in gridTransform.transform)
            {
                child.gameObject.SetActive(false);
            }

            // Looting events are cast to RaiderInvaderCompleteLootingEvent. The grid must hold a
            // child named after each item key, and each child needs a Label child.
            var constructionCost = ((RaiderInvaderCompleteLootingEvent)raiderInvaderEvent).Loot;
            foreach (var itemPair in constructionCost.Items)
            {
                var itemTransform = KingdomsClient.TransformHelpers.FindIncludingInactive(gridTransform, itemPair.Key.ToString());
                KingdomsClient.TransformHelpers.FindIncludingInactive(itemTransform, "Label").GetComponent<UILabel>().text = itemPair.Value.ToString();
                itemTransform.gameObject.SetActive(true);
            }
            
            // Reposition lays the grid out again around only the slots now active.
            gridTransform.GetComponent<UIGridExtended>().Reposition();
        }
    }

    public override void PostRealmDeserialization(int ackID)
    {
        // Close if it's been completed.
        if (m_event != null && m_event.GridCell != null && m_event.EventType != RaiderInvaderEventType.CompletesLooting && !m_event.GridCell.IsRaiderCamp && !m_event.GridCell.IsInvaderCamp)
            GamePanelManager.HideCurrentPanel();
    }

    private void OnLocateClicked(UnityEngine.GameObject button)
    {
        // The event's cell is cast to ClientGridCell to get the world position to pan to.
        ClientRealmState.TryPanCamera(((KingdomsClient.ClientGridCell)m_event.GridCell).Position, LocateSeconds, -1);
        GamePanelManager.HideCurrentPanel();
    }

    private void OnConfirmClicked(UnityEngine.GameObject button)
    {
        GamePanelManager.HideCurrentPanel();
    }
}
