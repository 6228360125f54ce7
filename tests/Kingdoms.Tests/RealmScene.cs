using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.Internal;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The realm scene the panel tests run in: the nodes the engine would make from the realm
    /// scene (empty GameObjects with the named components), the shipped settings prefabs,
    /// and a realm state over one open region of grass, stepped frame by frame through the
    /// engine stand-in's player.
    /// </summary>
    public abstract class RealmScene : IDisposable
    {
        protected readonly GameObject m_uiRoot;
        private readonly System.Collections.Generic.List<GameObject> m_roots = new System.Collections.Generic.List<GameObject>();
        protected readonly ClientRealmState m_realmState;

        protected RealmScene()
        {
            // The quality as Login sets it on a first start: the platform's default.
            Node(null, "Client", typeof(Client)).GetComponent<Client>().SetQuality(QualityType.Default);

            // The realm scene's interface root and the nodes the realm component looks up.
            m_uiRoot = Node(null, "UIRoot", typeof(UIRoot));
            Transform uiCamera = Node(m_uiRoot.transform, "UICamera").transform;
            Node(Node(uiCamera, "CrossDissolve").transform, "Texture", typeof(UITexture));
            Node(uiCamera, "Render2Texture");
            Node(uiCamera, "GameUI");
            Node(m_uiRoot.transform, "ModalPanels");
            Node(m_uiRoot.transform, "NonModalPanels");
            Node(m_uiRoot.transform, "GridCellIcons");
            Node(Node(m_uiRoot.transform, "MessageBarNode").transform, "Label", typeof(UILabel));
            Node(m_uiRoot.transform.Find("NonModalPanels"), "ConstructionOptionsNode", typeof(UIPanel));

            // The settings prefabs, loaded from the shipped files as the realm's start loads them.
            Node(null, "ClientSettings");
            ClientRealm.CreateSetup();
            SoundEngine.Initialise();

            // The realm component lives on the main camera. It is stopped before its first frame,
            // which would connect to the realm server: these tests make the realm state themselves.
            GameObject camera = Node(null, "Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 100f, -100f);
            camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            ClientRealm realm = camera.AddComponent<ClientRealm>();
            realm.enabled = false;
            // Its message queue to the realm server, as its start makes it (sending nothing yet).
            typeof(ClientComponent).GetMethod("Initialise", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null)
                .Invoke(realm, new object[] { Client.ClientSettings.RealmBoxAddress });

            // One open region of 8 x 8 grass cells, as the realm server would send it.
            var regionGrid = new ClientRegionGrid(20f, 8, 8, 1, 1);
            regionGrid.Deserialize(new StringReader("1 0"));
            var hexGrid = new GrassGrid(regionGrid);
            m_realmState = new ClientRealmState(realm, hexGrid, regionGrid);
            // What the realm's first deserialization sets.
            hexGrid.RealmState = m_realmState;
            typeof(ClientRealm).GetProperty("ClientRealmState").SetValue(realm, m_realmState);
            hexGrid.UpdateCellLocks();

            // What the realm component's frame would do for the panels.
            Node(null, "PanelFrames", typeof(PanelFrames)).GetComponent<PanelFrames>().Manager = Manager;
            // The HUD strip (top, menu, cell and user panels) is not part of these scenes.
            Manager.ExclusivePanel = 1;
        }

        public void Dispose()
        {
            foreach (GameObject root in m_roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        protected GamePanelManager Manager
        {
            get { return m_realmState.UIManager.GamePanelManager; }
        }

        protected GameObject Node(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            if (parent == null)
            {
                m_roots.Add(go);
            }
            foreach (Type component in components)
            {
                go.AddComponent(component);
            }
            return go;
        }

        private static readonly Dictionary<char, Type[]> ms_components = new Dictionary<char, Type[]>
        {
            { 'L', new[] { typeof(UILabel) } }, { 'S', new[] { typeof(UISprite) } },
            { 'B', new[] { typeof(UIButton), typeof(UIButtonClick) } }, { 'C', new[] { typeof(UISprite), typeof(UIButtonClick) } },
            { 'G', new[] { typeof(UIGridExtended) } }, { 'W', new[] { typeof(UIWidget), typeof(UIGridExtended) } }, { 'R', new[] { typeof(UISlider) } },
            { 'T', new[] { typeof(UIToggle), typeof(UIToggleClick) } }, { 'V', new[] { typeof(UIPanel), typeof(UIScrollView) } }, { 'H', new[] { typeof(UISlider), typeof(UISliderHandle) } },
        };

        /// <summary>
        /// Makes the nodes a panel looks up, each "path/name" (parents made as plain nodes)
        /// optionally followed by ":" and letters for its components (see ms_components).
        /// </summary>
        protected void Tree(Transform root, params string[] nodes)
        {
            foreach (string node in nodes)
            {
                string[] parts = node.Split(':');
                Transform parent = root;
                foreach (string name in parts[0].Split('/'))
                {
                    parent = parent.Find(name) ?? Node(parent, name).transform;
                }
                foreach (char letter in parts.Length > 1 ? parts[1] : "")
                {
                    foreach (Type component in ms_components[letter])
                    {
                        parent.gameObject.AddComponent(component);
                    }
                }
            }
        }

        /// <summary>
        /// The missions panel's nodes: its title, message, exit and three mission items.
        /// </summary>
        protected Transform MissionsNodes()
        {
            Transform missions = Node(m_uiRoot.transform.Find("ModalPanels"), "MissionsBattleNode", typeof(UIPanel)).transform;
            Tree(missions, "Title:L", "Message:L", "Exit:B");
            for (int i = 0; i < 3; i++)
            {
                Tree(missions, "Item" + i + "/Mission" + i + ":B", "Item" + i + "/Mission" + i + "/Label:L", "Item" + i + "/Name:L", "Item" + i + "/Difficulty:L", "Item" + i + "/Reward:L");
            }
            return missions;
        }

        /// <summary>
        /// The setups panel group's node with its five tabs.
        /// </summary>
        protected Transform SetupsGroupNode()
        {
            Transform group = Node(m_uiRoot.transform.Find("ModalPanels"), "SetupsPanelGroupNode", typeof(UIPanel)).transform;
            Tree(group, "TabPanel:G");
            for (int i = 0; i < 5; i++)
            {
                Tree(group, "Tab" + i + "/Icon:BS", "Tab" + i + "/Background:S", "Tab" + i + "/Lock");
            }
            return group;
        }

        /// <summary>
        /// The portrait tab's nodes in the setups group: its portrait and each attribute's buttons and value.
        /// </summary>
        protected Transform PortraitSetupNodes(Transform group)
        {
            Transform portraitSetup = Node(group, "PortraitSetupNode", typeof(UIPanel)).transform;
            Tree(portraitSetup, "Title:L", "Apply:B");
            Node(portraitSetup, "Portrait", typeof(UITexture));
            for (var attribute = PortraitAttributeType.Gender; attribute < PortraitAttributeType.Count; ++attribute)
            {
                Tree(portraitSetup, attribute + "/Next:B", attribute + "/Previous:B", attribute + "/Value:L");
            }
            return portraitSetup;
        }

        /// <summary>
        /// The construction popup's nodes (every selection options panel closes it).
        /// </summary>
        protected Transform ConstructionPopupNodes()
        {
            Transform popup = Node(m_uiRoot.transform.Find("NonModalPanels"), "ConstructionPopupNode", typeof(UIPanel)).transform;
            foreach (string widget in new[] { "Background", "LeftPart", "RightPart" })
            {
                Node(popup, widget, typeof(UIWidget));
            }
            foreach (string label in new[] { "Title", "Resource1Label", "Resource2Label", "TimeLabel", "Bonuses" })
            {
                Node(popup, label, typeof(UILabel));
            }
            foreach (string sprite in new[] { "Resource1Icon", "Resource2Icon", "TimeIcon" })
            {
                Node(popup, sprite, typeof(UISprite));
            }
            Node(popup, "ActionConfirm", typeof(UIButton), typeof(UIButtonClick));
            Node(popup, "BonusButton", typeof(UIButton), typeof(UIButtonClick));
            Node(popup, "IconGrid", typeof(UIGridExtended));
            return popup;
        }

        /// <summary>
        /// Where a class keeps what it loaded from a prefab: a static property or field.
        /// </summary>
        protected static void SetStatic(Type owner, string member, object value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            PropertyInfo property = owner.GetProperty(member, flags);
            if (property != null)
            {
                property.SetValue(null, value);
            }
            else
            {
                owner.GetField(member, flags).SetValue(null, value);
            }
        }

        /// <summary>
        /// Cells whose type the realm's deserialization would have set to grass.
        /// </summary>
        private class GrassGrid : ClientHexGrid
        {
            public GrassGrid(ClientRegionGrid regionGrid) : base(8, 8, regionGrid)
            {
            }

            protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
            {
                return new GrassCell(x, y, (ClientHexGrid)grid);
            }
        }

        private class GrassCell : ClientGridCell
        {
            public GrassCell(int x, int y, ClientHexGrid grid) : base(x, y, grid)
            {
                CellType = GridCellType.Grass;
            }
        }

        private class PanelFrames : MonoBehaviour
        {
            public GamePanelManager Manager;

            private void Update()
            {
                Manager.FrameStepUpdate(Time.deltaTime);
            }
        }

        /// <summary>
        /// The nodes under the cell info panel's node that CellInfoPanel looks up.
        /// </summary>
        internal static string[] CellInfoNodeNames()
        {
            var nodes = new List<string> { "MinimizedBackground", "MaximizedBackground:S", "01SharedName", "SharedNameLabel:L", "02Separator:S",
                "MinimizedContent/MinimizedNameIrrigatedIcon", "MinimizedContent/MinimizedNameWetlandsIcon", "MaximizedContent:W",
                "MaximizedContent/MaximizedNameIrrigatedIcon", "MaximizedContent/MaximizedNameWetlandsIcon",
                "012 Title/TitleLabel:L", "012 Title/IconSprite:S", "012 Title/RankGrid:G", "012 Title/Star0:S", "012 Title/Star1:S", "012 Title/Star2:S", "013 Text/TextLabel:L",
                "0Left/IconLeft:S", "0Left/FilterLeft:S", "1Right/IconRight:S", "1Right/FilterRight:S", "2Center/Label:L", "2Center/Icon:S", "2Center/Filter:S",
                "3Arrow:R", "3Arrow/Background:S", "3Arrow/TimeRemaining:L", "3Arrow/ProgressLabel:L", "05WorkForce/ValueLeft:L", "05WorkForce/ValueRight:L",
                "MaximizedTab:C", "MinimizedTab:B", "06TerrainHeight/TerrainHeightTitle:L", "06TerrainHeight/TerrainHeightText:L",
                "07CollectionLimit/CollectionLimitTitle:L", "07CollectionLimit/CollectionLimitText:L", "08RecruitedUnit",
                "09SelectedPower/SelectedPowerTitle:L", "09SelectedPower/SelectedPowerText:L", "10ResourceCapacity", "11HerdSize", "12CastleBuildings" };
            for (int i = 1; i <= 7; i++)
            {
                nodes.AddRange(new[] { "0" + i + "0 Title/TitleLabel:L", "0" + i + "0 Title/TitleIcon:S", "0" + i + "1 Text/TextLabel:L" });
            }
            for (int i = 1; i <= 5; i++)
            {
                nodes.AddRange(new[] { "04Workers/Dude" + i + ":C", "Label" + i + ":L", "Slider" + i + ":R", "Slider" + i + "/Foreground:S" });
            }
            return nodes.ToArray();
        }
    }
}
