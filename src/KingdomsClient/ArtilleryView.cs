/*
 * Shows one artillery piece. The constructor places its model on the terrain facing across the
 * field, gathers the transforms projectiles launch from and creates a hidden impact marker. Each
 * FramestepUpdate compares the active projectile count with the last frame's to trigger the fire
 * animation. It then places and tints the marker at the first resolvable projectile's target.
 * GetProjectileTransform maps a projectile id to a launch transform, and Destroy removes the
 * created objects and the marker's private material.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Client-side view of an artillery unit
    /// </summary>
    public class ArtilleryView : TroopView
    {
        string m_animationName;
        Transform m_transform;
        GameObject m_impactIcon;
        Projector m_impactIconProjector;
        Transform[] m_transformProjectiles;
        /// <summary>
        /// Active projectile count seen at the previous update; a rise means a new shot was fired.
        /// </summary>
        int m_projectileCountLast;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArtilleryView(ArtilleryModel model, ArmyView army, Transform parentNode)
            : base(army)
        {
            Model = model;

            // create the respective object
            GameObject sourceObject = ArmyView.LoadUnitResource(model.Type);
            m_transform = (Object.Instantiate(sourceObject) as GameObject).transform;
            m_transform.parent = parentNode;
            m_transform.localPosition = army.GetLocalTerrainPosition(model.Position.ToVector3());
            // Left-side pieces turn +90 degrees about Y and right-side pieces -90, so each faces
            // across the field; the name gets an L or R suffix.
            m_transform.localRotation = Quaternion.Euler(0f, (float)(army.Model.Side == SideType.Left ? 90 : -90), 0f);
            m_transform.gameObject.name = sourceObject.name + (army.Model.Side == SideType.Left ? " L" : " R");
            CentrePosition = m_transform.localPosition;

            string projectileTransformName = "Projectile";
            // A ballista model holds several launchers as children, so one Projectile transform is
            // found under each child; other types use a single Projectile found anywhere under the
            // root.
            if (Model.Type == UnitType.Ballista)
            {
                m_transformProjectiles = new Transform[m_transform.childCount];
                for (int i = 0; i != m_transform.childCount; ++i)
                {
                    m_transformProjectiles[i] = TransformHelpers.FindIncludingInactive(m_transform.GetChild(i), projectileTransformName);
                }
            }
            else
            {
                m_transformProjectiles = new Transform[1];
                m_transformProjectiles[0] = TransformHelpers.FindIncludingInactive(m_transform, projectileTransformName);
            }

            // create icon for the target tile and hide
            m_impactIcon = Object.Instantiate(ClientBattle.BattleSettings.GetTargetPositionPrefab(model.Type)) as GameObject;
            m_impactIcon.transform.parent = ClientBattle.UI3DGroup.transform;
            m_impactIcon.SetActive(false);
            m_impactIconProjector = m_impactIcon.GetComponent<Projector>();
            // The projector material is cloned so colour changes made in FramestepUpdate touch
            // only this marker; Destroy frees the clone.
            m_impactIconProjector.material = Object.Instantiate(m_impactIconProjector.material) as Material;

            // play the fire animation ready for the level start
            m_animationName = "fire";
            if (m_transform.GetComponent<Animation>())
            {
                // Starting the fire clip one frame before its end makes the piece show the clip's
                // final pose at level start instead of a shot. Without an Animation on the root,
                // each child is set up the same way, and each child is then expected to have one.
                m_transform.GetComponent<Animation>()[m_animationName].time = m_transform.GetComponent<Animation>()[m_animationName].length - Time.deltaTime;
                m_transform.GetComponent<Animation>().Play(m_animationName);
            }
            else
            {
                for (int i = 0; i != m_transform.childCount; ++i)
                {
                    Animation anim = m_transform.GetChild(i).transform.GetComponent<Animation>();
                    anim[m_animationName].time = anim[m_animationName].length - Time.deltaTime;
                    anim.Play(m_animationName);
                }
            }
        }

        #region Properties

        /// <summary>
        /// Underlying model
        /// </summary>
        public ArtilleryModel Model { get; private set; }

        /// <summary>
        /// Convenience method to access the underlying unit type
        /// </summary>
        public override UnitType Type { get { return Model.Type; } }

        /// <summary>
        /// Unique ID of this unit
        /// </summary>
        public override int ID { get { return Model.ID; } }

        #endregion

        public void Destroy()
        {
            Object.Destroy(m_transform.gameObject);
            Object.Destroy(m_impactIconProjector.material);
            Object.Destroy(m_impactIcon);
            m_impactIconProjector.material = null;
        }

        /// <summary>
        /// Update the view to match the current model state, including artillery projectiles
        /// </summary>
        public void FramestepUpdate()
        {
            // Only a rise in the count plays the fire clip; a fall just updates the stored count.
            if (Model.CurrentState.ActiveProjectileIDs.Count != m_projectileCountLast)
            {
                if (Model.CurrentState.ActiveProjectileIDs.Count > m_projectileCountLast)
                {
                    // play a nice firing animation
                    if (m_transform.GetComponent<Animation>())
                    {
                        m_transform.GetComponent<Animation>().Play(m_animationName);
                    }
                    else
                    {
                        for (int i = 0; i != m_transform.childCount; ++i)
                        {
                            Animation anim = m_transform.GetChild(i).transform.GetComponent<Animation>();
                            anim.Play(m_animationName);
                        }
                    }
                }

                m_projectileCountLast = Model.CurrentState.ActiveProjectileIDs.Count;
            }

            // update the target icon
            if (Model.CurrentState.ActiveProjectileIDs.Count == 0)
            {
                m_impactIcon.SetActive(false);
                return;
            }

            // Only the first active id that the battlefield still resolves to a projectile drives
            // the marker; if none resolves the marker is hidden.
            bool projectileFound = false;
            foreach (int projectileID in Model.CurrentState.ActiveProjectileIDs)
            {
                ProjectileModel projectile = Model.Army.Battlefield.GetProjectile(projectileID);
                if (projectile != null)
                {
                    projectileFound = true;
                    // A projectile aimed at a soldier tracks that soldier's position, a ballista
                    // bolt uses the artillery's own target position, and any other projectile uses
                    // its ToPosition.
                    Vector2D targetPosition = projectile.CurrentState.ToSoldier != null
                                            ? projectile.CurrentState.ToSoldier.Position
                            : projectile.CurrentState.Type == ProjectileType.BallistaBolt
                                            ? Model.CurrentState.TargetPosition
                                            : projectile.CurrentState.ToPosition;
                    Vector3 targetPositionLocal = Army.GetLocalTerrainPosition(targetPosition.ToVector3());

                    bool scoutBonus = projectile.CurrentState.ScoutBonus;
                    m_impactIcon.transform.localPosition = targetPositionLocal + ClientBattle.ProjectorOffset;
                    // Marker size is 1.13 times the damage radius with a floor of 1: radius 3
                    // gives 3.39, radius 0.5 gives 1.13. Radius and colour both depend on the
                    // projectile's scout bonus.
                    m_impactIconProjector.orthographicSize = 1.13f * Mathf.Max(1.0f, (float)Model.DamageRadius(scoutBonus));
                    m_impactIconProjector.material.color = ClientBattle.BattleSettings.ArtilleryTargetedPositionColour(scoutBonus);
                    break;
                }
            }
            m_impactIcon.SetActive(projectileFound);
        }

        /// <summary>
        /// Get the respective transform for a given projectile id
        /// </summary>
        public Transform GetProjectileTransform(int projectileID)
        {
            if (Model.Type == UnitType.Ballista)
            {
                // For a ballista, the id's position in the active list picks a launcher, wrapping
                // by modulo; with three launchers, index 4 uses launcher 1. An id not in the list
                // gives an index equal to the list count.
                int index = 0;
                foreach (int id in Model.CurrentState.ActiveProjectileIDs)
                {
                    if (id == projectileID)
                    {
                        break;
                    }
                    ++index;
                }
                return m_transformProjectiles[index % m_transformProjectiles.Length];
            }
            else
            {
                return m_transformProjectiles[0];
            }
        }
    }
}
