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
using WebRequest = KingdomsClient.WebRequest;

namespace Kingdoms.Tests
{
    [Collection("Engine")]
    public class RealmLoopbackTests : SceneNodes, IDisposable
    {

        public void Dispose()
        {
            foreach (GameObject root in m_roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            // The realm's last requests (ConnectCompleted) finish before the servers go: the client's
            // HTTPRequest lets a refused connection escape on a pool thread.
            Thread.Sleep(500);
            WebRequest.DisconnectAll();
            StandInServers.Stop();
        }

        [Theory]
        [InlineData(QualityType.Android4VeryLow, "Winter", "")]
        [InlineData(QualityType.Android2Middle, "Summer", "Autumn Spring Summer Winter")]
        [InlineData(QualityType.Windows1High, "Summer", "Autumn Spring Summer Winter")]
        public async Task Realm_ShowsTheServersRealm(QualityType quality, string servedSeason, string seasonChanges)
        {
            // The served data with the season given, a cell of water and a barren one.
            string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RealmLoopbackData")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data")))
            {
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)), true);
            }
            List<string> served = new List<string>(File.ReadAllLines(Path.Combine(data, "realm.txt")));
            int seasonLine = served.IndexOf("Season") + 1;
            served[seasonLine] = servedSeason + served[seasonLine].Substring(served[seasonLine].IndexOf(' '));
            served.InsertRange(served.IndexOf("HexGrid") + 1, new[] { "B 6 6 9 1 0 0 3 T 2 0", "B 6 5 8 1 0 5 0 T 2 0" });
            File.WriteAllLines(Path.Combine(data, "realm.txt"), served);
            Node(null, "Client", typeof(Client)).GetComponent<Client>().SetQuality(quality);
            await StartServersWithTrialSession(data);
            Client.ClientSettings.RealmBoxAddress = StandInServers.Realm.ToString();

            // The realm scene's nodes.
            Transform ui = Node(null, "UIRoot", typeof(UIRoot));
            Transform uiCamera = Node(ui, "UICamera", typeof(Camera));
            Node(Node(uiCamera, "CrossDissolve"), "Texture", typeof(UITexture));
            Node(uiCamera, "Render2Texture");
            Node(uiCamera, "GameUI");
            Node(ui, "ModalPanels");
            Node(Node(ui, "NonModalPanels"), "ConstructionOptionsNode", typeof(UIPanel));
            Node(ui, "GridCellIcons");
            // The HUD panels every realm shows: the player's info and the selected cell's info.
            Tree(Node(ui, "UserInfoNode", typeof(UIPanel)), "AvatarBorder:C", "PortraitTexture:X", "Advisors:C", "Icon:B", "Flag0:C", "Flag1:C", "Flag2:C",
                "Flag0Label:L", "Level:L", "Crown:S", "HonorLevel:S", "EdgeGlow:S", "GainedXP", "Pip0:S", "Pip1:S", "Pip2:S");
            Tree(Node(ui, "TopNode", typeof(UIPanel)), "GoldLabel:L", "SilverLabel:L", "FoodLabel:L", "StoneLabel:L", "WoodLabel:L",
                "GoldIcon:C", "SilverIcon:C", "FoodIcon:C", "StoneIcon:C", "WoodIcon:C", "SeasonsWheel:C", "SeasonsWheel/Background:S");
            Tree(Node(ui, "RealmMenuNode", typeof(UIPanel)), "BattlesButton:B", "SetupsButton:B", "RecordsButton:B", "FinancesButton:B", "OptionsButton:B",
                "BattleXPx3Icon:S", "BattleXPx2Icon:S");
            Tree(Node(ui.Find("NonModalPanels"), "CellInfoNode", typeof(UIPanel)), RealmScene.CellInfoNodeNames());
            Node(Node(ui, "MessageBarNode"), "Label", typeof(UILabel));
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

            // Frames until the server's realm messages have built the realm, then a few more (the camera is set the frame after).
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline && realm.RealmWorldRendering == null)
            {
                Player.Step();
                // Real time for the server's replies.
                Thread.Sleep(5);
            }
            Player.Run(5);

            // What the stand-in served: the realm's size, its season, its resources and the cells of its HexGrid section.
            Assert.Equal(servedSeason, realm.ClientRealmState.Season.ToString());
            string[] size = served[4].Split(' ');
            Assert.Equal(int.Parse(size[0]) * int.Parse(size[1]), realm.ClientHexGrid.CellCountX * realm.ClientHexGrid.CellCountY);
            string[] resources = served[served.IndexOf("Resources") + 1].Split(' ');
            for (int i = 0; i < resources.Length; i += 2)
            {
                var type = (ResourceType)Enum.Parse(typeof(ResourceType), resources[i]);
                Assert.Equal(int.Parse(resources[i + 1]), realm.ClientRealmState.GetResourceAmount(type));
            }
            Assert.Equal(resources[Array.IndexOf(resources, "Gold") + 1], ui.Find("TopNode/GoldLabel").GetComponent<UILabel>().text);
            foreach (string cell in served.GetRange(served.IndexOf("HexGrid") + 1, served.Count - served.IndexOf("HexGrid") - 2))
            {
                string[] words = cell.Split(' ');
                Assert.Equal((GridCellType)int.Parse(words[3]), ((ClientGridCell)realm.ClientHexGrid.GetCell(int.Parse(words[1]), int.Parse(words[2]))).CellType);
            }
            // The terrain: every section mesh holds vertices.
            MeshFilter[] terrain = Array.FindAll(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(MeshFilter)), o => (MeshFilter)o), m => m.name.StartsWith("Terrain "));
            Assert.NotEmpty(terrain);
            Assert.All(terrain, m => Assert.NotEmpty(m.sharedMesh.vertices));
            // The camera looks down inside the open regions.
            Vector3 position = Camera.main.transform.position;
            Assert.True(realm.ClientRealmState.ClientRegionGrid.OpenWorldBounds.Contains(new Vector2(position.x, position.z)), position.ToString());
            // The water, with the material of the season's water settings, and the barren cell's plants.
            Assert.Contains(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(MeshRenderer)), o => (MeshRenderer)o), r => r.name.StartsWith("Water ") && r.sharedMaterial != null);
            Assert.NotEmpty(((ClientGridCell)realm.ClientHexGrid.GetCell(6, 5)).VegetationPoints);

            // Season changes, each built by the next frame with the new season's light on. (A change
            // out of winter is not tried: the waterfalls that winter hid are not found again.)
            foreach (string next in seasonChanges.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                realm.SetSeason((SeasonType)Enum.Parse(typeof(SeasonType), next));
                Player.Run(3);
                Assert.Equal(next, realm.ClientRealmState.Season.ToString());
                Assert.True(GameObject.Find("Directional light " + next.ToLower()).GetComponent<Light>().enabled);
            }
        }

        private static readonly Dictionary<char, Type[]> ms_components = new Dictionary<char, Type[]>
        {
            { 'L', new[] { typeof(UILabel) } }, { 'S', new[] { typeof(UISprite) } }, { 'X', new[] { typeof(UITexture) } },
            { 'B', new[] { typeof(UIButton), typeof(UIButtonClick) } }, { 'C', new[] { typeof(UISprite), typeof(UIButtonClick) } },
            { 'G', new[] { typeof(UIGridExtended) } }, { 'W', new[] { typeof(UIWidget), typeof(UIGridExtended) } }, { 'R', new[] { typeof(UISlider) } },
            { 'M', new[] { typeof(MeshFilter), typeof(MeshRenderer) } }, { 'P', new[] { typeof(ParticleSystem) } },
        };

        /// <summary>
        /// Nodes "path/name" (parents made as plain nodes), each optionally followed by ":" and letters for its components.
        /// </summary>
        private void Tree(Transform root, params string[] nodes)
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
    }
}
