using System;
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
            GameObject motd = Node(m_uiRoot.transform.Find("ModalPanels"), "MotdNode", typeof(UIPanel));
            Node(motd.transform, "Title", typeof(UILabel));
            Node(motd.transform, "Info", typeof(UILabel));
            GameObject accept = Node(motd.transform, "Accept", typeof(UIButton), typeof(UIButtonClick));
            Node(accept.transform, "Label", typeof(UILabel));
            bool accepted = false;

            Assert.True(Manager.TryShowMotdMessage("The harvest was good.", button => accepted = true));

            Assert.Equal(GamePanelType.MotdPanel, Manager.ActivePanelType);
            Assert.True(Manager.HasActiveModalPanel);
            // The news must be read: a tap on the map does not dismiss it.
            Assert.False(Manager.CanDismissPanel);
            Assert.Equal("The harvest was good.", motd.transform.Find("Info").GetComponent<UILabel>().text);
            Assert.True(motd.activeSelf);

            Player.Step();
            Player.Step();
            Assert.True(Manager.IsPanelVisible(GamePanelType.MotdPanel));
            Assert.Equal(1f, motd.GetComponent<UIPanel>().alpha);

            accept.GetComponent<UIButtonClick>().Execute();
            Player.Step();

            Assert.True(accepted);
            Assert.Equal(GamePanelType.None, Manager.ActivePanelType);
            Assert.False(Manager.HasActiveModalPanel);
            Assert.False(motd.activeSelf);
        }

        [Fact]
        public void ConstructionOptionsOfferTheBuildingsTheEvaluatorAllowsOnTheCell()
        {
            Transform node = m_uiRoot.transform.Find("NonModalPanels/ConstructionOptionsNode");
            Node(node, "0CityTab", typeof(UIButtonClick));
            GameObject page = Node(node, "0CityPage");
            var types = new[] { GridCellType.Farm, GridCellType.Houses, GridCellType.Barracks, GridCellType.Path };
            foreach (GridCellType type in types)
            {
                Node(page.transform, type.ToString(), typeof(UIButton), typeof(UIButtonClick));
            }
            // The construction popup that the panel closes when it changes cell.
            ConstructionPopupNodes();
            // The panel is made with the manager, before these nodes: make it again over them.
            var panel = new ConstructionOptionsPanel(Manager);
            var cell = (ClientGridCell)m_realmState.HexGrid.GetCell(3, 4);

            Assert.True(panel.CanHandle(cell));
            panel.SetupAndShow(cell);

            foreach (GridCellType type in types)
            {
                bool allowed = PlayerActionEvaluator.EvaluateConstructionAction(m_realmState, cell, type).CanPerform;
                Assert.Equal(allowed, page.transform.Find(type.ToString()).GetComponent<UIButton>().isEnabled);
            }
            // A farm can go on open grass; houses need a town building beside them.
            Assert.True(page.transform.Find("Farm").GetComponent<UIButton>().isEnabled);
            Assert.False(page.transform.Find("Houses").GetComponent<UIButton>().isEnabled);
            Assert.Equal("0CityTab", panel.GetActiveTabName());
        }
    }
}
