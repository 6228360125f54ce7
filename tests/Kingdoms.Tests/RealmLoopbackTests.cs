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
    /// <summary>
    /// Sharing the Engine collection keeps xUnit from running this class in parallel with the other
    /// engine tests.
    /// </summary>
    [Collection("Engine")]
    public class RealmLoopbackTests : SceneNodes, IDisposable
    {

        public void Dispose()
        {
            foreach (GameObject root in m_roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            WebRequest.DisconnectAll();
            StandInServers.Stop();
        }

        [Theory]
        [InlineData(QualityType.Android4VeryLow, "Winter", "Spring")]
        [InlineData(QualityType.Android2Middle, "Summer", "Autumn Spring Summer Winter")]
        [InlineData(QualityType.Windows1High, "Winter", "Spring Summer Autumn Winter")]
        public async Task Realm_ShowsTheServersRealm(QualityType quality, string servedSeason, string seasonChanges)
        {
            // The served data with the season given, a cell of water and a barren one.
            List<string> served = null;
            string data = ServedData(lines =>
            {
                // The line after the Season header keeps everything from its first space on and
                // gets the case's season as its first word.
                int seasonLine = lines.IndexOf("Season") + 1;
                lines[seasonLine] = servedSeason + lines[seasonLine].Substring(lines[seasonLine].IndexOf(' '));
                // The two cell lines go straight after the HexGrid header; fields 1 and 2 are the
                // cell's coordinates and field 3 its type, as read back below.
                lines.InsertRange(lines.IndexOf("HexGrid") + 1, new[] { "B 6 6 9 1 0 0 3 T 2 0", "B 6 5 8 1 0 5 0 T 2 0" });
                served = lines;
            });
            ClientRealm realm = await LoadServedRealm(quality, data);

            // What the stand-in served: the realm's size, its season, its resources and the cells of its HexGrid section.
            Assert.Equal(servedSeason, realm.ClientRealmState.Season.ToString());
            string[] size = served[4].Split(' ');
            Assert.Equal(int.Parse(size[0]) * int.Parse(size[1]), realm.ClientHexGrid.CellCountX * realm.ClientHexGrid.CellCountY);
            string[] resources = served[served.IndexOf("Resources") + 1].Split(' ');
            // The resources line holds name and amount pairs, hence the step of two.
            for (int i = 0; i < resources.Length; i += 2)
            {
                var type = (ResourceType)Enum.Parse(typeof(ResourceType), resources[i]);
                Assert.Equal(int.Parse(resources[i + 1]), realm.ClientRealmState.GetResourceAmount(type));
            }
            Assert.Equal(resources[Array.IndexOf(resources, "Gold") + 1], m_ui.Find("TopNode/GoldLabel").GetComponent<UILabel>().text);
            // The range starts after the HexGrid header and leaves out the last line; with the
            // header at index 10 and 20 lines, it takes indexes 11 to 18.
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

            // Season changes, each built by the next frame with the new season's light on.
            foreach (string next in seasonChanges.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // After each season change the test runs three frames, then checks the new season
                // and that the light named after it in lower case is enabled.
                realm.SetSeason((SeasonType)Enum.Parse(typeof(SeasonType), next));
                Player.Run(3);
                Assert.Equal(next, realm.ClientRealmState.Season.ToString());
                Assert.True(GameObject.Find("Directional light " + next.ToLower()).GetComponent<Light>().enabled);
            }
        }
    }
}
