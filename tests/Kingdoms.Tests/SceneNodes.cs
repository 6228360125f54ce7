using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using KingdomsClient;
using KingdomsRealm;
using Servers;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The engine's scene and clock, the client's settings and the stand-in servers are process-wide: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kingdoms.Tests
{
    // The engine stand-in keeps one scene and one clock for the process: these tests run on their own.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>
    /// Makes the scene nodes a job looks up, as the engine would from a scene: empty GameObjects
    /// with the named components. The roots are kept for the test's clean-up.
    /// </summary>
    public abstract class SceneNodes
    {
        protected readonly List<GameObject> m_roots = new List<GameObject>();
        // The realm scene's interface root, once LoadServedRealm has made it.
        protected Transform m_ui;

        protected Transform Node(Transform parent, string name, params Type[] components)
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
            return go.transform;
        }

        private static readonly Dictionary<char, Type[]> ms_components = new Dictionary<char, Type[]>
        {
            { 'L', new[] { typeof(UILabel) } }, { 'S', new[] { typeof(UISprite) } }, { 'X', new[] { typeof(UITexture) } }, { 'N', new[] { typeof(UIPanel) } },
            { 'B', new[] { typeof(UIButton), typeof(UIButtonClick) } }, { 'C', new[] { typeof(UISprite), typeof(UIButtonClick) } }, { 'I', new[] { typeof(UIInput) } },
            { 'G', new[] { typeof(UIGridExtended) } }, { 'W', new[] { typeof(UIWidget), typeof(UIGridExtended) } }, { 'R', new[] { typeof(UISlider) } },
            { 'V', new[] { typeof(UIPanel), typeof(UIScrollView) } }, { 'U', new[] { typeof(UIWidget) } }, { 'M', new[] { typeof(MeshFilter), typeof(MeshRenderer) } },
            { 'P', new[] { typeof(ParticleSystem) } }, { 'A', new[] { typeof(Camera) } },
        };

        /// <summary>
        /// Nodes "path/name" (parents made as plain nodes), each optionally followed by ":" and letters for its components.
        /// </summary>
        protected void Tree(Transform root, params string[] nodes)
        {
            foreach (string node in nodes)
            {
                string[] parts = node.Split(':');
                Transform parent = root;
                foreach (string name in parts[0].Split('/'))
                {
                    parent = parent.Find(name) ?? Node(parent, name);
                }
                foreach (char letter in parts.Length > 1 ? parts[1] : "")
                {
                    Array.ForEach(ms_components[letter], component => parent.gameObject.AddComponent(component));
                }
            }
        }

        protected Transform[] Nodes(Transform parent, string[] names, params Type[] components)
        {
            return Array.ConvertAll(names, name => Node(parent, name, components));
        }

        /// <summary>
        /// A copy of the served data in a folder of its own, its realm.txt lines changed by change.
        /// </summary>
        protected static string ServedData(Action<List<string>> change)
        {
            string data = Directory.CreateTempSubdirectory("RealmData.").FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data")))
            {
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            }
            var realm = new List<string>(File.ReadAllLines(Path.Combine(data, "realm.txt")));
            change(realm);
            File.WriteAllLines(Path.Combine(data, "realm.txt"), realm);
            return data;
        }

        /// <summary>
        /// The realm scene's nodes (its interface, the HUD and the panels the realm jobs use, the
        /// season scene) and the realm that ClientRealm builds from the stand-in's, at the quality given.
        /// </summary>
        protected async Task<ClientRealm> LoadServedRealm(QualityType quality = QualityType.Android4VeryLow, string dataDirectory = null)
        {
            Node(null, "Client", typeof(Client)).GetComponent<Client>().SetQuality(quality);
            await StartServersWithTrialSession(dataDirectory);
            Client.ClientSettings.RealmBoxAddress = StandInServers.Realm.ToString();

            m_ui = Node(null, "UIRoot", typeof(UIRoot));
            Tree(m_ui, "UICamera:A", "UICamera/CrossDissolve/Texture:X", "UICamera/Render2Texture", "UICamera/GameUI", "ModalPanels", "GridCellIcons", "MessageBarNode/Label:L",
                "UserInfoNode:N", "TopNode:N", "RealmMenuNode:N", "NonModalPanels/ConstructionOptionsNode:N", "NonModalPanels/CellInfoNode:N", "NonModalPanels/ConstructionPopupNode:N",
                "NonModalPanels/StructureOptionsNode:N", "NonModalPanels/QuestsInfoNode:N", "ModalPanels/UpgradeBuildingNode:N", "ModalPanels/ChurchPledgeNode:N");
            Tree(m_ui.Find("UserInfoNode"), "AvatarBorder:C", "PortraitTexture:X", "Advisors:C", "Icon:B", "Flag0:C", "Flag1:C", "Flag2:C", "Flag0Label:L", "Level:L", "Crown:S",
                "HonorLevel:S", "EdgeGlow:S", "GainedXP", "Pip0:S", "Pip1:S", "Pip2:S");
            Tree(m_ui.Find("TopNode"), "GoldLabel:L", "SilverLabel:L", "FoodLabel:L", "StoneLabel:L", "WoodLabel:L", "GoldIcon:C", "SilverIcon:C", "FoodIcon:C", "StoneIcon:C", "WoodIcon:C",
                "SeasonsWheel:C", "SeasonsWheel/Background:S");
            Tree(m_ui.Find("RealmMenuNode"), "BattlesButton:B", "SetupsButton:B", "RecordsButton:B", "FinancesButton:B", "OptionsButton:B", "BattleXPx3Icon:S", "BattleXPx2Icon:S");
            Tree(m_ui.Find("NonModalPanels/CellInfoNode"), RealmScene.CellInfoNodeNames());
            Tree(m_ui.Find("NonModalPanels/ConstructionOptionsNode"), "0CityTab:B", "0CityPage/Farm:B", "0CityPage/WoodCutter:B");
            Tree(m_ui.Find("NonModalPanels/ConstructionPopupNode"), "Background:U", "LeftPart:U", "RightPart:U", "Title:L", "Resource1Label:L", "Resource2Label:L", "TimeLabel:L",
                "Bonuses:L", "Resource1Icon:S", "Resource2Icon:S", "TimeIcon:S", "ActionConfirm:B", "ActionConfirm/Label:L", "BonusButton:B", "BonusButton/Arrow:S", "IconGrid:G");
            Tree(m_ui.Find("NonModalPanels/StructureOptionsNode"), "StructureOptionsPanel:G", "StructureOptionsPanel/Button:BS", "StructureOptionsPanel/Button/Label:L");
            Transform quests = m_ui.Find("NonModalPanels/QuestsInfoNode");
            Tree(quests, "Title:L", "Tabs:G", "RealmQuestsPage/Container:V", "RealmQuestsPage/RealmQuestGrid:G", "RealmQuestsPage/RealmQuestGrid/Item:C",
                "RealmQuestsPage/RealmQuestGrid/Item/Instruction:L", "RealmQuestsPage/RealmQuestGrid/Item/Icon:S", "RealmQuestsPage/RealmQuestGrid/Item/GoldBackground",
                "RealmQuestsPage/RealmQuestGrid/Item/Count:L");
            foreach (string page in new[] { "BattleQuest", "MasterQuest" })
            {
                Tree(quests, page + "Page/" + page + "Button:B", page + "Page/" + page + "Button/Label:L", page + "Page/Title:L", page + "Page/Objective");
            }
            foreach (string tab in new[] { "RealmQuestsTab", "BattleQuestsTab", "MasterQuestsTab" })
            {
                Tree(quests, tab + ":C", tab + "/Foreground:S");
            }
            Tree(m_ui.Find("ModalPanels/UpgradeBuildingNode"), "Title:L", "BuildingDisplay/RE_celebration_glow", "BuildingDisplay/RE_building_unlock_grass", "RequirementsTitle:L",
                "Exit:B", "UpgradeButton:B", "UpgradeButton/Label:L", "Time:L", "BuildingName:L", "EffectBulletPoints:G", "RequirementBulletPoints:G");
            Tree(m_ui.Find("ModalPanels/ChurchPledgeNode"), "Title:L", "PledgesMadeTitle:L", "OrderBonusTitle:L", "Text:L", "ExitButton:B", "PledgeCostTitle:L", "TimeRemainingInfo:L",
                "PledgesMadeCount:L", "OrderBonusInfo:L", "PledgeButton:B", "PledgeButton/Label:L", "Resource1Label:L", "Resource2Label:L", "Resource1Icon:S", "Resource2Icon:S");
            Node(null, "ClientSettings");
            // The season scene's cliffs, waterfalls, particles and the four season lights.
            Transform season = Node(null, "XSeason");
            Tree(season, "Cliffs/Cliffs_left_01/RE_cliff_large_top_02_LQ:M", "Cliffs/Cliffs_top_01/Waterfall_Particles", "Cliffs/Cliffs_top_02/Waterfall_Particles",
                "Cliffs/Cliffs_top_03/Waterfall_Particles", "Particles Autumn:P", "Particles Winter:P");
            season.Find("Cliffs/Cliffs_left_01/RE_cliff_large_top_02_LQ").GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            foreach (string name in SeasonTypeInfo.SeasonNames)
            {
                Node(null, "Directional light " + name, typeof(Light), typeof(CameraInfo));
            }
            Transform camera = Node(null, "Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            ClientRealm realm = camera.gameObject.AddComponent<ClientRealm>();

            // Frames until the server's realm messages have built the realm and the client's ConnectCompleted
            // is acked (buttons wait for it), then a few more (the camera is set the frame after).
            LoginLoopbackTests.StepUntil(() => realm.RealmWorldRendering != null && !realm.HasBlockingPendingMessage);
            Player.Run(5);
            return realm;
        }

        /// <summary>
        /// Starts the stand-in servers on free loopback ports and takes a trial session from the
        /// login stand-in (a continued trial), which the realm and battle stand-ins ask for.
        /// </summary>
        protected static async Task StartServersWithTrialSession(string dataDirectory = null)
        {
            var anyPort = new IPEndPoint(IPAddress.Loopback, 0);
            StandInServers.Start(anyPort, anyPort, anyPort, anyPort, dataDirectory);
            using (var http = new HttpClient())
            {
                string trial = await http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=registernewtrial&version=117&username=trial");
                // The trial continued: a new trial's first realm connection would start the tutorial.
                trial = await http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=continuetrial&version=117&username=" + trial.Split('\n')[2].Substring("SAVE_TRIAL_USERNAME=".Length));
                Client.ClientSettings.SessionID = trial.Split('\n')[0].Substring("SESSION=".Length);
            }
            Client.ClientSettings.LoginBoxAddress = StandInServers.Login.ToString();
        }
    }
}
