/*
 * Builds and drives the battle's visuals from the battle model: two army views, projectile views
 * and soldier effects, all parented under one root node. The root has a yaw of 0 or 180 degrees
 * and no offset or scale. The coordinate helpers therefore convert between battlefield and world
 * by that rotation alone, and terrain heights come from downward raycasts against a single layer
 * mask. Each frame, FramestepUpdate advances both armies. It then matches projectile views to the
 * model's projectile list by ID. Last, it compares each unit's power count and fear flag with the
 * values kept from the previous frame, to start one-off effects. Destroy removes the projectile
 * views, armies, effects and grass before the root.
 */
using System.Collections.Generic;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// View of the battlefield: the two army views, the projectiles in flight and the effects over
    /// soldiers, under one root node. Battlefield (model) coordinates are the armies root's local
    /// coordinates (x, 0, y); the root is turned half round when the local player is on the right,
    /// so the local army is always seen from the same side. Heights come from the terrain's
    /// colliders (layer "Terrain").
    /// </summary>
    public class BattlefieldView
    {
        /// <summary>
        /// Terrain rays start this high and reach twice as far, so they find ground between heights
        /// +500 and -500.
        /// </summary>
        private const float TerrainRayHeight = 500.0f;
        /// <summary>
        /// Both ends of a projectile's path are raised this far above the terrain.
        /// </summary>
        private const float ProjectileStartHeight = 1.5f;
        /// <summary>
        /// Seconds before an artillery impact effect object is destroyed.
        /// </summary>
        private const float ImpactEffectTime = 5.0f;

        /// <summary>
        /// Pairs a model with its view. Landed is set on the first frame the model stops listing
        /// the projectile, so the landing handling runs once.
        /// </summary>
        private class Projectile
        {
            public ProjectileModel Model;
            public ProjectileView View;
            public bool Landed;
        }

        private readonly GameObject m_root;
        private readonly SeasonType m_season;
        /// <summary>
        /// A mask with only the "Terrain" layer's bit set, used by every raycast here.
        /// </summary>
        private readonly int m_terrainLayerMask;
        /// <summary>
        /// Keyed by projectile model ID. An entry stays after the model drops the projectile, while
        /// its view plays its end.
        /// </summary>
        private readonly Dictionary<int, Projectile> m_projectiles = new Dictionary<int, Projectile>();
        /// <summary>
        /// Loaded clips by name. A name whose load gave null is stored as null, so Resources is not
        /// asked again.
        /// </summary>
        private readonly Dictionary<string, AnimationClip> m_preloadedClips = new Dictionary<string, AnimationClip>();
        /// <summary>
        /// Per unit model, the power count and fear flag seen last frame. A unit not yet in the map
        /// reads as the struct's default: count 0, not frightened.
        /// </summary>
        private readonly Dictionary<UnitModel, UnitEffectState> m_unitEffects = new Dictionary<UnitModel, UnitEffectState>();

        private struct UnitEffectState
        {
            public int UsedPowerCount;
            public bool Frightened;
        }

        public BattlefieldView(bool flipped, SeasonType season, BattlefieldModel model, SideType playerSide,
                               RenderTexture leftCrestTexture, Color leftColour, Color leftSoldierColour,
                               RenderTexture rightCrestTexture, Color rightColour, Color rightSoldierColour)
        {
            Model = model;
            PlayerSide = playerSide;
            m_season = season;
            m_terrainLayerMask = 1 << LayerMask.NameToLayer("Terrain");

            m_root = new GameObject("Battlefield");
            // Yaw of 180 degrees about y when flipped, so battlefield x and z both change sign in
            // the world.
            m_root.transform.localRotation = Quaternion.Euler(0.0f, flipped ? 180.0f : 0.0f, 0.0f);
            // Each child node sits at zero local position with identity rotation, so all three
            // share the root's frame.
            ArmiesRootNode = CreateNode("Armies");
            ProjectilesRootNode = CreateNode("Projectiles");
            UnitFXRootNode = CreateNode("UnitFX");

            SoldierEffectManager = new SoldierEffectManager();
            BatchingGrass = new BatchingGrass();
            BatchingGrass.AddGrass(GameObject.Find("Grass"));
            BatchingFake = new BatchingFake();
            BatchingFake.AddFake(GameObject.Find("FakeObjects"));

            // Built after the root nodes and managers, with this view and the armies node passed
            // in.
            LeftArmy = new ArmyView(model.LeftArmy, this, ArmiesRootNode, leftCrestTexture, leftColour, leftSoldierColour);
            RightArmy = new ArmyView(model.RightArmy, this, ArmiesRootNode, rightCrestTexture, rightColour, rightSoldierColour);
        }

        #region Properties

        public BattlefieldModel Model { get; private set; }
        public SideType PlayerSide { get; private set; }
        public ArmyView LeftArmy { get; private set; }
        public ArmyView RightArmy { get; private set; }
        public Transform ArmiesRootNode { get; private set; }
        public Transform ProjectilesRootNode { get; private set; }
        public Transform UnitFXRootNode { get; private set; }
        public SoldierEffectManager SoldierEffectManager { get; private set; }
        public BatchingGrass BatchingGrass { get; private set; }
        public BatchingFake BatchingFake { get; private set; }

        /// <summary>
        /// Frame updates so far; units alternate their full updates on it.
        /// </summary>
        public int StepCount { get; private set; }

        #endregion

        #region Lookups and coordinates

        public UnitView GetUnit(int uniqueID)
        {
            // The left army is asked first. The right army is tried only when the left returns
            // null, and null comes back if neither has the unit.
            return LeftArmy.GetUnit(uniqueID) ?? RightArmy.GetUnit(uniqueID);
        }

        public SoldierView GetSoldier(int soldierID)
        {
            return LeftArmy.GetSoldier(soldierID) ?? RightArmy.GetSoldier(soldierID);
        }

        /// <summary>
        /// Battlefield to world; also turns directions, as the root is not moved or scaled.
        /// </summary>
        public Vector3 GlobalPosition(Vector3 localPosition)
        {
            // With the flipped root, battlefield (10, 0, 5) becomes world (-10, 0, -5).
            return m_root.transform.rotation * localPosition;
        }

        public Vector3 LocalPosition(Vector3 globalPosition)
        {
            // A 180 degree yaw is its own inverse, so world (-10, 0, -5) maps back to (10, 0, 5).
            return Quaternion.Inverse(m_root.transform.rotation) * globalPosition;
        }

        /// <summary>
        /// The point on the terrain below (or above) the position, in the position's coordinates
        /// (battlefield when local, else world). Off the terrain the height is 0.
        /// </summary>
        public Vector3 GetTerrainPosition(Vector3 position, bool local = false)
        {
            // Terrain is hit in world space, so a battlefield position is turned first.
            Vector3 global = local ? GlobalPosition(position) : position;
            RaycastHit hit;
            // Only x and z of the input are used: the ray starts at height 500 and runs 1000
            // straight down. The hit height replaces y, and a miss gives 0.
            global.y = Physics.Raycast(new Ray(new Vector3(global.x, TerrainRayHeight, global.z), Vector3.down), out hit, TerrainRayHeight * 2.0f, m_terrainLayerMask) ? hit.point.y : 0.0f;
            // Turning about y leaves height unchanged. Battlefield (10, 0, 5), flipped, is hit at
            // world (-10, 3, -5) and returned as (10, 3, 5).
            return local ? LocalPosition(global) : global;
        }

        /// <summary>
        /// Casts against the terrain; with local, the ray and the hit point are in battlefield
        /// coordinates.
        /// </summary>
        public bool RayCast(Vector3 origin, Vector3 direction, float distance, out RaycastHit hit, bool local)
        {
            // The direction is turned with the same helper, which works because it applies
            // rotation only. The distance is unchanged by rotation.
            Ray ray = local ? new Ray(GlobalPosition(origin), GlobalPosition(direction)) : new Ray(origin, direction);
            bool found = Physics.Raycast(ray, out hit, distance, m_terrainLayerMask);
            if (found && local)
            {
                // Only the point is converted back. The normal and other hit fields stay in world
                // terms.
                hit.point = LocalPosition(hit.point);
            }
            return found;
        }

        #endregion

        /// <summary>
        /// Zoom (0 far, 1 close) scales the arrows for the camera.
        /// </summary>
        public void FramestepUpdate(bool timeLineJumpOccurred, float zoom)
        {
            // Counted before the armies update, so they see this frame's value.
            ++StepCount;
            LeftArmy.FramestepUpdate(timeLineJumpOccurred);
            RightArmy.FramestepUpdate(timeLineJumpOccurred);
            UpdateProjectiles(timeLineJumpOccurred, zoom);
            UpdateUnitEffects(LeftArmy);
            UpdateUnitEffects(RightArmy);
            // Runs after UpdateUnitEffects, so effects added this frame are included in this
            // frame's update.
            SoldierEffectManager.Update();
        }

        public void FrameStepPostUpdate()
        {
            LeftArmy.FrameStepPostUpdate();
            RightArmy.FrameStepPostUpdate();
        }

        public void SetCrestTexture(RenderTexture leftCrestTexture, RenderTexture rightCrestTexture)
        {
            LeftArmy.SetCrestTexture(leftCrestTexture);
            RightArmy.SetCrestTexture(rightCrestTexture);
        }

        /// <summary>
        /// Adds to every soldier the clips of its unit's animation group that its model lacks,
        /// from Resources ("Battle/BA_animations/&lt;clip&gt;"); clips not found are left out.
        /// </summary>
        public void TryPreloadAnimations()
        {
            foreach (ArmyView army in new[] { LeftArmy, RightArmy })
            {
                foreach (UnitView unit in army.Units)
                {
                    // Looked up once per unit and shared by all its soldiers.
                    BattleAnimGroup group = Model.Simulation.GetSoldierAnimations(unit.Model);
                    foreach (SoldierView soldier in unit.Soldiers)
                    {
                        // Soldiers with no Animation component get no clips.
                        if (soldier.Animation == null)
                        {
                            continue;
                        }
                        foreach (BattleAnimGroup.Category category in group.Categories)
                        {
                            if (category == null)
                            {
                                continue;
                            }
                            foreach (string clipName in category.Animations)
                            {
                                // Cached by name, so each clip is loaded from Resources at most
                                // once across all soldiers.
                                AnimationClip clip = LoadClip(clipName);
                                // The indexer gives null when no clip of that name exists. Clips
                                // the model already has are kept as they are.
                                if (clip != null && soldier.Animation[clipName] == null)
                                {
                                    soldier.Animation.AddClip(clip, clipName);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Destroy()
        {
            // Projectile views are not children of the armies, so they are destroyed one by one
            // before the map is cleared.
            foreach (Projectile projectile in m_projectiles.Values)
            {
                projectile.View.Destroy();
            }
            m_projectiles.Clear();
            LeftArmy.Destroy();
            RightArmy.Destroy();
            SoldierEffectManager.Clear();
            BatchingGrass.Destroy();
            // Destroying the root also takes the three child nodes and everything under them.
            Object.Destroy(m_root);
        }

        private Transform CreateNode(string name)
        {
            Transform node = new GameObject(name).transform;
            node.parent = m_root.transform;
            node.localPosition = Vector3.zero;
            node.localRotation = Quaternion.identity;
            return node;
        }

        private AnimationClip LoadClip(string clipName)
        {
            AnimationClip clip;
            if (!m_preloadedClips.TryGetValue(clipName, out clip))
            {
                // The "as" cast gives null when the asset is missing or not a clip, and that null
                // is cached too.
                clip = Resources.Load("Battle/BA_animations/" + clipName) as AnimationClip;
                m_preloadedClips.Add(clipName, clip);
            }
            return clip;
        }

        /// <summary>
        /// A projectile flies from its start to its target on an arc over its flight time; once the
        /// model has landed it, the view plays its end (stuck, fallen, vanished) until done.
        /// Artillery shots leave their impact effect and flatten the grass in their radius. After a
        /// rewind, views of projectiles the model no longer has are dropped.
        /// </summary>
        private void UpdateProjectiles(bool timeLineJumpOccurred, float zoom)
        {
            // The IDs the model lists this frame. Any stored view not in this set has left flight.
            var inFlight = new HashSet<int>();
            foreach (ProjectileModel model in Model.Projectiles)
            {
                inFlight.Add(model.ID);
                Projectile projectile;
                // A view is built when the ID is new, or when the ID now belongs to a different
                // model object. In that case the old view is destroyed first and the entry is
                // replaced, even if it had landed.
                if (!m_projectiles.TryGetValue(model.ID, out projectile) || projectile.Model != model)
                {
                    if (projectile != null)
                    {
                        projectile.View.Destroy();
                    }
                    projectile = new Projectile { Model = model, View = new ProjectileView(model.CurrentState.Type, ProjectilesRootNode, this) };
                    m_projectiles[model.ID] = projectile;
                }
                // Every listed projectile is moved along its arc each frame.
                PlaceInFlight(projectile);
            }

            var finished = new List<int>();
            foreach (KeyValuePair<int, Projectile> pair in m_projectiles)
            {
                Projectile projectile = pair.Value;
                if (inFlight.Contains(pair.Key))
                {
                    continue;
                }
                // After a timeline jump, a projectile that never landed is dropped without landing
                // handling, so no javelin link, impact effect or grass removal. Ones that already
                // landed keep playing their end.
                if (timeLineJumpOccurred && !projectile.Landed)
                {
                    projectile.View.Destroy();
                    finished.Add(pair.Key);
                    continue;
                }
                // The first frame a projectile is unlisted counts as its landing.
                if (!projectile.Landed)
                {
                    projectile.Landed = true;
                    OnProjectileLanded(projectile);
                }
                // A true result means the end has finished playing, and the view is destroyed.
                if (projectile.View.FramestepUpdateEnd(projectile.Model, zoom))
                {
                    projectile.View.Destroy();
                    finished.Add(pair.Key);
                }
            }
            // Removal waits until the loop ends, because a Dictionary cannot be changed while it
            // is enumerated.
            foreach (int id in finished)
            {
                m_projectiles.Remove(id);
            }
        }

        private void PlaceInFlight(Projectile projectile)
        {
            ProjectileModel.StateInfo state = projectile.Model.CurrentState;
            float flightTime = (float)state.FlightTime;
            // The share of the flight already done. With FlightTime 2 and TimeLeft 0.5, t = 0.75.
            // A flight time of 0 puts the projectile at its target.
            float t = flightTime > 0.0f ? Mathf.Clamp01(1.0f - (float)state.TimeLeft / flightTime) : 1.0f;
            // A shot at a soldier follows the soldier's current position.
            Vector2D target = state.ToSoldier != null ? state.ToSoldier.Position : state.ToPosition;
            Vector3 from = GetTerrainPosition(state.FromPosition.ToVector3(), true) + Vector3.up * ProjectileStartHeight;
            Vector3 to = GetTerrainPosition(target.ToVector3(), true) + Vector3.up * ProjectileStartHeight;
            // The arc rises by the type's height per unit of distance: 4h·t·(1-t) is h at the top.
            float arc = ClientBattle.BattleSettings.GetProjectileHeight(state.Type) * (to - from).magnitude;
            Vector3 position = Vector3.Lerp(from, to, t) + Vector3.up * (4.0f * arc * t * (1.0f - t));
            // The derivative of the position with respect to t. Its upward part, 4·arc·(1-2t), is
            // positive on the way up, zero at the top and negative on the way down.
            Vector3 direction = (to - from) + Vector3.up * (4.0f * arc * (1.0f - 2.0f * t));

            Transform transform = projectile.View.Transform;
            transform.localPosition = position;
            // A zero direction (same start and target, no arc) cannot feed LookRotation, so the
            // previous rotation is kept.
            if (direction.sqrMagnitude > 0.0f)
            {
                // The view looks against the direction of travel, with a further 90 degree turn
                // about its own y axis.
                transform.localRotation = Quaternion.LookRotation(-direction.normalized) * Quaternion.Euler(0.0f, 90.0f, 0.0f);
            }
        }

        private void OnProjectileLanded(Projectile projectile)
        {
            ProjectileModel.StateInfo state = projectile.Model.CurrentState;
            // A javelin that hit a soldier is attached to that soldier's view. It is skipped if no
            // view is found for the soldier.
            if (state.Type == ProjectileType.Javelin && !state.Miss && state.ToSoldier != null)
            {
                SoldierView soldier = GetSoldier(state.ToSoldier.ID);
                if (soldier != null)
                {
                    projectile.View.LinkSoldier(soldier, state.Type);
                }
            }

            // A negative ArtilleryID marks a projectile that was not fired by artillery.
            if (state.ArtilleryID >= 0)
            {
                // Uses the target position, not the soldier, and converts to world because the
                // effect's position and the grass removal are given in world coordinates.
                Vector3 impact = GlobalPosition(GetTerrainPosition(state.ToPosition.ToVector3(), true));
                GameObject prefab = ClientBattle.BattleSettings.GetAOEProjectileImpactPrefab(state.Type, m_season);
                // With no prefab for this type and season there is no effect, but the grass is
                // still flattened.
                if (prefab != null)
                {
                    GameObject effect = Object.Instantiate(prefab) as GameObject;
                    effect.transform.parent = UnitFXRootNode;
                    effect.transform.position = impact;
                    Object.Destroy(effect, ImpactEffectTime);
                }
                BatchingGrass.RemoveGrassInRadius(impact, (float)state.DamageRadius);
            }
        }

        /// <summary>
        /// A power reaching a unit makes its soldiers glow in the power's colour (a war cry also
        /// hangs its icon over them); a unit that becomes frightened gets the exclamation icon.
        /// </summary>
        private void UpdateUnitEffects(ArmyView army)
        {
            ClientBattleSetup settings = ClientBattle.BattleSettings;
            foreach (UnitView unit in army.Units)
            {
                UnitModel model = unit.Model;
                UnitEffectState last;
                // On a miss, last keeps the default (0, false). A unit first seen with a used
                // power count above 0 and an active power therefore starts the effect at once.
                m_unitEffects.TryGetValue(model, out last);
                // A power starts only on a rise in the count while a power is active. A count
                // going from 2 to 3 with WarCry active starts it.
                bool powerStarted = model.CurrentState.UsedPowerCount > last.UsedPowerCount && model.CurrentState.ActivePowerType != PowerType.None;
                // Only the change from not frightened to frightened counts, so the icon is added
                // once per fright.
                bool frightened = model.Frightened && !last.Frightened;
                // Stored before the skip below, so the next frame always compares with this frame.
                m_unitEffects[model] = new UnitEffectState { UsedPowerCount = model.CurrentState.UsedPowerCount, Frightened = model.Frightened };
                if (!powerStarted && !frightened)
                {
                    continue;
                }

                foreach (SoldierView soldier in unit.Soldiers)
                {
                    // Only soldiers whose model is fighting get effects.
                    if (!soldier.Model.IsFighting)
                    {
                        continue;
                    }
                    GameObject soldierObject = soldier.Transform.gameObject;
                    if (powerStarted)
                    {
                        Color colour = settings.GetPowerColour(model.CurrentState.ActivePowerType);
                        // Each soldier gets its own random strength in the settings' range.
                        // Multiplying a Color scales all four channels, alpha included.
                        SoldierEffectManager.AddFresnel(soldierObject, soldier, colour * Random.Range(settings.FresnelEffectMin, settings.FresnelEffectMax));
                        if (model.CurrentState.ActivePowerType == PowerType.WarCry)
                        {
                            SoldierEffectManager.AddWarcry(soldierObject);
                        }
                    }
                    if (frightened)
                    {
                        SoldierEffectManager.AddExclamation(soldierObject);
                    }
                }
            }
        }
    }
}
