/*
 * Drives the visual of one projectile at the end of its flight. The constructor instantiates the
 * prefab for the projectile type under the given node and records its base scale.
 * FramestepUpdateEnd runs a small state machine. Init decides whether the projectile falls or
 * vanishes at once, Update moves it under drag and gravity until it ray-hits the battlefield or
 * times out, Disappear counts down and then returns true, and Link leaves it alone. LinkSoldier
 * and ImpaleSoldier attach it to a soldier transform and put it in Link, where it stays until
 * Destroy removes the instance.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    public class ProjectileView
    {
        public ProjectileView(ProjectileType type, Transform parentNode, BattlefieldView battlefield)
        {
            var projectilePrefab = ClientBattle.BattleSettings.GetProjectilePrefab(type);

            m_battlefield = battlefield;
        
            m_transform = ((GameObject)Object.Instantiate(projectilePrefab)).transform;
            m_transform.parent = parentNode;
            m_transform.gameObject.name = projectilePrefab.name;
            // Kept as the base that AdjustProjectileTypes scales from, so repeated zoom updates do
            // not compound.
            m_scale = m_transform.localScale;

            m_stateUpdateEnd = ProjectileEndType.Init;
        }

        public Transform Transform
        {
            get { return m_transform; }
        }

        public void LinkSoldier(SoldierView toSoldier, ProjectileType type)
        {
            Vector3 endOffset = Vector3.zero;
            float centerOffset = 0;
            // Only centerOffset is used here, with zoom fixed at 0.5, which for arrows sets the
            // scale halfway between the zoomed and base scale.
            AdjustProjectileTypes(type, toSoldier, .5f, out endOffset, out centerOffset);

            // Mesh-based soldier techs stick the projectile to the spine bone. With sprites it
            // goes to Disappear with zero time, so FramestepUpdateEnd returns true on its next
            // call.
            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.None:
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    var size = m_transform.gameObject.GetComponent<Renderer>().bounds.size.x;
                    // The soldier's forward is negated when the local client ID is 0.
                    var forward = (ClientBattle.Instance.LocalClientID == 0 ? -toSoldier.Transform.forward : toSoldier.Transform.forward);
                    // Yaw from the forward vector's XZ angle: forward (0,0,1) gives atan2(1,0) =
                    // 90 degrees, so the yaw is -90.
                    m_transform.localRotation = Quaternion.Euler(0.0f, -Mathf.Rad2Deg * Mathf.Atan2(forward.z, forward.x), 0);
                    // Shifted along forward by the projectile's width times centerOffset: ±0.55 of
                    // the width for javelins, 0.25 for ballista bolts, and none for arrows and
                    // crossbow bolts.
                    m_transform.position = toSoldier.Spine2Transform.position + forward * size * centerOffset;
                    m_transform.parent = toSoldier.Spine2Transform;
                    m_stateUpdateEnd = ProjectileEndType.Link;
                    break;
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    m_stateUpdateEnd = ProjectileEndType.Disappear;
                    m_timeEnd = 0.0f;
                    break;
            }
        }

        public void ImpaleSoldier(SoldierView toSoldier)
        {
            // A projectile that is already linked is not moved or reparented again.
            if (m_stateUpdateEnd != ProjectileEndType.Link)
            {
                var reference = toSoldier.Transform.FindChild("Reference");

                m_transform.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                m_stateUpdateEnd = ProjectileEndType.Link;
                // The reference point is converted to battlefield-local space and pulled back by
                // 0.4 of its converted forward. The projectile then takes the soldier's current
                // rotation as yaw, with a 250 degree roll.
                m_transform.localPosition = m_battlefield.LocalPosition(reference.position);
                m_transform.localPosition -= m_battlefield.LocalPosition(reference.forward) * 0.4f;
                m_transform.localRotation = Quaternion.Euler(0, toSoldier.Model.CurrentState.Rotation, 250);
                m_transform.parent = reference;
            }
        }
        
        public bool FramestepUpdateEnd(ProjectileModel model, float zoom)
        {
            // The target view is looked up by ID in the battlefield; it is null when the
            // projectile has no target.
            var toSoldier = model.CurrentState.ToSoldier != null ? m_battlefield.GetSoldier(model.CurrentState.ToSoldier.ID) : null;
            Vector3 endOffset = Vector3.zero;
            float centerOffset = 0;
            AdjustProjectileTypes(model.CurrentState.Type, toSoldier, zoom, out endOffset, out centerOffset);

            switch (m_stateUpdateEnd)
            {
                case ProjectileEndType.Init:
                    m_transform.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    m_stateUpdateEnd = ProjectileEndType.Update;
                    // Default outcome: fall freely with a 10-second lifetime.
                    m_timeEnd = 10;
                    // The combined conditions reduce to a non-missing, non-ballista projectile
                    // with a known target. Such projectiles vanish after one frame's time, while
                    // misses, targetless shots and ballista bolts keep falling.
                    if (!model.CurrentState.Miss || toSoldier == null)
                    {
                        if (model.CurrentState.Type != ProjectileType.BallistaBolt)
                        {
                            if (toSoldier != null)
                            {
                                m_direction = Vector3.zero;
                                m_stateUpdateEnd = ProjectileEndType.Disappear;
                                m_timeEnd = Time.deltaTime;
                            }
                        }
                    }
                    break;

                case ProjectileEndType.Update:
                    // Drag takes off about half the velocity per second and the speed is capped at
                    // 20. Gravity of 10 per second squared then only turns the direction, because
                    // the vector is rescaled to the captured speed. Example at dt 0.1: (10,0,0)
                    // becomes (9.5,0,0), then (9.5,-1,0), then about (9.45,-0.99,0).
                    m_direction -= m_direction * Time.deltaTime * 0.5f;
                    var module = Mathf.Min(20.0f, m_direction.magnitude);
                    m_direction += -Vector3.up * Time.deltaTime * 10.0f;
                    var normalized = m_direction.normalized;

                    m_direction = normalized * module;

                    m_transform.localRotation = (Quaternion.LookRotation(-normalized) * Quaternion.Euler(0, 90.0f, 0));
                    RaycastHit hit;
                    var sizeProjectile = m_transform.gameObject.GetComponent<Renderer>().bounds.size.x;
                    // The ray covers 0.5 units, starting one unit back along the heading from the
                    // current position.
                    if (m_battlefield.RayCast(m_transform.localPosition - normalized, normalized, 0.5f, out hit, true))
                    {
                        // The rest point lies past the hit point by width × (|centerOffset| -
                        // 0.25). A ballista bolt (0.25) rests exactly at the hit, and an arrow (0)
                        // sits a quarter of its width short of it.
                        m_finalPosition = hit.point + normalized * (sizeProjectile * Mathf.Abs(centerOffset) - sizeProjectile * 0.25f);
                        // Rocks and jars are not planted and vanish after one second. Other
                        // projectiles are planted and stay for 30 seconds (ballista bolts) or 15
                        // seconds.
                        if (model.CurrentState.Type != ProjectileType.TrebuchetRock && model.CurrentState.Type != ProjectileType.MangonelJar)
                        {
                            m_direction = normalized * 0.1f;
                            m_transform.localPosition = m_finalPosition;
                            m_timeEnd = model.CurrentState.Type == ProjectileType.BallistaBolt ? 30 : 15;
                        }
                        else
                        {
                            m_timeEnd = 1.0f;
                        }

                        m_stateUpdateEnd = ProjectileEndType.Disappear;
                    }
                    else
                    {
                        // With no hit, the projectile keeps moving; once the 10-second lifetime
                        // runs out, it gets one more second before the caller is told it is done.
                        m_transform.localPosition += m_direction * Time.deltaTime;
                        m_timeEnd -= Time.deltaTime;
                        if (m_timeEnd < 0.0f)
                        {
                            m_timeEnd = 1.0f;
                            m_stateUpdateEnd = ProjectileEndType.Disappear;
                        }
                    }

                    break;

                case ProjectileEndType.Disappear:
                    m_timeEnd -= Time.deltaTime;
                    if (m_timeEnd < 0.0f)
                    {
                        // true tells the caller the projectile's visual is finished.
                        return true;
                    }
                    break;

                case ProjectileEndType.Link:
                    break;
            }

            return false;
        }

        public void Destroy()
        {
            Object.Destroy(m_transform.gameObject);
        }

        /// <summary>
        /// For arrows, the scale blends between the base scale times ArrowScaleZoom at zoom 0 and
        /// the plain base scale at zoom 1. endOffset gains 1.3 in height for targeted arrows and
        /// bolts, and 1.5 more for cavalry targets. For javelins, the sign of centerOffset depends
        /// on the local client ID.
        /// </summary>
        private void AdjustProjectileTypes(ProjectileType type, SoldierView toSoldier, float zoom, out Vector3 endOffset, out float centerOffset)
        {
            endOffset = Vector3.zero;
            centerOffset = 0.0f;

            switch (type)
            {
                case ProjectileType.Arrow:
                case ProjectileType.FlamingArrow:
                    m_transform.localScale = new Vector3(m_scale.x * ClientBattle.BattleSettings.ArrowScaleZoom.x,
                                                         m_scale.y * ClientBattle.BattleSettings.ArrowScaleZoom.y,
                                                         m_scale.z * ClientBattle.BattleSettings.ArrowScaleZoom.z) * (1.0f - zoom) + m_scale * zoom;
                    centerOffset = 0;
                    if (toSoldier != null)
                    {
                        endOffset.y += 1.3f;
                    }
                    break;
                case ProjectileType.BallistaBolt:
                    centerOffset = 0.25f;
                    if (toSoldier != null)
                    {
                        endOffset.y += 1.3f;
                    }
                    break;
                case ProjectileType.CrossbowBolt:
                    centerOffset = 0;
                    if (toSoldier != null)
                    {
                        endOffset.y += 1.3f;
                    }
                    break;
                case ProjectileType.Javelin:
                    centerOffset = ClientBattle.Instance.LocalClientID == 0 ? 0.55f : -0.55f;
                    if (toSoldier != null)
                    {
                        endOffset.y += 1.3f;
                    }
                    break;
            }

            // The cavalry lift applies to any projectile type with a target, including types the
            // switch does not list.
            if (toSoldier != null && toSoldier.Model.Unit.IsCavalry)
            {
                endOffset.y += 1.5f;
            }
        }

        private enum ProjectileEndType
        {
            Init,
            Update,
            Disappear,
            Link
        }

        private readonly BattlefieldView m_battlefield;

        private readonly Transform m_transform;
        private int m_activeParticles = 2;

        private Vector3 m_direction;
        private Vector3 m_finalPosition;

        private ProjectileEndType m_stateUpdateEnd;
        private float m_timeEnd;

        private Vector3 m_scale;

        private Vector3 m_startPosition;
        private bool m_firstStepFromArtillery;
    };
}
