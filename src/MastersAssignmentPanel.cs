/*
 * Lets the player pick one available master and assign it to a grid cell. The constructor turns
 * the scene's single list row into a template, and CreateListItems clones it into a fixed pool of
 * MaxListLength hidden rows under the grid. UpdateListItems fills those rows in order from
 * GetAvailableMasters, hides the rest and recolours each row against m_selectedMaster. Each row's
 * GameObject name carries its master type, which click handling and selection checks parse back.
 * Setup must supply the cell before the per-frame update runs, because that update enables the
 * Assign button only when the selected master can go to that cell.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsClient;

public class MastersAssignmentPanel : KingdomsClient.GamePanel
{
    private const int MaxListLength = 5;

    /// <summary>
    /// Set only at the end of CreateListItems. Until then the pooled rows do not exist, and both
    /// the frame update and the realm refresh skip their work.
    /// </summary>
    private bool m_initialised;
    private KingdomsRealm.GridCell m_cell;
    /// <summary>
    /// None means no selection. UpdateListItems replaces it with the first available master
    /// whenever one exists.
    /// </summary>
    private MasterType m_selectedMaster = MasterType.None;

    private readonly UIButton m_assignButton;
    private readonly Transform m_leftSection;
    private readonly GameObject m_listItemTemplate;

    public MastersAssignmentPanel (KingdomsClient.GamePanelManager panelManager)
        : base (panelManager, KingdomsClient.GamePanelType.MastersAssignmentPanel)
    {
        Transform.FindIncludingInactive("Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Title);
        Transform.FindIncludingInactive("Header1").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Title);
        Transform.FindIncludingInactive("Header2").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Effect);
        Transform.FindIncludingInactive("Header3").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Status);

        Transform.FindIncludingInactive("Confirm").GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnConfirmClicked;

        m_leftSection = Transform.FindIncludingInactive("LeftSection");

        m_assignButton = Transform.FindIncludingInactive("Assign").GetComponent<UIButton>();
        m_assignButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_Assign);
        m_assignButton.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnAssignClicked;
        m_assignButton.GetComponent<KingdomsClient.UIButtonClick>().OnClickedDisabled = OnAssignClickedDisabled; //this adds a listener to detect clicks on disabled buttons

        // The scene row is deactivated, cloned as an off-grid template and destroyed immediately.
        // As a result, the grid's children are only the pooled clones, which UpdateListItems
        // indexes by position.
        var listItem = Transform.FindIncludingInactive("Item").gameObject;
        listItem.SetActive(false);
        m_listItemTemplate = Object.Instantiate(listItem);
        Object.DestroyImmediate(listItem);

        CreateListItems();
    }

    public override void Show (bool fade = false)
    {
        base.Show(fade);

        // Rows are refreshed on every show so they reflect realm changes made while the panel was
        // closed.
        UpdateListItems();
    }

    public void Setup(KingdomsRealm.GridCell cell)
    {
        m_cell = cell;

        UpdateListItems();
    }

    public override void PostRealmDeserialization (int ackID)
    {
        if (m_initialised)
        {
            UpdateListItems();
        }
    }

    public override void PanelFrameStepUpdate (float deltaTime)
    {
        if (!m_initialised)
        {
            return;
        }

        var assignedCell = ClientRealmState.MastersAssignedCell(m_selectedMaster);
        // Enabled only when the selected master sits on no cell, this cell has no master yet and
        // the cell accepts that master type. Clicks while disabled go to OnAssignClickedDisabled.
        m_assignButton.isEnabled = assignedCell == null && !m_cell.HasAssignedMaster && m_cell.CanAssignMasterType(m_selectedMaster);

        //Hides the background behind/outside the list
        var grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
        var panel = grid.transform.parent.GetComponent<UIPanel>();

        //When changing the "clipping" property in the UIPanel at runtime, due to a Unity bug the normal variable doesn't update.
        //So instead we have to set the clipping value to None and then set it back to AlphaClip.
        //This refreshes the parameters in the clipping shader used in other UI elements, causing the clipping not to break.
        panel.clipping = UIDrawCall.Clipping.None;
        panel.clipping = UIDrawCall.Clipping.AlphaClip;
    }

    private void CreateListItems ()
    {
        var grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
        var panel = grid.transform.parent.GetComponent<UIPanel>();

        // Rows are created once and reused. Each stays hidden until UpdateListItems gives it a
        // master.
        for (var i = 0; i < MaxListLength; i++)
        {
            var listItem = NGUITools.AddChild(grid.gameObject, m_listItemTemplate);
            listItem.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnListItemClicked;

            NGUITools.SetActive(listItem, false);
        }

        grid.Reposition();
        panel.Update();
        m_initialised = true;
    }

    private void SelectMaster (MasterType masterType)
    {
        m_selectedMaster = masterType;

        UpdateListItems();
    }

    private bool IsSelectedItem (Transform listItem)
    {
        // UpdateListItem sets row names from MasterType.ToString, so parsing the name recovers the
        // row's master. Hidden rows are named None.
        return m_selectedMaster == (MasterType)System.Enum.Parse(typeof(MasterType), listItem.name);
    }

    private void UpdateListItems ()
    {
        var grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
        var panel = grid.transform.parent.GetComponent<UIPanel>();
        var masters = GetAvailableMasters();
        var index = 0;

        // For example, with two available masters, rows 0 and 1 show them, while rows 2 to 4 are
        // given None, which hides and renames them.
        foreach (var master in masters)
        {
            UpdateListItem(grid.transform.GetChild(index++), master);
        }
        for (var i = index; i < MaxListLength; i++)
        {
            UpdateListItem(grid.transform.GetChild(i), MasterType.None);
        }

        grid.Reposition();
        panel.Update();

        // SelectMaster calls back into this method. The second pass finds a selection already set
        // and does not recurse again.
        if (m_selectedMaster == MasterType.None && masters.Count > 0)
        {
            SelectMaster(masters.First());
        }
    }

    private void UpdateListItem (Transform listItem, MasterType masterType)
    {
        NGUITools.SetActive(listItem.gameObject, masterType != MasterType.None);
        // The name doubles as the row's identity for IsSelectedItem and OnListItemClicked.
        listItem.name = masterType.ToString();

        if (NGUITools.GetActive(listItem.gameObject))
        {
            var nameLabel = listItem.FindIncludingInactive("Name").GetComponent<UILabel>();
            nameLabel.text = KingdomsClient.MasterHelpers.GetMasterTitleString(masterType, LanguageManager);
            var isAssigned = ClientRealmState.IsMasterAssigned(masterType);
            var assignedIcon = listItem.FindIncludingInactive("AssignedIcon").gameObject;
            NGUITools.SetActive(assignedIcon, isAssigned);
            var statusLabel = listItem.FindIncludingInactive("Status").GetComponent<UILabel>();
            LocalizedStringID stringKey = isAssigned ? LocalizedStringID.Masters_Status_Assigned : LocalizedStringID.Masters_Status_Unassigned;
            statusLabel.text = LanguageManager.GetLocalizedString(stringKey);

            var masterDetails = ClientRealmState.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(masterType);
            var effectsLabel = listItem.FindIncludingInactive("Effects").GetComponent<UILabel>();
            effectsLabel.text = KingdomsClient.MasterHelpers.GetEffectsDescription(masterDetails, LanguageManager);
            var imageSprite = listItem.FindIncludingInactive("Image").GetComponent<UISprite>();
            imageSprite.spriteName = KingdomsClient.MasterHelpers.GetImageSpriteName(masterType);
            SetListItemColours(listItem, statusLabel, isAssigned);
        }
    }

    private void SetListItemColours (Transform listItem, UILabel statusLabel, bool isAssigned)
    {
        var isSelected = IsSelectedItem(listItem);
        // Selected rows use the highlight colour. Other rows use the used or unused colour,
        // depending on whether the master is assigned.
        var backgroundColour = KingdomsClient.ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor;

        if (!isSelected)
        {
            backgroundColour = isAssigned ? KingdomsClient.ClientRealm.RealmUISettings.ArmySetupPanelListUsedColor : KingdomsClient.ClientRealm.RealmUISettings.ArmySetupPanelListUnusedColor;
        }
        listItem.FindIncludingInactive("Color").GetComponent<UISprite>().color = backgroundColour;

        // The font is white for selected or assigned rows. Only rows that are neither get the
        // used-font colour.
        var fontColour = Color.white;
        if (!isSelected && !isAssigned)
        {
            fontColour = KingdomsClient.ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
        }
        var nameLabel = listItem.FindIncludingInactive("Name").GetComponent<UILabel>();
        nameLabel.color = fontColour;
        var effectsLabel = listItem.FindIncludingInactive("Effects").GetComponent<UILabel>();
        effectsLabel.color = fontColour;
        statusLabel.color = fontColour;

        // Multiplying white by 0.25 also scales alpha to 0.25, so the next line restores alpha to
        // 1. Unselected, unassigned masters therefore show as an opaque darkened image, while the
        // rest appear at full brightness.
        var imageColour = Color.white * (isSelected || isAssigned ? 1 : .25f);
        imageColour.a = 1f;
        var imageSprite = listItem.FindIncludingInactive("Image").GetComponent<UISprite>();
        imageSprite.color = imageColour;
    }

    private List<MasterType> GetAvailableMasters ()
    {
        var availableMasters = new List<MasterType>();

        foreach (var masterType in ClientRealmState.AssignableMasters.Keys)
        {
            // A master is listed only if it is available, not already in the assigned set, and
            // allowed to occupy this cell's building type.
            var isAvailableForCell = ClientRealmState.IsMasterAvailable(masterType) &&
                                     !ClientRealmState.AssignedMasters.ContainsKey(masterType) &&
                                     ClientRealmState.MasterTypeDetails(masterType).CanOccupyBuilding(m_cell.CellType);

            if (isAvailableForCell)
            {
                availableMasters.Add(masterType);
            }
        }

        return availableMasters;
    }

    private void OnListItemClicked (GameObject button)
    {
        SelectMaster((MasterType)System.Enum.Parse(typeof(MasterType), button.name));
    }

    private void OnAssignClicked (GameObject button)
    {
        // After the order, the selection moves to the first master still listed for this cell, or
        // to None when the list is empty.
        ClientRealmState.IssueAssignMasterOrder(m_cell, m_selectedMaster);

        var masters = GetAvailableMasters();
        SelectMaster(masters.Count > 0 ? masters.First() : MasterType.None);
    }

    private void OnAssignClickedDisabled(GameObject button)
    {
        // An unassigned Overseer on a cell of tier 2 or higher gets the maximum-rank message.
        // Every other disabled click is reported as the master already being assigned.
        if (!ClientRealmState.IsMasterAssigned(m_selectedMaster) && m_selectedMaster == MasterType.Overseer && m_cell.Tier >= 2)
        {
            ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Master_Overseer_Message_MaxRank));
        }
        else
        {
            ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Master_Message_AlreadyAssigned));
        }
    }

    private void OnConfirmClicked (GameObject button)
    {
        // Clearing the selection makes the next list refresh pick the first available master
        // again.
        m_selectedMaster = MasterType.None;

        GamePanelManager.HideCurrentPanel();
    }
}
