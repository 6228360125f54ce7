/*
 * Drives the battle view's cameras. The constructor prepares the render target and fits the intro
 * cinematic waypoints to where the armies actually stand. It also archives the main camera's
 * enabled post effects on a hidden reference object, destroys the rest, and builds the main,
 * zoom-pan, zoom and path camera controllers. Each frame, Update turns the input stored by
 * ZoomScroll or a two-finger pinch into a clamped Zoom value, advances the controllers that match
 * State, and rebuilds grass meshes when Dirty is set. Finish defers the end-of-battle staging to
 * the next Update, which poses a victory formation or a defeat ring and hands control to the path
 * camera.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Manages the set of camera operated in a battle
    /// </summary>
    public class BattleCameraManager
    {
        /// <summary>
        /// States the manager can be in. MyArmy is only a request: the State setter replaces it at
        /// once with Path, or with Main when no intro path exists, so m_state never keeps it.
        /// </summary>
        public enum StateType
        {
            Main,
            Zoom,
            Path,
            MyArmy
        }

        /// <summary>
        /// Default camera from which to take post efects
        /// </summary>
        readonly GameObject m_defaultCamera;

        /// <summary>
        /// Main camera
        /// </summary>
        readonly BattleCameraMain m_cameraMain;

        /// <summary>
        /// Zoom pan camera
        /// </summary>
        readonly BattleCameraZoomPan m_cameraZoomPan;

        /// <summary>
        /// Zoom camera
        /// </summary>
        readonly BattleCameraZoom m_cameraZoom;

        /// <summary>
        /// Path camera
        /// </summary>
        readonly BattleCameraPath m_cameraPath;

        /// <summary>
        /// Fog parameters are calculated for 1.6 resoltuion, but we need to work on all resolutions
        /// </summary>
        readonly float m_linearFogStart;
        /// <summary>
        /// Both fog distances are captured once in the constructor and never overwritten, so every
        /// later rescale starts from these originals instead of compounding on an already scaled
        /// value.
        /// </summary>
        readonly float   m_linearFogEnd;

        // This is very ugly but its a quick fix
        readonly BattleButton m_zoomButton;

        /// <summary>
        /// Stored state; the State setter writes it directly, which is how the MyArmy request is
        /// swapped for Path or Main without running the switch again.
        /// </summary>
        BattleCameraManager.StateType   m_state;


        /// <summary>
        /// True while a two-finger pinch is in progress; the first frame of a pinch only records
        /// the distance and does not zoom.
        /// </summary>
        bool    m_zoomTouch = false;
        /// <summary>
        /// Finger distance recorded on the first frame of the pinch. It is not updated afterwards,
        /// so each later frame requests a zoom for the whole spread gained since the pinch began.
        /// </summary>
        float   m_zoomTouchDistancePrev;

        /// <summary>
        /// Zoom change requested through ZoomScroll. Update copies it into ZoomDelta and clears it,
        /// so a request lasts one frame, and the last call before an Update wins.
        /// </summary>
        float   m_delta2;

        /// <summary>
        /// Set when State becomes Main; Update then calls SetupPostProcessing with the reference
        /// object to put the stored effect values and the base fog back on the main camera.
        /// </summary>
        bool    m_setupPostProcessing = false;

        /// <summary>
        /// Value reported by IsFinish; Finish sets it and nothing here clears it.
        /// </summary>
        bool    m_finish = false;
        /// <summary>
        /// One-shot flag that makes SetFinish run inside the next Update rather than inside the
        /// Finish call.
        /// </summary>
        bool    m_finishSet = false;

        /// <summary>
        /// Root holding the Intro, Defeat and VictoryN cinematic paths; the sprite set replaces the
        /// full set when soldiers are drawn as sprites.
        /// </summary>
        GameObject  m_goCameras = null;

        /// <summary>
        /// Gets the current camera
        /// </summary>
        public Camera Camera { get; private set; }

        /// <summary>
        /// Gets the battle
        /// </summary>
        public ClientBattle ClientBattle { get; private set; }

        /// <summary>
        /// Gets the battlefield
        /// </summary>
        public BattlefieldView BattlefieldView { get; private set; }


        /// <summary>
        /// Main camera controller, built in the constructor and updated every frame whatever the
        /// State.
        /// </summary>
        public BattleCameraMain CameraMain
        {
            get { return m_cameraMain; }
        }

        /// <summary>
        /// Sets whether to allow transitions in the path of cinematics
        /// </summary>
        public bool AllowPathTransitions
        {
            // Forwarded straight to the path camera; there is no getter.
            set { m_cameraPath.AllowTransitions = value; }
        }

        /// <summary>
        /// Gets the zoom value
        /// </summary>
        public float Zoom { get; private set; }

        /// <summary>
        /// Gets the zoom speed
        /// </summary>
        public float ZoomDelta { get; private set; }

        /// <summary>
        /// Sets whether the camera is dirty
        /// </summary>
        public bool Dirty { private get; set; }
        public float AlphaFlag { get; set; }
        /// <summary>
        /// Recomputed on every Update: true only when the zoom requested for that frame is above
        /// 0.01, that is, while zooming in.
        /// </summary>
        public bool CanChangeZoomTarget { get; set; }


        // Constructor

        /// <summary>
        /// Creates the battle camera manager
        /// </summary>
        /// <param name="clientBattle">The client battle</param>
        /// <param name="battlefieldView">The battlefield view</param>
        public BattleCameraManager(ClientBattle clientBattle, BattlefieldView battlefieldView, BattleButton zoomButton)
        {
            m_zoomButton = zoomButton;
            // Render to texture
            if (Client.PlatformQualitySettings.BattleRenderSize.x < 1f ||
                Client.PlatformQualitySettings.BattleRenderSize.y < 1f)
            {
                // When the quality settings scale the render size below 1 on either axis, the
                // battle is drawn into a smaller texture. For example, 1920x1080 at 0.75 gives
                // 1440x810. The UI camera then shows that texture through its Render2Texture
                // widget. Destroy releases the texture.
                Camera.main.targetTexture = new RenderTexture((int)(Screen.width * Client.PlatformQualitySettings.BattleRenderSize.x),
                    (int)(Screen.height * Client.PlatformQualitySettings.BattleRenderSize.y), 0, RenderTextureFormat.ARGB32) { generateMips = false, useMipMap = false };
                GameObject uiCamera = GameObject.Find("UIRoot/UICamera");
                uiCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
                uiCamera.transform.FindIncludingInactive("Render2Texture").gameObject.SetActive(true);
                uiCamera.transform.FindIncludingInactive("Render2Texture").gameObject.GetComponent<UITexture>().mainTexture = Camera.main.targetTexture;
            }

            // The scene's ClientRenderSetup, when present, receives the platform's battle fog
            // settings; this runs before RenderSettings fog distances are read further down.
            GameObject go = GameObject.Find("RenderSettings");
            if (go != null)
            {
                ClientRenderSetup setup = go.GetComponent<ClientRenderSetup>();
                if (setup != null)
                {
                    setup.ApplySettings(Client.PlatformQualitySettings.BattleFog);
                }
            }

            // Find cameras
            GameObject goCamerasFull = GameObject.Find("CinematicCameras");
            // Both cinematic sets have their BA_man_scale markers hidden, including the set that
            // will not be used.
            CinematicsTurnOffMan(goCamerasFull);

            m_goCameras = goCamerasFull;

            GameObject goCameras = GameObject.Find("CinematicCameras_sprite");
            CinematicsTurnOffMan(goCameras);
            // The sprite cinematic set is used only with sprite soldiers; otherwise the full set
            // stays selected.
            if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
            {
                m_goCameras = goCameras;
            }

            // Add camera margins to cinematic cameras
            {
                // The enemy intro waypoints are clamped on z to the span of the opposing army's
                // units.
                Transform goQpositionCameraStart = m_goCameras.transform.FindChild("Intro/05_enemy_cam_start");
                Transform goQpositionCamera = m_goCameras.transform.FindChild("Intro/06_enemy_cam_end");

                if (goQpositionCameraStart && goQpositionCamera)
                {
                    {
                        // Client 0 owns the left army (see the player block below), so its
                        // opponent here is the right army, and the other way round.
                        ArmyView armyView = KingdomsClient.ClientBattle.Instance.LocalClientID == 0 ? battlefieldView.RightArmy : battlefieldView.LeftArmy;
                        // Bounds with extents of -5000 behave as empty. The first Encapsulate of a
                        // point p sets both min and max to p, as long as coordinates stay within
                        // 5000. If no unit qualifies, max.z stays -5000 and min.z stays 5000.
                        Bounds  bounds = new Bounds(Vector3.zero, Vector3.one * -10000); // Fails calculation if min == 0,0,0

                        foreach (UnitView u in armyView.Units)
                        {
                            // Only units with IDs below 10 or from 100 to 108 are counted.
                            if ( (u.ID < 100 && u.ID < 10)
                              || (u.ID >= 100 && u.ID < 109))
                            {
                            if (u.ID != 50 && u.ID != 150) // not for artillery
                            {
                                bounds.Encapsulate(u.BoundingBoxGlobalMin);
                                bounds.Encapsulate(u.BoundingBoxGlobalMax);
                            }
                            }

                        }

                        // The start waypoint may not lie beyond the army's far z edge, and the end
                        // waypoint may not lie before its near edge. For example, with bounds z in
                        // [-20, 15], a start at z 30 moves to 15 and an end at -25 moves to -20.
                        if (goQpositionCameraStart.position.z > bounds.max.z)
                        {
                            goQpositionCameraStart.position = new Vector3(goQpositionCameraStart.position.x, goQpositionCameraStart.position.y, bounds.max.z);
                        }

                        if (goQpositionCamera.position.z < bounds.min.z)
                        {
                            goQpositionCamera.position = new Vector3(goQpositionCamera.position.x, goQpositionCamera.position.y, bounds.min.z);
                        }
                    }
                }
           }

            {
                // Fixed reference box for the player's side, centred at (-40,0,0) with size
                // (21.8,0,45.8), so min (-50.9,0,-22.9) and max (-29.1,0,22.9). The wait and
                // player waypoints are shifted by how far the army's real rows sit from this box's
                // corners.
                Bounds  boundsPlayer = new Bounds(new Vector3(-40, 0, 0), new Vector3(10.9f, 0, 22.9f) * 2f);

                int     yPlayer = ClientBattle.Instance.LocalClientID == 0 ? 10 : -10;
                int     yEnemy = ClientBattle.Instance.LocalClientID == 0 ? -10 : 10;


                // The player's own army; both row extremes and both boxes below are taken from it.
                ArmyView armyView = KingdomsClient.ClientBattle.Instance.LocalClientID == 0 ? battlefieldView.LeftArmy : battlefieldView.RightArmy;
                foreach (UnitView u in armyView.Units)
                {
                    if ((u.ID < 100 && u.ID < 10)
                      || (u.ID >= 100 && u.ID < 109))
                    {
                        if (u.ID != 50 && u.ID != 150) // not for artillery
                        {

                            // For client 0, yPlayer becomes the smallest row Y and yEnemy the
                            // largest; for the other client the roles swap. For example, client 0
                            // with units on rows 2, 5 and 8 gives yPlayer 2 and yEnemy 8.
                            if (ClientBattle.Instance.LocalClientID == 0)
                            {
                                yPlayer = Mathf.Min(u.Model.CurrentState.Y, yPlayer);
                                yEnemy = Mathf.Max(u.Model.CurrentState.Y, yEnemy);
                            }
                            else
                            {
                                yEnemy = Mathf.Min(u.Model.CurrentState.Y, yEnemy);
                                yPlayer = Mathf.Max(u.Model.CurrentState.Y, yPlayer);
                            }
                    }
                    }

                }

                    {
                        // Each box collects the units whose row equals one of the two extremes
                        // found above, starting from the same empty-bounds trick as the enemy box.
                        Bounds  boundsEnemy = new Bounds(Vector3.zero, Vector3.one * -10000); // Fails calculation if min == 0,0,0
                        Bounds  boundsPlayerClosest = new Bounds(Vector3.zero, Vector3.one * -10000); // Fails calculation if min == 0,0,0

                        foreach (UnitView u in armyView.Units)
                        {
                        if ((u.ID < 100 && u.ID < 10)
                          || (u.ID >= 100 && u.ID < 109))
                        {
                        if (u.ID != 50 && u.ID != 150) // not for artillery
                        {
                            if (u.Model.CurrentState.Y == yPlayer) // Y of army
                            {
                                boundsPlayerClosest.Encapsulate(u.BoundingBoxGlobalMin);
                                boundsPlayerClosest.Encapsulate(u.BoundingBoxGlobalMax);
                            }

                            if (u.Model.CurrentState.Y == yEnemy) // Y of army
                            {
                                boundsEnemy.Encapsulate(u.BoundingBoxGlobalMin);
                                boundsEnemy.Encapsulate(u.BoundingBoxGlobalMax);
                            }
                        }
                       }
                    }

                        // The wait shots are moved together by one offset, so the path between
                        // start and end keeps its shape.
                        Transform goQpositionCameraStart = m_goCameras.transform.FindChild("Intro/01_wait_cam_start");
                        Transform goQpositionCamera = m_goCameras.transform.FindChild("Intro/02_wait_cam_end");

                        if (goQpositionCameraStart != null && goQpositionCamera != null)
                        {
                            // Player left
                            if (goQpositionCameraStart.position.z < 0)
                            {
                                // The shift is (start - A) - (start - B) = B - A, where A and B
                                // are the terrain points under the reference box's min corner and
                                // the closest row's min corner. For example, A at (-50.9,0,-22.9)
                                // and B at (-45,1,-20) move both waypoints by (5.9,1,2.9).
                                Vector3 boundsCornerGlobal = battlefieldView.GetTerrainPosition(boundsPlayer.min, false);
                                Vector3 delta7 = goQpositionCameraStart.position - boundsCornerGlobal;

                                boundsCornerGlobal = battlefieldView.GetTerrainPosition(boundsPlayerClosest.min, false);
                                delta7 -= goQpositionCameraStart.position - boundsCornerGlobal;

                                goQpositionCameraStart.position += delta7;
                                goQpositionCamera.position += delta7;
                            }
                            else // Enemy right
                            {
                                // With a non-negative start z, the corner used is (min x, min y,
                                // max z), and the target box is the row at the other extreme. The
                                // shift is the offset between those two terrain points.
                                Vector3 boundsCornerGlobal = battlefieldView.GetTerrainPosition(new Vector3(boundsPlayer.min.x, boundsPlayer.min.y, boundsPlayer.max.z), false);

                                Vector3 delta1 = goQpositionCameraStart.position - boundsCornerGlobal;

                                boundsCornerGlobal = battlefieldView.GetTerrainPosition(new Vector3(boundsEnemy.min.x,
                                    boundsEnemy.min.y, boundsEnemy.max.z), false);

                                delta1 -= goQpositionCameraStart.position - boundsCornerGlobal;
                                goQpositionCameraStart.position += delta1;
                                goQpositionCamera.position += delta1;
                            }
                        }

                        Transform goQpositionEnemyCameraStart = m_goCameras.transform.FindChild("Intro/03_player_cam_start");
                        Transform goQpositionEnemyCamera = m_goCameras.transform.FindChild("Intro/04_player_cam_end");

                        if (goQpositionEnemyCameraStart != null && goQpositionEnemyCamera != null)
                        {
                            // The player shots use the (max x, min y, min z) corner of the
                            // reference box and of the closest row, and again shift start and end
                            // by the same offset.
                            Vector3 delta = goQpositionEnemyCameraStart.position - battlefieldView.GetTerrainPosition(new Vector3(boundsPlayer.max.x, boundsPlayer.min.y, boundsPlayer.min.z), false);
                            delta -= goQpositionEnemyCameraStart.position - battlefieldView.GetTerrainPosition(new Vector3(boundsPlayerClosest.max.x, boundsPlayerClosest.min.y, boundsPlayerClosest.min.z), false);
                            goQpositionEnemyCameraStart.position += delta;
                            goQpositionEnemyCamera.position += delta;
                        }
                    }
            }



            // Only the camera named Main Camera stays enabled and becomes current; every other
            // listed camera is switched off except the UI and loading cameras.
            foreach (var cam in Camera.allCameras)
            {
                if (cam.name == "Main Camera")
                {
                    cam.enabled = true;
                    Camera.SetupCurrent(cam);
                }
                else
                {
                    if (cam.name != "UICamera" && cam.name != "LoadingCamera")
                    {
                        cam.enabled = false;
                    }
                }
            }

            // These properties are assigned before the controllers below are built, so they are
            // already set when each controller receives this.
            Camera = Camera.main;
            ClientBattle = clientBattle;
            BattlefieldView = battlefieldView;
            Zoom = 0.0f;

            // Fog distances are read here, after the render setup above has run.
            m_linearFogStart = RenderSettings.fogStartDistance;
            m_linearFogEnd   = RenderSettings.fogEndDistance;

            // Create a reference camera aside from the real camera
            // This camera wont render, but stores its components
            m_defaultCamera = new GameObject { name = "Camera (keep default values)" };
            
            // Create the different cameras
            m_cameraMain = new BattleCameraMain(this);
            m_cameraZoomPan = new BattleCameraZoomPan(this);
            m_cameraPath = new BattleCameraPath(this);
            m_cameraZoom = new BattleCameraZoom(this);

            // Setup other variables
            m_state = StateType.Main;

            // Configure the Camera
            if (!Client.PlatformQualitySettings.HighQuality)
            {
                // HDR stays on only with high quality.
                Camera.hdr = false;
            }
            Camera.clearFlags = CameraClearFlags.SolidColor;

            // Each post effect on the main camera either gets a copy stored on m_defaultCamera,
            // when the quality settings enable its kind, or is destroyed. A ColorCorrectionLut2
            // whose setting is on is left untouched. The stored copies are the baseline that
            // SetupPostProcessing restores and SetupPostProcessingBlend blends from.
            foreach (PostEffectsBase fx in Camera.gameObject.GetComponents<PostEffectsBase>())
            {
                if (
                    (fx as DepthOfField34) != null && Client.PlatformQualitySettings.PostProDepthOfField
                   || (fx as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField
                   || (fx as Bloom) != null && Client.PlatformQualitySettings.PostProBloom
                   || (fx as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom
                   || (fx as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay
                   || (fx as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog
                   || (fx as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance
                   || (fx as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves
                )
                {
                    // You can't destroy a component in edit-mode, so we destroy the first, then copy
                    UnityEngine.Object.Destroy(m_defaultCamera.GetComponent(fx.GetType()));
                    GameObjectHelpers.CopyComponent(fx, m_defaultCamera);
                }
                else
                {
                    // We must make sure that the component will do nothing
                    if ((fx as ColorCorrectionLut2) != null && Client.PlatformQualitySettings.PostProColorCorrectionLut)
                    {
                        // We should disable this component, but we cant
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(fx);
                    }
                }
            }

            {
                // We set blurring to 0, so it has no effect at all. But we still need to guarantee the depth map is being generated
                DepthOfFieldScatter dofs = m_defaultCamera.GetComponent<DepthOfFieldScatter>();
                if (dofs)
                {
                    dofs.enabled = true;

                    dofs.focalLength = 0;
                    dofs.focalSize = 0;
                    dofs.aperture = 0;
                    dofs.maxBlurSize = 0;
                }
            }


            // Any Camera on the reference object is disabled so it does not render.
            if (m_defaultCamera.GetComponent<Camera>() != null)
            {
                m_defaultCamera.GetComponent<Camera>().enabled = false;
            }

            // Only the main controller is initialised here; the path controller is initialised
            // later, each time a cinematic path starts.
            m_cameraMain.Initialize();

            // Set params
            Dirty = false;
        }


        // API

        /// <summary>
        /// Destroys the battle camera manager
        /// </summary>
        public void Destroy()
        {
            // Releases the reduced render texture created by the constructor, detaching it from
            // the main camera first.
            if (Camera.main.targetTexture)
            {
                RenderTexture targetTexture = Camera.main.targetTexture;
                Camera.main.targetTexture = null;
                targetTexture.Release();
            }

            // The reference object goes with its stored effect values, so the blend and restore
            // calls cannot be used after this.
            UnityEngine.Object.Destroy(m_defaultCamera);
        }

        /// <summary>
        /// Called per-frame to update the camera manager
        /// </summary>
        /// <param name="deltaRealtime">The time elapsed this frame [seconds]</param>
        public void Update(float deltaRealtime)
        {
            // Finish only raises this flag, so the victory or defeat staging runs here, at the
            // start of the next update.
            if (m_finishSet)
            {
                SetFinish();
                m_finishSet = false;
            }

            // Update zoom value
            {
                // This sets ZoomDelta equal to m_delta2. The pending request is then cleared, so
                // without new input ZoomDelta is 0 on the following frame.
                ZoomDelta += (m_delta2 - ZoomDelta);
                CanChangeZoomTarget = m_delta2 > 0.01f;
                m_delta2 = 0;

                // Zoom accumulates the deltas and is then clamped. The upper limit is 1 for the
                // mesh soldier techs and SpritesMaxZoom for sprites, with no upper clamp for any
                // other tech value. Below 0, both Zoom and ZoomDelta reset to 0. For example, a
                // mesh Zoom of 0.95 plus 0.1 gives 1.
                Zoom += ZoomDelta;

                switch (Client.PlatformQualitySettings.SoldiersTech)
                {
                    case PlatformQualitySettings.ESoldiersTech.None:
                    case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                    case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                        if (Zoom > 1)
                        {
                            Zoom = 1; // Full effect
                        }
                        break;
                    case PlatformQualitySettings.ESoldiersTech.Sprites:
                        if (Zoom > ClientBattle.CameraSettings.SpritesMaxZoom)
                        {
                            Zoom = ClientBattle.CameraSettings.SpritesMaxZoom; // Full effect
                        }
                        break;
                }

                if (Zoom < 0)
                {
                    ZoomDelta = 0;
                    Zoom = 0; // No effect
                }

                // The zoom button is touched only while the zoom moves by more than 0.01 per
                // frame; it is shown when Zoom is above 0.
                if (ZoomDelta > 0.01f || ZoomDelta < -0.01f)
                {
                    m_zoomButton.SetActive(Zoom > 0);
                }
            }

            // Deferred
            if (m_setupPostProcessing)
            {
                // Post-processing is applied here, one update after State became Main, from the
                // reference values.
                m_setupPostProcessing = false;
                SetupPostProcessing(m_defaultCamera);
            }

            // Update touch controls
            {
                m_cameraZoomPan.UpdateZoom(deltaRealtime);

                // Pinch zoom works only in Zoom or Main state, and spreading the fingers zooms in.
                // For example, a pinch that started 200 px apart and is now 400 px apart requests
                // 200 × 0.0005 = 0.1 on each frame.
                if (Input.touchCount >= 2
                    && (State == StateType.Zoom || State == StateType.Main))
                {
                    Vector2 point1 = Input.GetTouch(0).position;
                    Vector2 point2 = Input.GetTouch(1).position;

                    float zoomDistance = Vector2.Distance(point1, point2);

                    if (!m_zoomTouch)
                    {
                        m_zoomTouchDistancePrev = zoomDistance;
                        m_zoomTouch = true;
                    }
                    else
                    {
                        ZoomScroll((zoomDistance - m_zoomTouchDistancePrev) * 0.0005f);
                    }
                }
                else
                {
                    m_zoomTouch = false;
                }
            }

            // The main and zoom-pan controllers update in every state; the path and zoom
            // controllers update only in their own state.
            m_cameraMain.Update(deltaRealtime);
            m_cameraZoomPan.Update(deltaRealtime);

            // The _AmountSpecular shader global is 1 during path and zoom shots; otherwise it
            // follows Zoom, from 0 up to its clamp.
            switch (m_state)
            {
                case StateType.Path:
                    m_cameraPath.Update(deltaRealtime);
                    Shader.SetGlobalFloat("_AmountSpecular", 1.0f);
                    break;
                case StateType.Zoom:
                    m_cameraZoom.Update(deltaRealtime);
                    Shader.SetGlobalFloat("_AmountSpecular", 1.0f);
                    break;
                case StateType.Main:
                case StateType.MyArmy:
                default:
                    Shader.SetGlobalFloat("_AmountSpecular", Zoom);
                    break;

            }

            // Grass is rebuilt with (0,2,0) in Main and (0,1,0) otherwise, and the fake mesh
            // always with (0,1,0). The flag is then cleared so the rebuild happens once per
            // change.
            if (Dirty)
            {
                if (State == StateType.Main)
                {
                    BattlefieldView.BatchingGrass.CreateGrassMesh(new Vector3(0, 2, 0));
                }
                else
                {
                    BattlefieldView.BatchingGrass.CreateGrassMesh(new Vector3(0, 1, 0));
                }
                BattlefieldView.BatchingFake.CreateFakeMesh(Camera.main, new Vector3(0, 1, 0));

                Dirty = false;
            }

            // Grass batching updates every frame, whether or not it was rebuilt.
            BattlefieldView.BatchingGrass.Update();
        }

        /// <summary>
        /// Gets or sets the state type of the manager
        /// </summary>
        public StateType State
        {
            get { return m_state; }
            // Setting the current state again does nothing. A change marks the camera Dirty and
            // hides banners, which only the Main outcomes turn back on.
            set
            {
                if (value != m_state)
                {
                    Dirty = true;

                    m_state = value;
                    ClientBattle.ShowBanners = false;

                    switch (m_state)
                    {
                        // Main schedules the post-processing restore for the next Update and turns
                        // grass shadows on.
                        case StateType.Main:
                            m_setupPostProcessing = true;
                            ClientBattle.ShowBanners = true;
                            BattlefieldView.BatchingGrass.EnableShadows(true);
                            break;
                        case StateType.MyArmy:
                            {
                                // MyArmy starts the Intro cinematic on the path camera and records
                                // Path as the state. Without an Intro child it falls back to Main
                                // with the same effects as the Main case, except that grass
                                // shadows are not re-enabled.
                                Transform introPath = m_goCameras.transform.FindChild("Intro");

                                if (introPath != null)
                                {
                                    m_cameraPath.Initialize(introPath.gameObject);
                                    m_state = StateType.Path;
                                }
                                else
                                {
                                    m_state = StateType.Main;
                                    ClientBattle.ShowBanners = true;
                                    m_setupPostProcessing = true;
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the zooming
        /// </summary>
        /// <param name="delta">The zoom change</param>
        public void ZoomScroll(float delta)
        {
            // Each call resets the zoom-pan speed and replaces the pending delta rather than
            // adding to it.
            m_cameraZoomPan.ResetSpeed();

            m_delta2 = delta;
        }

        /// <summary>
        /// Adjusts the dragging
        /// </summary>
        /// <param name="delta">The drag change</param>
        public void Drag(Vector2 delta)
        {
            // Only single-touch drags pan; with no touches or with several, the call does nothing.
            if (Input.touchCount == 1)
            {
                m_cameraZoomPan.Drag(delta);
            }
        }


        public bool IsFinish()
        {
            return m_finish;
        }

        /// <summary>
        /// Both flags are raised: IsFinish reports true at once, while the scene change waits for
        /// the next Update.
        /// </summary>
        public void Finish()
        {
            m_finish = m_finishSet = true;
        }

        /// <summary>
        /// Stages the defeat shot. Only the given unit stays enabled, up to a random count of its
        /// non-fleeing soldiers are kept and placed in a ring, and the path camera follows the
        /// Defeat path when it exists.
        /// </summary>
        void SetupDefeat(UnitView targetUnit)
        {
            BattlefieldView.SoldierEffectManager.Clear();
            // Disable all units but current
            foreach (UnitView u in ClientBattle.EnemyArmyView.Units)
            {
                u.Disable();
            }
            foreach (UnitView u in ClientBattle.ClientArmyView.Units)
            {
                if (u != targetUnit)
                    u.Disable();
            }


            // Get the position of the soldiers
            List<SoldierView> alive = new List<SoldierView>();
            // Integer Random.Range excludes its maximum, so the count runs from DefeatSoldiersMin
            // to DefeatSoldiersMax minus 1.
            int maxAlive = UnityEngine.Random.Range(ClientBattle.CameraSettings.DefeatSoldiersMin, ClientBattle.CameraSettings.DefeatSoldiersMax);
            // Soldiers are taken in list order. Fleeing ones, and all soldiers after the count is
            // reached, get Disable(false) instead of Disable(true).
            foreach (SoldierView s in targetUnit.Soldiers)
            {
                if (!s.Model.IsFleeing && alive.Count < maxAlive)
                {
                    alive.Add(s);
                    s.Disable(true);
                }
                else
                {
                    s.Disable(false);
                }
            }

            {
                // The mean soldier position is the ring centre, unless the Defeat path exists, in
                // which case its marker's terrain position replaces it.
                Vector3 posMean = new Vector3(0, 0, 0);
                foreach (SoldierView v in alive)
                {
                    posMean += v.GlobalPosition;
                }
                posMean /= alive.Count;

                Transform path = m_goCameras.transform.FindChild("Defeat");

                if (path != null)
                {
                    GameObject go = path.gameObject;

                    Transform goHelper = go.transform.FindChild("BA_man_scale");
                    // The BA_man_scale child is the marker when present, otherwise the path object
                    // itself; either way it is hidden.
                    GameObject goTarget = (goHelper == null) ? go : goHelper.gameObject;

                    // Hide man scale
                    goTarget.gameObject.SetActive(false);
                    posMean = BattlefieldView.GetTerrainPosition(goTarget.transform.position);

                    // Add path to the crowd
                    m_cameraPath.Initialize(go);
                    // Going through the State setter marks the camera Dirty and hides banners.
                    State = BattleCameraManager.StateType.Path;
                }

                // n soldiers are spaced 360/n degrees apart, each jittered by up to an eighth of
                // that step. For example, 4 soldiers land near 0, 90, 180 and 270 degrees, each
                // within 11.25 degrees.
                float angle = 0;
                Vector3 posMeanSoldiers = Vector3.zero;

                foreach (SoldierView s in alive)
                {
                    float angleBase = UnityEngine.Random.Range(-(360f / alive.Count) * 0.125f, (360f / alive.Count) * 0.125f);
                    angleBase = (angle + angleBase) * Mathf.Deg2Rad;
                    angle += 360f / alive.Count;

                    float dist = UnityEngine.Random.Range(ClientBattle.CameraSettings.DefeatDistanceMin, ClientBattle.CameraSettings.DefeatDistanceMax);
                    // The offset is built around the origin first, so LookAt aims at the same
                    // direction at unit length. With distances above 1, that point lies between
                    // the soldier and the origin, so the soldier faces the centre. The rotation is
                    // kept when posMean moves it, and the terrain lookup starts one unit above.
                    s.Transform.position = new Vector3(Mathf.Sin(angleBase) * dist, 0, Mathf.Cos(angleBase) * dist);
                    s.Transform.LookAt(s.Transform.position.normalized);
                    s.Transform.position += posMean;
                    s.Transform.position = BattlefieldView.GetTerrainPosition(s.Transform.position + Vector3.up);
                    posMeanSoldiers += s.Transform.position;
                }

                // The unit's camera position is the mean of the final, terrain-snapped soldier
                // positions.
                targetUnit.CameraActualizePos(posMeanSoldiers / alive.Count, false);
            }
        }

        /// <summary>
        /// Stages the victory shot on the given path. Other units and projectiles are hidden, dead
        /// soldiers of the winning unit are disabled, and living soldiers are posed on a fan of
        /// slots around the path's marker.
        /// </summary>
        void SetupVictory(GameObject go, UnitView victoryUnit)
        {
            const int ring = 3;
            const float deg2rad = Mathf.Deg2Rad;

            BattlefieldView.SoldierEffectManager.Clear();
            ClientBattle.BattlefieldView.ProjectilesRootNode.gameObject.SetActive(false); // Projectiles must go

            // Disable all units but current
            foreach (UnitView u in ClientBattle.EnemyArmyView.Units)
            {
                u.Disable();
            }
            foreach (UnitView u in ClientBattle.ClientArmyView.Units)
            {
                if (u != victoryUnit)
                    u.Disable();
                else
                {
                    // Make sure the victory unit has no dead soldiers
                    foreach (SoldierView v in u.Soldiers)
                    {
                        if (!v.Model.IsAlive)
                        {
                            v.Disable(false);
                        }
                    }
                }
            }

            float min = 12;

            Transform goHelper = go.transform.FindChild("BA_man_scale");
            GameObject goTarget = (goHelper == null) ? go : goHelper.gameObject;

            goTarget.gameObject.SetActive(false);

            // target lies 12 units along the marker's forward. The first slot is target - 12·(sin
            // a, 0, cos a), which for a level forward vector is the marker's own position.
            Vector3 target = goTarget.transform.position + (goTarget.transform.forward * min);

            List<Vector3> points = new List<Vector3>();

            float baseAngle = Mathf.Atan2(goTarget.transform.forward.x, goTarget.transform.forward.z);
            float angle = baseAngle;
            float x = Mathf.Cos(angle) * min;
            float y = Mathf.Sin(angle) * min;
            Vector3 p = target - new Vector3(y, 0, x);

            points.Add(p);
            

            // Three arcs around target, each mirrored on both sides of the facing. Ring 0 has
            // radius 12 at ±7, 14, 21, 28 degrees. Ring 1 has radius 9 at ±5.25, 15.75, 26.25,
            // 36.75. Ring 2 has radius 6.75 at ±11.81, 27.56, 43.31. With the first slot, that
            // makes 23 slots.
            int[] posInRing = new int[] { 5, 5, 4 };
            float[] minMult = new float[] { 1, 0.75f, 0.75f };
            float[] angleMult = new float[] { 1, 1.5f, 1.5f };
            float[] angleOffset = new float[] { 0, 0.5f, 0.25f };

            float angleDelta = 7;

            for (int i = 0; i < ring; i++)
            {
                // The multipliers compound from ring to ring, which is how the radius shrinks and
                // the angle step widens.
                min *= minMult[i];
                angleDelta *= angleMult[i];
                for (int j = 1; j < posInRing[i]; j++)
                {
                    float angleP = baseAngle + (deg2rad * ((j * angleDelta) - (angleDelta * angleOffset[i])));
                    x = Mathf.Cos(angleP) * min;
                    y = Mathf.Sin(angleP) * min;
                    Vector3 pj = target - new Vector3(y, 0, x);
                    points.Add(pj);

                    angleP = baseAngle - (deg2rad * ((j * angleDelta) - (angleDelta * angleOffset[i])));
                    x = Mathf.Cos(angleP) * min;
                    y = Mathf.Sin(angleP) * min;
                    pj = target - new Vector3(y, 0, x);
                    points.Add(pj);
                }
            }


            // Soldiers distributed successfully, set pose
            int at = 0;
            Vector3 posCam = Vector3.zero;
            // Living soldiers fill the slots in list order, and those past the last slot are
            // disabled. Each slot is converted to battlefield-local space and stored in fixed
            // point with up to 0.3 jitter per axis. It is then dropped onto the terrain from 10
            // units above.
            foreach (SoldierView s in victoryUnit.Soldiers)
            {
                if (s.Model.IsAlive)
                {
                    if (at < points.Count)
                    {
                        Vector3 pDir = BattlefieldView.LocalPosition(points[at]);
                        Vector2D ptemp = new Vector2D((Fixed32)pDir.x, (Fixed32)pDir.z);
                        ptemp += new Vector2D((Fixed32)UnityEngine.Random.Range(-0.3f, 0.3f), (Fixed32)UnityEngine.Random.Range(-0.3f, 0.3f));

                        Vector3 base3 = new Vector3((float)ptemp.x, 0f, (float)ptemp.y);
                        base3 = victoryUnit.Army.GetLocalTerrainPosition(base3 + (Vector3.up * 10));

                        // The pose direction is the slot's direction away from target, put through
                        // the same local conversion.
                        Vector3 pDir2 = BattlefieldView.LocalPosition((points[at] - target).normalized);

                        s.StrikeVictoryPose(new Vector2D((Fixed32)pDir2.x, (Fixed32)pDir2.z));

                        // Model position and transform are both set from the same jittered point.
                        s.Model.CurrentState.Position = ptemp;
                        s.Transform.position = base3;

                        posCam += base3;

                        at++;
                    }
                    else
                    {
                        s.Disable(false);
                    }
                }
            }

            // The unit's camera position is the mean of the posed soldiers.
            victoryUnit.CameraActualizePos(posCam / at, true);

            // The path camera starts after posing; the State setter marks the camera Dirty and
            // hides banners.
            m_cameraPath.Initialize(go);
            State = BattleCameraManager.StateType.Path;
        }

        /// <summary>
        /// Called when the battle has finished
        /// </summary>
        void SetFinish()
        {
            // Chooses the end-of-battle scene from the client army: a victory when any unit is
            // alive, otherwise a defeat.
            ArmyModel armyModel = ClientBattle.ClientArmyView.Model;

            if (armyModel.AliveUnits.Count > 0)
            {
                List<UnitModel> fight = new List<UnitModel>();
                foreach (UnitModel model in armyModel.AliveUnits)
                {
                    // Reserve units are picked for the victory scene only when no other unit is alive.
                    if (!model.CurrentState.IsReserve)
                    {
                        fight.Add(model);
                    }
                }
                // Reserve units are used only when they are the only ones alive.
                if (fight.Count == 0)
                {
                    foreach (UnitModel model in armyModel.AliveUnits)
                    {
                        fight.Add(model);
                    }
                }
                // Integer Random.Range excludes its upper bound, so any index of fight can be
                // picked and none beyond it.
                UnitModel unitModelVictory = fight[UnityEngine.Random.Range(0, fight.Count)];

                UnitView unitView = ClientBattle.ClientArmyView.GetUnit(unitModelVictory.UniqueID);

                List<GameObject> list = new List<GameObject>();

                // Paths Victory1 to Victory9 are gathered and one is picked at random. The unit
                // enters its victory state even when no path exists, and then no posing or camera
                // change happens.
                for (int i = 1; i < 10; i++)
                {
                    string str = "Victory" + i;

                    Transform pathTrans = m_goCameras.transform.FindChild(str);
                    if (pathTrans != null)
                    {
                        list.Add(pathTrans.gameObject);
                    }
                }
                unitView.StartVictoryState();

                if (list.Count > 0)
                {
                    GameObject go = list[UnityEngine.Random.Range(0, list.Count)];
                    SetupVictory(go, unitView);
                }
            }
            else
            {
                UnitView soldierAlive = null;
                float time = 0;

                // The defeat unit is the one with the greatest TimeAlive; the comparison is
                // strict, so ties keep the earliest in the list.
                foreach (UnitView u in ClientBattle.ClientArmyView.Units)
                {
                    if (u.TimeAlive > time)
                    {
                        time = u.TimeAlive;
                        soldierAlive = u;
                    }
                }

                SetupDefeat(soldierAlive);
            }

            // Icons and unit effects are hidden after either outcome.
            BattlefieldView.SoldierEffectManager.DisableIconsGroup();
            BattlefieldView.UnitFXRootNode.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rescales fog for the screen aspect ratio, then copies go's enabled post effects onto the
        /// main camera's components of the same type. The factor is 1.6 divided by the aspect
        /// ratio: 16:9 (1.78) gives 0.9, so a fog start of 100 becomes 90, and 4:3 gives 1.2.
        /// </summary>
        public void SetupPostProcessing(GameObject go)
        {
            // Check screen AR
            float fAR = ((float) Screen.width / (float) Screen.height);
            var fScreenBlurFactor = 1.6f / fAR; // We must make objects near blur depending AR

            RenderSettings.fogStartDistance = m_linearFogStart * fScreenBlurFactor;
            RenderSettings.fogEndDistance = m_linearFogEnd * fScreenBlurFactor;

            if (go)
            {
                // Only the kinds enabled by the quality settings are copied. The copy's enabled
                // flag mirrors the source, and focus visualisation is switched off.
                foreach (PostEffectsBase fx in go.GetComponents<PostEffectsBase>())
                {
                    if (((fx as DepthOfField34) != null && Client.PlatformQualitySettings.PostProDepthOfField)
                         || ((fx as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField)
                         || ((fx as Bloom) != null && Client.PlatformQualitySettings.PostProBloom)
                         || ((fx as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom)
                         || ((fx as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay)
                         || ((fx as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog)
                         || ((fx as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance)
                         || ((fx as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves))
                    {
                        var fxcopy = Camera.main.gameObject.GetComponent(fx.GetType()) as PostEffectsBase;
                        GameObjectHelpers.CopyComponent(fx, fxcopy);
                        fxcopy.enabled = fx.enabled;

                        DepthOfFieldScatter fxcopy1 = fxcopy as DepthOfFieldScatter;

                        if (fxcopy1 != null)
                        {
                            fxcopy1.visualizeFocus = false;
                        }

                        DepthOfField34 fxcopy2 = fxcopy as DepthOfField34;

                        if (fxcopy2 != null)
                        {
                            fxcopy2.visualize = false;
                        }
                    }
                }

                // A CameraInfo with either fog value non-zero replaces the aspect-scaled fog with
                // its own near and far values, without scaling.
                CameraInfo info = go.GetComponent<CameraInfo>();

                if (info != null)
                {
                    if (info.FogFar != 0f || info.FogNear != 0.0f)
                    {
                        RenderSettings.fogStartDistance = info.FogNear;
                        RenderSettings.fogEndDistance = info.FogFar;
                    }
                }
            }
        }

        /// <summary>
        /// Configures the post processing effects that this camera will receive
        /// </summary>
        /// <param name="go">The game object containing the configuration</param>
        public void SetupPostProcessingBlend(GameObject go, float time)
        {
            // Blends from the stored reference values (time 0) to those on go (time 1); timeRev is
            // the weight of the reference values.
            float timeRev = 1.0f - time; // Quickfix, default post fx must be multiplied by timeRev, and should be the battle opponents

            if (go)
            {
                // Each matching main-camera effect receives the blend of the reference copy and
                // go's effect of the same type, and its enabled flag follows go.
                foreach (PostEffectsBase fx in go.GetComponents<PostEffectsBase>())
                {
                    if(
                         (fx as DepthOfField34)!=null && Client.PlatformQualitySettings.PostProDepthOfField
                     || (fx as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField
                     || (fx as Bloom) != null && Client.PlatformQualitySettings.PostProBloom
                     || (fx as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom
                     || (fx as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay
                     || (fx as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog
                     || (fx as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance
                     || (fx as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves
                    )
                    {
                        var fxcopy = Camera.main.gameObject.GetComponent(fx.GetType()) as PostEffectsBase;
                        var fxDefault = m_defaultCamera.GetComponent(fx.GetType()) as PostEffectsBase;

                        BlendComponent(fxDefault, fx, fxcopy, time);
                        fxcopy.enabled = fx.enabled;
                   }
                }
                

                CameraInfo info = go.GetComponent<CameraInfo>();

                if (info != null)
                {
                    if (info.FogFar != 0f || info.FogNear != 0.0f)
                    {
                        // Check screen AR
                        float fAR = ((float) Screen.width / (float) Screen.height);
                        var fScreenBlurFactor = 1.6f / fAR; // We must make objects near blur depending AR

                        // For example, time 0.25, FogNear 50 and a base start of 100 at factor 0.9
                        // give 12.5 + 67.5 = 80. Without a CameraInfo carrying fog, the fog is
                        // left as it is.
                        RenderSettings.fogStartDistance = (info.FogNear * time) + (m_linearFogStart * fScreenBlurFactor * timeRev); // Fog is linear
                        RenderSettings.fogEndDistance   = (info.FogFar  * time) + (m_linearFogEnd * fScreenBlurFactor * timeRev); // Fog is linear
                    }
                }
            }
        }

        /// <summary>
        /// Linear blend by reflection over cdest's public fields. Each float or Color field gets
        /// cfrom·(1−t) + cto·t, and fields of other types keep their value. cfrom and cto are read
        /// through cdest's field info, so all three must share one type; the callers ensure this by
        /// looking them up with the same effect type. For example, a float of 0.5 in cfrom and 2 in
        /// cto at t 0.5 becomes 1.25.
        /// </summary>
        void BlendComponent(Component cfrom, Component cto, Component cdest, float t)
        {
            Color colorWhite = Color.white;

            FieldInfo[] fields = cdest.GetType().GetFields();

            foreach (FieldInfo f in fields)
            {
                if (f.FieldType == (10.0f).GetType())
                {
                    f.SetValue(cdest, ((float)f.GetValue(cfrom) * (1 - t)) + ((float)f.GetValue(cto) * t));
                }
                else if (f.FieldType == (colorWhite).GetType())
                {
                    f.SetValue(cdest, ((Color)f.GetValue(cfrom) * (1 - t)) + ((Color)f.GetValue(cto) * t));
                }
            }

        }

        /// <summary>
        /// Hides every object named BA_man_scale in the hierarchy under go, go included, walking
        /// children depth-first. A null root is ignored, and the children of a hidden marker are
        /// still visited.
        /// </summary>
        static void CinematicsTurnOffMan(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            if (go.name == "BA_man_scale")
            {
                go.SetActive(false);
            }

            for (int c = 0; c < go.transform.childCount; c++)
            {
                CinematicsTurnOffMan(go.transform.GetChild(c).gameObject);
            }
        }
    }
}
