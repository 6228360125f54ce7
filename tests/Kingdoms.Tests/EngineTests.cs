using System.Collections.Generic;
using System.IO;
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
    /// The real work of the engine stand-in that the client's jobs rest on: the hierarchy, the script
    /// call order, Instantiate, PlayerPrefs' file and the vector maths.
    /// </summary>
    [Collection("Engine")]
    public class EngineTests
    {
        public class Recorder : MonoBehaviour
        {
            public readonly List<string> Calls = new List<string>();

            void Awake() { Calls.Add("Awake"); }
            void OnEnable() { Calls.Add("OnEnable"); }
            void Start() { Calls.Add("Start"); }
            void Update() { Calls.Add("Update"); }
            void LateUpdate() { Calls.Add("LateUpdate"); }
            void OnDisable() { Calls.Add("OnDisable"); }
            void OnDestroy() { Calls.Add("OnDestroy"); }
        }

        public class Holder : MonoBehaviour
        {
            public int Value;
            public GameObject Target;
            public List<int> Numbers = new List<int>();
        }

        [Fact]
        public void FindByPathWalksTheHierarchyAndSkipsInactiveObjects()
        {
            var root = new GameObject("EngineTestRoot");
            var a = new GameObject("A");
            var b = new GameObject("B");
            a.transform.parent = root.transform;
            b.transform.parent = a.transform;
            root.transform.position = new Vector3(1f, 0f, 0f);
            root.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            b.transform.localPosition = new Vector3(0f, 0f, 1f);

            Assert.Same(b, GameObject.Find("EngineTestRoot/A/B"));
            Assert.Same(b.transform, root.transform.Find("A/B"));
            Near(new Vector3(2f, 0f, 0f), b.transform.position);

            a.SetActive(false);
            Assert.Null(GameObject.Find("EngineTestRoot/A/B"));
            Assert.False(b.activeInHierarchy);
            Object.DestroyImmediate(root);
        }

        [Fact]
        public void ScriptsAreCalledInTheEnginesOrder()
        {
            var go = new GameObject("EngineTestScript");
            var recorder = go.AddComponent<Recorder>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, recorder.Calls);

            Player.Step();
            Player.Step();
            Object.Destroy(go);
            Assert.True(go != null);
            Player.Step();

            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "Update", "LateUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" }, recorder.Calls);
            Assert.True(go == null);
        }

        [Fact]
        public void InstantiateCopiesTheHierarchyAndPointsInnerReferencesAtTheCopy()
        {
            var prefab = new GameObject("EngineTestPrefab");
            var child = new GameObject("Child");
            child.transform.parent = prefab.transform;
            child.transform.localPosition = new Vector3(0f, 2f, 0f);
            var holder = prefab.AddComponent<Holder>();
            holder.Value = 7;
            holder.Target = child;
            holder.Numbers.Add(3);
            prefab.AddComponent<Recorder>();

            var copy = Object.Instantiate(prefab);
            var copied = copy.GetComponent<Holder>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, copy.GetComponent<Recorder>().Calls);

            Assert.Equal("EngineTestPrefab(Clone)", copy.name);
            Assert.Equal(7, copied.Value);
            Assert.Same(copy.transform.Find("Child").gameObject, copied.Target);
            Assert.NotSame(child, copied.Target);
            Near(new Vector3(0f, 2f, 0f), copied.Target.transform.localPosition);
            Assert.Equal(new[] { 3 }, copied.Numbers);
            Assert.NotSame(holder.Numbers, copied.Numbers);
            Object.DestroyImmediate(prefab);
            Object.DestroyImmediate(copy);
        }

        [Fact]
        public void PlayerPrefsAreReadBackFromTheirFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "EngineTests-" + System.Guid.NewGuid().ToString("N"));
            string saved = Application.persistentDataPath;
            try
            {
                Application.persistentDataPath = folder;
                PlayerPrefs.SetString("Name", "Alfred");
                PlayerPrefs.SetInt("Count", 3);
                PlayerPrefs.Save();

                Application.persistentDataPath = folder;
                Assert.Equal("Alfred", PlayerPrefs.GetString("Name"));
                Assert.Equal(3, PlayerPrefs.GetInt("Count", 0));
                Assert.Equal(0f, PlayerPrefs.GetFloat("Count", 0f));
                Assert.False(PlayerPrefs.HasKey("Missing"));
            }
            finally
            {
                Application.persistentDataPath = saved;
                Directory.Delete(folder, true);
            }
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, expected.ToString("F4") + " != " + actual.ToString("F4"));
        }

        [Fact]
        public void VectorAndRotationMathsMatchHandWorkedValues()
        {
            Near(Vector3.forward, Vector3.Cross(Vector3.right, Vector3.up));
            Near(Vector3.right, Quaternion.Euler(0f, 90f, 0f) * Vector3.forward);
            Near(Vector3.down, Quaternion.Euler(90f, 0f, 0f) * Vector3.forward);
            Near(Vector3.right, Quaternion.LookRotation(Vector3.right) * Vector3.forward);
            Near(new Vector3(30f, 45f, 60f), Quaternion.Euler(30f, 45f, 60f).eulerAngles);
            Assert.Equal(90f, Vector3.Angle(Vector3.up, Vector3.left), 3);

            Matrix4x4 m = Matrix4x4.TRS(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f), new Vector3(2f, 2f, 2f));
            Near(new Vector3(3f, 2f, 3f), m.MultiplyPoint(new Vector3(0f, 0f, 1f)));
            Near(new Vector3(0f, 0f, 1f), m.inverse.MultiplyPoint(new Vector3(3f, 2f, 3f)));
        }
    }
}
