/*
 * Measures rendering speed on a synthetic scene and maps the result to a QualityType. Awake builds
 * the scene and starts a stopwatch. Update counts frames after a warm-up. When the window ends, it
 * computes FramesPerSecond, picks a quality, tears the scene down and sets IsDone. Callers should
 * read QualityType and FramesPerSecond only after IsDone is true.
 */
namespace KingdomsClient
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;

    public class Benchmark : MonoBehaviour
    {
        /// <summary>
        /// Length of the counting window in seconds. The end test compares against the stopwatch's
        /// whole-second part, so a value of 5.5 ends the run at 7 s, not 6.5 s.
        /// </summary>
        public float BenchmarkTime = 5f;

        /// <summary>
        /// Warm-up period. Frames are counted only once the whole-second part exceeds this value,
        /// which with 1 means from 2.0 s onward.
        /// </summary>
        private const float m_extraTime = 1f;

        public Material TerrainMaterial;

        public Material WaterLQ;

        private int m_frameCount;

        /// <summary>
        /// Index 0 holds the terrain plane and index 1 the water plane.
        /// </summary>
        private readonly GameObject[] m_goPlanes = new GameObject[2];

        private readonly Stopwatch m_stopwatch = new Stopwatch();

        private readonly List<GameObject> m_gos = new List<GameObject>();

        /// <summary>
        /// Gets a value indicating whether this instance is done.
        /// </summary>
        /// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
        public bool IsDone { get; private set; }

        /// <summary>
        /// Gets the type of the quality.
        /// </summary>
        /// <value>The type of the quality.</value>
        public QualityType QualityType { get; private set; }

        /// <summary>
        /// Gets the frames per second.
        /// </summary>
        /// <value>The frames per second.</value>
        public int FramesPerSecond { get; private set; }

        public void Awake()
        {
            this.InitialiseBenchmark();
        }

        public void Update()
        {
            if (!this.IsDone)
            {
                this.Updatebenchmark();
            }
        }

        private void InitialiseBenchmark()
        {
            string unitResourceName = ArmyView.NameUnitResource(UnitType.GreataxeKnights);
            string unitResourcePath = "Battle/BA_character/pc/BA_" + unitResourceName + "01_pc";
            
            GameObject goCharacter = (GameObject)Resources.Load(unitResourcePath);

            Camera.main.transform.position = new Vector3(10f, 3f, -0.5f);
            // With a target texture set, the camera draws at screen size into this off-screen
            // buffer instead of to the display. The texture is released when the run ends.
            Camera.main.targetTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32)
                                            {
                                                generateMips = false,
                                                useMipMap = false
                                            };

            // Parented to the camera so it stays in view. The 90° X rotation stands the flat XZ
            // quad up, 50 units ahead and 100 to the right.
            this.m_goPlanes[0] = new GameObject("PlaneTerrain");
            this.m_goPlanes[0].transform.parent = Camera.main.transform;
            this.m_goPlanes[0].transform.localPosition = new Vector3(100f, 0f, 50f);
            this.m_goPlanes[0].transform.localEulerAngles = new Vector3(90f, 0f, 0f);

            MeshRenderer mrTerrain = this.m_goPlanes[0].AddComponent<MeshRenderer>();
            // The material is copied so that the shader change below does not modify the shared
            // TerrainMaterial asset.
            mrTerrain.material = (Material)Instantiate(this.TerrainMaterial);
            mrTerrain.material.shader = Shader.Find("TWD/TerrainMultiTexGrass");

            this.m_goPlanes[1] = new GameObject("PlaneWater");
            this.m_goPlanes[1].transform.parent = Camera.main.transform;
            this.m_goPlanes[1].transform.localPosition = new Vector3(-100f, 0f, 50f);
            this.m_goPlanes[1].transform.localEulerAngles = new Vector3(90f, 0f, 0f);

            MeshRenderer mrWater = this.m_goPlanes[1].AddComponent<MeshRenderer>();
            mrWater.material = this.WaterLQ;

            foreach (GameObject goPlane in this.m_goPlanes)
            {
                MeshFilter mf = goPlane.AddComponent<MeshFilter>();
                
                float planeSize = 100f;

                // Quad spanning -100 to 100 on X and Z, made of triangles 0-1-2 and 1-3-2. Only
                // uv2 is filled.
                Vector3[] vertices = new[] { new Vector3(-1f, 0f, -1f) * planeSize, new Vector3(1f, 0f, -1f) * planeSize, new Vector3(-1f, 0f, 1f) * planeSize, new Vector3(1f, 0f, 1f) * planeSize };
                Vector2[] uv2 = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
                Vector3[] normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
                int[] triangles = new[] { 0, 1, 2, 1, 3, 2 };

                mf.mesh.Clear();
                mf.mesh.vertices = vertices;
                mf.mesh.uv2 = uv2;
                mf.mesh.normals = normals;
                mf.mesh.triangles = triangles;
            }

            AnimationClip ac = Resources.Load<AnimationClip>("Battle/AllAnims/greataxe_idle_breathe");

            // Builds a 20×20 grid of 400 characters spaced 0.5 units apart, covering x 5 to 14.5
            // and z 0 to 9.5.
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    GameObject goBenchmark = (GameObject)Instantiate(goCharacter);

                    goBenchmark.transform.position = new Vector3(10 + j, 0f, i) * 0.5f;
                    // The idle clip is registered under the name "ani" so every instance can play
                    // it.
                    goBenchmark.GetComponent<Animation>().AddClip(ac, "ani");
                    goBenchmark.GetComponent<Animation>().Play("ani");

                    this.m_gos.Add(goBenchmark);
                }
            }

            // Setting -1 removes the frame-rate cap, so the count reflects what the device can
            // actually render.
            Application.targetFrameRate = -1;
            this.m_stopwatch.Start();
            this.m_frameCount = 0;
        }

        private void Updatebenchmark()
        {
            // Elapsed.Seconds is an integer seconds component, so this condition first holds at
            // 2.0 s.
            if (this.m_stopwatch.Elapsed.Seconds > m_extraTime)
            {
                this.m_frameCount++;

                // Example: 240 frames are counted between 2.0 s and 6.0 s, giving 240 / (6.0 − 2)
                // = 60 FPS.
                if (this.m_stopwatch.Elapsed.Seconds >= this.BenchmarkTime + m_extraTime)
                {
                    // Divides by the counting window, from the first counted whole second to now.
                    this.FramesPerSecond = (int)(this.m_frameCount / (this.m_stopwatch.Elapsed.TotalSeconds - (Mathf.Floor(m_extraTime) + 1f)));

                    // Below 20 FPS maps to low and 20–27 to middle. 28–45 maps to high, and 46 or
                    // more maps to very high. Devices flagged as one gigabyte or lower are capped
                    // at high.
                    if (this.FramesPerSecond < 20)
                    {
                        this.QualityType = QualityType.Android3Low;
                    }
                    else if (this.FramesPerSecond < 28)
                    {
                        this.QualityType = QualityType.Android2Middle;
                    }
                    else if (this.FramesPerSecond < 46 || Client.IsOneGigOrLowerAndroidDevice)
                    {
                        this.QualityType = QualityType.Android1High;
                    }
                    else
                    {
                        this.QualityType = QualityType.Android0VeryHigh;
                    }

                    foreach (GameObject goPlane in this.m_goPlanes)
                    {
                        Destroy(goPlane);
                    }

                    // Destroys every spawned character. The list is then cleared so it holds no
                    // references to destroyed objects.
                    foreach (GameObject go in this.m_gos)
                    {
                        Destroy(go);
                    }

                    this.m_gos.Clear();
                    
                    // Frees the GPU buffer and sends the camera's output back to the screen.
                    if (Camera.main.targetTexture != null)
                    {
                        Camera.main.targetTexture.Release();
                        Camera.main.targetTexture = null;
                    }

                    // Once set, Update stops calling Updatebenchmark, so the results stay fixed.
                    this.IsDone = true;
                }
            }
        }
    }
}
