/*
 * Drives the realm interface's panel manager through its show, tap and hide paths, one panel per
 * test, over nodes that each test adds under the shared UI root's ModalPanels or NonModalPanels
 * branches before asking Manager to show a panel. Taps go through UIButtonClick.Execute or
 * OnClick, and Player.Step runs frames between a tap and the checks on ActivePanelType, node
 * activity and label text. Some tests set static client state, or a property through reflection,
 * so that a panel finds what the running game would have given it; the portrait config is put back
 * at the end of its test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The realm interface's panels, over scene nodes made as the engine would make them from the
    /// realm scene (empty GameObjects with the named components), driven frame by frame through
    /// the engine stand-in's player.
    /// </summary>
    [Collection("Engine")]
    public class PanelTests : RealmScene
    {
        [Fact]
        public void MessageOfTheDayIsShownAsTheModalPanelAndHiddenByItsAcceptButton()
        {
            // The panel's nodes are added before TryShowMotdMessage, since the call writes the
            // message into the Info label and activates the MotdNode.
            GameObject motd = Node(m_uiRoot.transform.Find("ModalPanels"), "MotdNode", typeof(UIPanel));
            Node(motd.transform, "Title", typeof(UILabel));
            Node(motd.transform, "Info", typeof(UILabel));
            GameObject accept = Node(motd.transform, "Accept", typeof(UIButton), typeof(UIButtonClick));
            Node(accept.transform, "Label", typeof(UILabel));
            bool accepted = false;

            // The callback only records the tap; it is checked after the Accept button runs, which
            // shows the panel hands control back to the caller.
            Assert.True(Manager.TryShowMotdMessage("The harvest was good.", button => accepted = true));

            Assert.Equal(GamePanelType.MotdPanel, Manager.ActivePanelType);
            Assert.True(Manager.HasActiveModalPanel);
            // The news must be read: a tap on the map does not dismiss it.
            Assert.False(Manager.CanDismissPanel);
            Assert.Equal("The harvest was good.", motd.transform.Find("Info").GetComponent<UILabel>().text);
            Assert.True(motd.activeSelf);

            // Visibility and full alpha are checked only after two frames have run, not straight
            // after TryShowMotdMessage returns.
            Player.Step();
            Player.Step();
            Assert.True(Manager.IsPanelVisible(GamePanelType.MotdPanel));
            Assert.Equal(1f, motd.GetComponent<UIPanel>().alpha);

            // A single Execute plus one frame is enough to clear the panel, the modal flag and the
            // node's active state together.
            accept.GetComponent<UIButtonClick>().Execute();
            Player.Step();

            Assert.True(accepted);
            Assert.Equal(GamePanelType.None, Manager.ActivePanelType);
            Assert.False(Manager.HasActiveModalPanel);
            Assert.False(motd.activeSelf);
        }

        [Fact]
        public void HidingTheStoryAdvisorBeforeItWasEverShownChangesNoPanel()
        {
            // What the tutorial's last step does for every advisor mode.
            Manager.HideAdvisor(AdvisorPanelMode.Story);

            // With no advisor ever shown, the hide call has to leave the manager with no active
            // panel rather than switching to one.
            Assert.Equal(GamePanelType.None, Manager.ActivePanelType);
        }

        [Fact]
        public void ATapOnAChildThatPassesItsInputToItsParentClicksTheParentOnce()
        {
            // Both buttons are plain nodes under ModalPanels; only the parent gets a click
            // handler.
            GameObject parent = Node(m_uiRoot.transform.Find("ModalPanels"), "Parent", typeof(UIButtonClick));
            UIButtonClick child = Node(parent.transform, "Child", typeof(UIButtonClick)).GetComponent<UIButtonClick>();
            child.HandlePress = true;
            child.ParentProxy = true;
            int clicks = 0;
            parent.GetComponent<UIButtonClick>().OnClicked = button => clicks++;

            // Press down, press up and click all go to the child; with ParentProxy set, the count
            // of exactly one shows the full press-and-click sequence becomes a single click on the
            // parent, not one per call.
            child.OnPress(true);
            child.OnPress(false);
            child.OnClick();

            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ConstructionOptionsOfferTheBuildingsTheEvaluatorAllowsOnTheCell()
        {
            Transform node = m_uiRoot.transform.Find("NonModalPanels/ConstructionOptionsNode");
            Node(node, "0CityTab", typeof(UIButtonClick));
            GameObject page = Node(node, "0CityPage");
            // The four types give the panel buttons whose expected state differs by cell, so the
            // loop below checks both enabled and disabled buttons.
            var types = new[] { GridCellType.Farm, GridCellType.Houses, GridCellType.Barracks, GridCellType.Path };
            foreach (GridCellType type in types)
            {
                Node(page.transform, type.ToString(), typeof(UIButton), typeof(UIButtonClick));
            }
            // The construction popup that the panel closes when it changes cell.
            ConstructionPopupNodes();
            // The panel is made with the manager, before these nodes: make it again over them.
            var panel = new ConstructionOptionsPanel(Manager);
            // Cell (3, 4) of the shared realm state's grid is the cell the expected values below
            // are worked out for.
            var cell = (ClientGridCell)m_realmState.HexGrid.GetCell(3, 4);

            Assert.True(panel.CanHandle(cell));
            panel.SetupAndShow(cell);

            foreach (GridCellType type in types)
            {
                // Each button's state is compared with the evaluator's CanPerform for the same
                // cell and type, so the panel must follow the evaluator rather than a fixed list
                // of buildings.
                bool allowed = PlayerActionEvaluator.EvaluateConstructionAction(m_realmState, cell, type).CanPerform;
                Assert.Equal(allowed, page.transform.Find(type.ToString()).GetComponent<UIButton>().isEnabled);
            }
            // A farm can go on open grass; houses need a town building beside them.
            Assert.True(page.transform.Find("Farm").GetComponent<UIButton>().isEnabled);
            Assert.False(page.transform.Find("Houses").GetComponent<UIButton>().isEnabled);
            // The panel picks the only tab node present, 0CityTab, as its active tab.
            Assert.Equal("0CityTab", panel.GetActiveTabName());
        }

        [Fact]
        public void NameSetup_ShowsThePortraitRefusesAnEmptyNameAndBackReturnsToThePortraitTabWithoutLockedHelmets()
        {
            Transform name = Node(m_uiRoot.transform.Find("ModalPanels"), "NameSetupNode", typeof(UIPanel)).transform;
            // The NameSetupPanelBehaviour, texture and input are added to nodes from this tree
            // after it is built, so the panel finds them when it is shown.
            Tree(name, "NameSetupPanel", "CompositeImage", "Title:L", "Message:L", "Back:B", "Confirm:B", "BackgroundMessage:L", "NamePlate/Label:L");
            name.Find("NameSetupPanel").gameObject.AddComponent<NameSetupPanelBehaviour>();
            name.Find("CompositeImage").gameObject.AddComponent<UITexture>();
            name.Find("NamePlate").gameObject.AddComponent<UIInput>().label = name.Find("NamePlate/Label").GetComponent<UILabel>();
            Transform bar = m_uiRoot.transform.Find("MessageBarNode");
            // The message bar is set on the camera's ClientRealm through reflection, so the
            // refusal shown by the Confirm tap lands in this node's Label.
            typeof(ClientComponent).GetProperty("MessageBar").SetValue(Camera.main.GetComponent<ClientRealm>(), new MessageBar(bar.gameObject));
            // The setups group's portrait tab, where Back returns.
            Transform portraitSetup = PortraitSetupNodes(SetupsGroupNode());
            // The player's portrait, applied just before in the portrait setup.
            PortraitConfig before = ClientRealm.AvatarPortraitConfig;
            ClientRealm.AvatarPortraitConfig = PortraitConfig.CreateDefaultSetup();
            // The last applied portrait settings are set through reflection (static, so no
            // instance), matching the config the panel will composite.
            typeof(PortraitSetupPanel).GetProperty("LastAppliedSettings").SetValue(null, ClientRealm.AvatarPortraitConfig);

            Assert.True(Manager.TryShowNameSetupPanel());
            Player.Step();

            Assert.Equal(GamePanelType.NameSetupPanel, Manager.ActivePanelType);
            // The portrait is composited through its own copy of the shipped composite material.
            var portrait = name.Find("CompositeImage").GetComponent<UITexture>();
            Assert.Equal("Unlit/Transparent", portrait.material.shader.name);
            Assert.IsType<RenderTexture>(portrait.mainTexture);
            // With no name typed Confirm is disabled, and a tap on it says why.
            Assert.False(name.Find("Confirm").GetComponent<UIButton>().isEnabled);
            name.Find("Confirm").GetComponent<UIButtonClick>().Execute();
            // The refusal is compared with the localized string from the shared realm state's
            // language manager, not with fixed text.
            Assert.Equal(m_realmState.UIManager.LanguageManager.GetLocalizedString(LocalizedStringID.NameEntry_Message_EnterName), bar.Find("Label").GetComponent<UILabel>().text);

            name.Find("Back").GetComponent<UIButtonClick>().Execute();
            Player.Step();
            // Back hands control to the setups group panel and deactivates the name node in the
            // same frame.
            Assert.Equal(GamePanelType.SetupsPanelGroupPanel, Manager.ActivePanelType);
            Assert.False(name.gameObject.activeSelf);

            // With the served settings, the male helmets 04 and 05 are gated on content still locked.
            typeof(ClientRealm).GetProperty("BattleSystemSettings").SetValue(Camera.main.GetComponent<ClientRealm>(), BattleSystemSetup.Deserialize(BattleTests.ms_setup[4]));
            // Three Next taps on the helmet choice run against the served battle settings just
            // set.
            for (int i = 0; i < 3; i++)
            {
                portraitSetup.Find("Helmet/Next").GetComponent<UIButtonClick>().Execute();
            }
            Assert.Equal("6/8", portraitSetup.Find("Helmet/Value").GetComponent<UILabel>().text);
            // The avatar portrait config is static, so the value saved at the start is put back
            // for the later tests in the collection.
            ClientRealm.AvatarPortraitConfig = before;
        }

        [Fact]
        public void Celebration_AfterADuelWinShowsTheNewMedalAndClosesWithConfirm()
        {
            Transform node = Node(m_uiRoot.transform.Find("ModalPanels"), "CelebrationNode", typeof(UIPanel)).transform;
            Tree(node, "CelebrationPanel:C", "Confirm:B", "RE_celebration_glow", "Prizes", "ContentTitleBackground", "ContentTitleBackgroundLevelUp", "PanelTitle:L",
                "ContentTitleLevelUp:L", "Desc/ContentTitle:L", "Desc/Description:L", "Desc/DescriptionPVP:L", "Desc/BulletPoints");
            node.Find("Desc").gameObject.AddComponent<UIPanel>();
            // A duel won on the bronze medal of rank 20 earns the silver.
            m_realmState.PVPRank = new PVPRank(20, 0);
            // The rank is changed before the panel is shown, so the panel reads the new medal from
            // the realm state.
            m_realmState.PVPRank.Modify(true, false);

            Assert.True(Manager.TryShowCelebrationPanel(CelebrationType.PVP));
            Player.Step();
            Player.Step();

            Assert.Equal(GamePanelType.CelebrationPanel, Manager.ActivePanelType);
            LanguageManager language = m_realmState.UIManager.LanguageManager;
            // The header is the localized duel-rank format filled with 20, the rank the duel was
            // won on.
            Assert.Equal(string.Format(language.GetLocalizedString(LocalizedStringID.Unlock_Header_DuelRank), 20), node.Find("ContentTitleLevelUp").GetComponent<UILabel>().text);
            // The shipped duel rank prize, with the bronze medal lit and the gold one not.
            Transform prize = node.Find("Prizes/RE_pvp_rank");
            Assert.True(prize.gameObject.activeSelf);
            // Different colours on the bronze and gold renderers are what tell the lit medal from
            // the unlit one.
            Assert.NotEqual(prize.Find("RE_pvp_bronze").GetComponent<Renderer>().material.color, prize.Find("RE_pvp_gold").GetComponent<Renderer>().material.color);

            // Confirm plus one frame closes the celebration with no other panel taking its place.
            node.Find("Confirm").GetComponent<UIButtonClick>().Execute();
            Player.Step();
            Assert.Equal(GamePanelType.None, Manager.ActivePanelType);
        }

        [Fact]
        public void Credits_ExitHidesTheCreditsAndShowsTheOptions()
        {
            Transform options = Node(m_uiRoot.transform.Find("ModalPanels"), "GameOptionsNode", typeof(UIPanel)).transform;
            Tree(options, "Title:L", "FullScreenTitle:L", "FullScreenToggle:T", "VSyncTitle:L", "VSyncToggle:T", "Grid:G", "Resolution:L", "Resolution/Title:L",
                "Resolution/Next:B", "Resolution/Previous:B", "Quality:L", "Quality/Title:L", "Quality/Next:B", "Quality/Previous:B", "MusicVolumeSlider:H",
                "MusicVolumeSlider/Title:L", "MusicVolumeSlider/Value:L", "SFXVolumeSlider:H", "SFXVolumeSlider/Title:L", "SFXVolumeSlider/Value:L",
                "EULA:B", "Back:B", "Credits:B", "Apply:B");
            Transform credits = Node(m_uiRoot.transform.Find("ModalPanels"), "GameCreditsNode", typeof(UIPanel)).transform;
            Tree(credits, "Title:L", "CreditsLabel:L", "Exit:B");

            // The options panel is shown first, so that Credits is opened from it and Exit has a
            // panel to go back to.
            Manager.ShowGameOptionsPanel();
            Player.Step();
            options.Find("Credits").GetComponent<UIButtonClick>().Execute();
            Player.Step();
            Assert.Equal(GamePanelType.GameCreditsPanel, Manager.ActivePanelType);

            // Exit has to reactivate the options node and deactivate the credits node, not just
            // change the active panel type.
            credits.Find("Exit").GetComponent<UIButtonClick>().Execute();
            Player.Step();
            Assert.Equal(GamePanelType.GameOptionsPanel, Manager.ActivePanelType);
            Assert.True(options.gameObject.activeSelf);
            Assert.False(credits.gameObject.activeSelf);
        }
    }
}
