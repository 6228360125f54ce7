/*
 * Manages short-lived visual effects on soldiers: pip icons above them and a fresnel colour flash.
 * The constructor finds the PipIcons group in the scene and its Exclamation and Warcry icons. The
 * Add methods append effects to two lists. Update, called each frame, updates every effect and
 * removes those whose Update returns false, calling Destroy on finished fresnel effects first.
 * Each FresnelEffect fades its colour out over the configured time by assigning fresnel materials
 * each frame, then restores the source materials at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class SoldierEffectManager
    {
        public SoldierEffectManager( )
        {
            m_iconsGroup = GameObject.Find("PipIcons");
            m_exclamationIcon = m_iconsGroup.transform.FindChild("Exclamation").gameObject;
            m_warcryIcon = m_iconsGroup.transform.FindChild("Warcry").gameObject;
        }

        public void DisableIconsGroup()
        {
            NGUITools.SetActive(m_iconsGroup, false);
        }

        public void AddFresnel(GameObject refLink, SoldierView soldier, Color effectColor)
        {
            // A colour with zero alpha adds no effect at all.
            if (effectColor.a > 0)
            {
                m_fresnelEffectList.Add(new FresnelEffect(refLink, soldier, effectColor));
            }
        }

        public SoldierPipEffect AddExclamation(GameObject refLink)
        {
            var effect = new SoldierPipEffect(refLink, m_exclamationIcon, true, 2.0f);
            m_pipEffectList.Add(effect);
            return effect;
        }

        public SoldierPipEffect AddWarcry(GameObject refLink)
        {
            var effect = new SoldierPipEffect(refLink, m_warcryIcon, true, 0.0f);
            // Unlike exclamations, warcries are scheduled for destruction after 15.0 as soon as
            // they are created.
            effect.Destroy(15.0f);
            m_pipEffectList.Add(effect);
            return effect;
        }

        /// <summary>
        /// Only pip effects are cleared; fresnel effects keep running until they finish.
        /// </summary>
        public void Clear()
        {
            foreach(var effect in m_pipEffectList)
            {
                effect.Destroy(0.0f);
            }
            m_pipEffectList.Clear();
        }

        public void Update( )
        {
            // The index advances only when the effect stays, because RemoveAt shifts the next
            // effect into slot i.
            for( int i = 0; i < m_pipEffectList.Count; )
            {
                if( !m_pipEffectList[i].Update() )
                {
                    m_pipEffectList.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }

            for( int i = 0; i < m_fresnelEffectList.Count; )
            {
                if( !m_fresnelEffectList[i].Update() )
                {
                    // Destroy runs before removal so that, under the SingleMeshEffect tech, the
                    // soldier's mesh is switched back off.
                    m_fresnelEffectList[i].Destroy();
                    m_fresnelEffectList.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        private readonly GameObject m_exclamationIcon;
        private readonly GameObject m_warcryIcon;
        private readonly GameObject m_iconsGroup;

        private readonly List<SoldierPipEffect> m_pipEffectList = new List<SoldierPipEffect>();
        private readonly List<FresnelEffect> m_fresnelEffectList = new List<FresnelEffect>();
    }

    public class FresnelEffect
    {
        public FresnelEffect(GameObject refLink, SoldierView soldier, Color color)
        {
            m_refLink = refLink;
            m_soldierView = soldier;
            m_color = color;
            m_renderers = m_refLink.GetComponentsInChildren<SkinnedMeshRenderer>();

            // Under SingleMeshEffect, the soldier's mesh is enabled for the effect's lifetime and
            // disabled again in Destroy.
            if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMeshEffect)
            {
                m_soldierView.EnableMesh(true);
            }
        }

        public void Destroy()
        {
            if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMeshEffect)
            {
                m_soldierView.EnableMesh(false);
            }
        }

        public bool Update()
        {
            // The renderers are fetched again each frame until at least one is found.
            if (m_renderers.Length == 0)
            {
                m_renderers = m_refLink.GetComponentsInChildren<SkinnedMeshRenderer>();
            }

            var intensity = ClientBattle.BattleSettings.FresnelEffectIntensity;
            // The easing input, 1 minus the clamped progress, falls from 1 to 0 over the effect.
            var dump = Easing.Function(Easing.Equation.CubicOut, 1.0f - Mathf.Clamp01(m_time), 0.0f, 1.0f, 1.0f);

            for (var i = 0; i < m_renderers.Length; ++i)
            {
                var mat = m_soldierView.GetMaterialFresnel(i);
                mat.SetVector("_FresnelColor", m_color * intensity * dump);
                m_renderers[ i ].material = mat;
            }

            // Progress is measured as a fraction of FresnelEffectTime: with a time of 0.5 at 60
            // frames per second, each frame adds about 0.033, so the effect ends after about 30
            // frames.
            m_time += Time.deltaTime / ClientBattle.BattleSettings.FresnelEffectTime;

            // At the end, the source materials are restored and false is returned, so the manager
            // destroys and drops the effect.
            if (m_time >= 1.0f)
            {
                for (var i = 0; i < m_renderers.Length; ++i)
                {
                    m_renderers[i].material = m_soldierView.GetMaterialSource(i);
                }
                return false;
            }

            return true;
        }

        public readonly SoldierView m_soldierView;
        private readonly GameObject m_refLink;
        private readonly Color m_color;
        private SkinnedMeshRenderer[] m_renderers;
        /// <summary>
        /// Progress from 0 upward; the effect ends at 1.
        /// </summary>
        private float m_time;
    }
}
