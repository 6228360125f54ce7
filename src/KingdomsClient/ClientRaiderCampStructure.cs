/*
 * Client-side display of a raider camp: it unpacks tribute, target and mission data from bit
 * fields of its cell's Invader value, turns its siege engine models to face a direction, and fires
 * animated projectiles at a neighbouring structure. CreateDisplay must run before progress
 * updates, because it is the only place that finds the neighbour UpdateAttackProjectiles aims at.
 * Each progress update moves the projectiles in flight, resolves those that have landed, then
 * launches one from every idle engine while the target shows a burning effect. The nested
 * Projectile class owns one spawned object and its arc.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientRaiderCampStructure : ClientStructure
    {
        /// <summary>
        /// Projectiles in flight; an entry leaves the list on impact or when the camp is destroyed.
        /// </summary>
        private readonly List<Projectile> m_projectiles = new List<Projectile>();
        /// <summary>
        /// Set only in CreateDisplay; stays null when no neighbour's Invader equals this cell's
        /// Key, and then no projectiles are launched.
        /// </summary>
        private GridCell m_target;

        public ClientRaiderCampStructure(RealmState realmState, GridCell cell) : base(realmState, cell)
        {}

        public int TributeCost
        {
            get
            {
                // The low 12 bits hold the base amount, so it is at most 4095. With an active
                // advisor whose Political effect is 20, a base of 1000 becomes 1000 * 0.8 = 800;
                // the final cast drops any fraction.
                int tributeAmount = (int)(this.GridCell.Invader & 4095);

                float percentFactor = this.RealmState.HasActiveAdvisor
                    ? 1f - this.RealmState.BattleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Political) / 100f
                    : 1f;

                return (int)(tributeAmount * percentFactor);
            }
        }

        public GridCell TargetCell
        {
            get
            {
                // X sits in bits 40-47 and Y in bits 48-55; a pair of zeros means no target, so
                // cell (0,0) reads as null.
                ulong targetX = (this.GridCell.Invader >> 40) & 255;
                ulong targetY = (this.GridCell.Invader >> 48) & 255;

                return targetX == 0 && targetY == 0 ? null : RealmState.HexGrid.GetCell((int) targetX, (int) targetY);
            }
        }

        public int Percentage
        {
            // Bits 16-22, giving a range of 0 to 127.
            get { return (int)((this.GridCell.Invader >> 16) & 127); }
        }

        public bool IsWall
        {
            get { return ((this.GridCell.Invader >> 23) & 1) == 1; }
        }

        /// <summary>
        /// Bits 24-31 give the number appended to the name, so a value of 3 yields Raider3.
        /// </summary>
        public string Mission
        {
            get { return "Raider" + ((this.GridCell.Invader >> 24) & 255); }
        }
        
        private int Orientation
        {
            // Bits 13-15, a value from 0 to 7 passed to HexDirection.ToUnityDegrees.
            get { return (int)((GridCell.Invader >> 13) & 7); }
        }
        
        public override void DestroySelf()
        {
            base.DestroySelf();
            
            // Destroying the objects alone would leave the dead entries in the list, so it is
            // cleared and later updates no longer step them.
            foreach (Projectile projectile in m_projectiles)
                projectile.Destroy();
            
            m_projectiles.Clear();
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();


            for (int i = 0; i < Model.transform.childCount; i++)
            {
                Transform child = Model.transform.GetChild(i);

                if (child.name.Contains("trebuchet") || child.name.Contains("mangonel"))
                {
                    // Only the yaw is replaced; the model's own tilt on x and z is kept.
                    Vector3 euler = child.eulerAngles;
                    int orientation = HexDirection.ToUnityDegrees(this.Orientation);

                    child.rotation = new Quaternion
                    {
                        eulerAngles = new Vector3(euler.x, orientation, euler.z)
                    };

                    // Starting each fire clip at a random point staggers the engines so they do
                    // not shoot in step.
                    child.GetComponent<Animation>()["fire"].time = Random.Range(
                        0f,
                        child.GetComponent<Animation>()["fire"].length
                    );
                }
            }

            foreach (GridCell cell in GridCell.Neighbours)
            {
                // If several neighbours match, the last one in Neighbours wins.
                if (cell.Invader == GridCell.Key)
                    m_target = cell;
            }
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            // In winter on a water cell the model is lifted to one unit above the cell's water
            // pool height.
            if (ClientRealmState.Season == SeasonType.Winter && GridCell.HasWater)
            {
                Vector3 displayPos = Model.transform.position;
                displayPos.y = this.ClientGridCell.WaterPoolHeight + 1;
                Model.transform.position = displayPos;
            }
        }

        protected override void UpdateProgressDisplay()
        {
            base.UpdateProgressDisplay();

            UpdateAttackProjectiles();
        }

        private void UpdateAttackProjectiles()
        {
            // Finished projectiles are gathered first, because removing from m_projectiles inside
            // its own foreach would throw.
            List<Projectile> removeProjectiles = new List<Projectile>();

            foreach (Projectile projectile in m_projectiles)
            {
                if (projectile.Update())
                    removeProjectiles.Add(projectile);
            }

            foreach (Projectile projectile in removeProjectiles)
            {
                projectile.Impact();
                m_projectiles.Remove(projectile);
            }

            if (m_target != null && m_target.HasStructure)
            {
                for (int i = 0; i < Model.transform.childCount; i++)
                {
                    Transform child = Model.transform.GetChild(i);

                    if (child.name.Contains("trebuchet") || child.name.Contains("mangonel"))
                    {
                        GameObject burning = ((ClientStructure) m_target.Structure).BurningRef;
                        Transform txTarget = ((ClientStructure) m_target.Structure).BurningTransform;

                        // An engine fires only while its fire clip is idle, giving one shot per
                        // play of the clip; the bool test on the GameObject fails when the target
                        // has no burning effect.
                        if (!child.GetComponent<Animation>().IsPlaying("fire") && burning)
                        {
                            // A random child of the burning effect is the aim point; its local
                            // position is mapped through the BurningTransform position and
                            // rotation at unit scale to get the world landing point.
                            Transform targetChild = burning.transform.GetChild(Random.Range(0, burning.transform.childCount));
                            child.GetComponent<Animation>().Play("fire");

                            Transform txStart = child.FindChild("Reference/Body/Arm/Projectile");
                            Matrix4x4 target = Matrix4x4.TRS(txTarget.position, txTarget.rotation, Vector3.one);

                            // Flight lasts 1.125 seconds, counted after the launch delay set
                            // inside Projectile.
                            Projectile projectile = new Projectile(child, txStart, target.MultiplyPoint(targetChild.localPosition), 1.125f);
                            m_projectiles.Add(projectile);

                            SoundEngine.TriggerOneShotSound("realm_projectile_fire", txStart.position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One spawned object travelling from an engine's arm to a fixed end point, parented under
        /// that engine.
        /// </summary>
        private class Projectile
        {
            private readonly GameObject m_projectile;
            private readonly Transform m_txStart;

            private readonly float m_timeTotal;
            private readonly Vector3 m_end;
            private Vector3 m_start;
            private float m_time;

            public Projectile(Transform parent, Transform txStart, Vector3 end, float time)
            {
                this.m_projectile = GameObject.Instantiate(ClientRealm.BurningSettings.Projectile);
                this.m_projectile.GetComponent<TrailRenderer>().time = 0.5f;
                this.m_projectile.transform.parent = parent;

                // Starting at -0.2 gives 0.2 seconds in which Update keeps the projectile on the
                // moving arm before it flies.
                this.m_time = -.2f;
                this.m_timeTotal = time;

                this.m_txStart = txStart;
                this.m_start = m_txStart.position;
                this.m_end = end;
                this.m_projectile.transform.position = this.m_start;
            }

            public void Destroy()
            {
                GameObject.Destroy(this.m_projectile);
            }

            public void Impact()
            {
                SoundEngine.TriggerOneShotSound("realm_projectile_impact", m_end);

                GameObject impact = GameObject.Instantiate(ClientRealm.BurningSettings.Impact);
                impact.transform.parent = this.m_projectile.transform.parent;
                impact.transform.position = this.m_end;

                // The mesh is hidden at once, but the object lives 0.5 seconds longer, the same as
                // its trail time, so the trail can fade.
                this.m_projectile.GetComponent<MeshRenderer>().enabled = false;
                GameObject.Destroy(this.m_projectile, 0.5f);
            }

            public bool Update()
            {
                this.m_time += Time.deltaTime;

                if (m_time < 0)
                {
                    this.m_projectile.transform.position = m_txStart.position;
                    // m_start follows the arm until launch, so the flight begins where the arm was
                    // at that moment.
                    this.m_start = m_txStart.position;
                }
                else
                {
                    this.m_projectile.transform.position = Vector3.Lerp(m_start, m_end, m_time/m_timeTotal);
                    // The sine adds an arc peaking 15 units up at mid-flight: with a total of
                    // 1.125, an m_time of 0.5625 gives t = 0.5 and sin = 1. Lerp clamps t at 1,
                    // and Update reports done once m_time reaches the total.
                    float sin = Mathf.Sin(Mathf.PI*(m_time/m_timeTotal));
                    this.m_projectile.transform.position += Vector3.up*sin*15;
                }

                return (m_time >= m_timeTotal);
            }
        }
    }
}
