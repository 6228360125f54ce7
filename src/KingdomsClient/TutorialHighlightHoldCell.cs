/*
 * Draws a pulsing 3D highlight on a cell that the tutorial asks the player to press and hold,
 * together with a bobbing arrow that this highlight owns. Every Update cycles a colour through the
 * configured sequence and applies it to both the arrow and the highlight's renderers. It lifts the
 * highlight onto castles or water as needed and shrinks its footprint in step with the arrow's
 * bob. Update always returns false.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class TutorialHighlightHoldCell : AnimatedIcon3D
    {
        private readonly ClientGridCell m_cell;

        private readonly AnimatedIcon m_arrow;

        public TutorialHighlightHoldCell(ClientGridCell cell) : base(ClientRealm.RealmUISettings.TutorialHighlightPrefab)
        {
            m_cell = cell;

            m_arrow = new TutorialArrowAnimatedIcon(m_cell);
        }

        /// <summary>
        /// Destroys the owned arrow along with the highlight.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            m_arrow.Destroy();
        }

        public override bool Update()
        {
            // The total length of the sequence is recomputed every frame, so changes to the
            // settings take effect immediately.
            float totalSequenceTime = 0.0f;
            foreach (HighlightColorSequence sequence in ClientRealm.RealmUISettings.TutorialHighlightColorSequence)
            {
                totalSequenceTime += sequence.TweenTime;
            }

            Color col = Color.white;

            float t = Time.time % totalSequenceTime;
            // Walks the segments to find the one holding the current time. Example: tween times 1
            // and 2 give a total of 3; at time 4.5, t = 1.5, so the first segment leaves 0.5 and
            // the second gives r = 0.5 / 2 = 0.25.
            foreach (HighlightColorSequence sequence in ClientRealm.RealmUISettings.TutorialHighlightColorSequence)
            {
                t -= sequence.TweenTime;
                if (t <= 0.0f)
                {
                    t += sequence.TweenTime;
                    float r = t / sequence.TweenTime;
                    col = Color.Lerp(sequence.ColorA, sequence.ColorB, r);
                    col.a = 1.0f; // Ensure Alpha Value is set back after the joint colours alpha were lerped.
                    break;
                }
            }

            // The arrow is updated first so that Progress, read further down, belongs to this
            // frame.
            m_arrow.Update();
            ((TutorialArrowAnimatedIcon) m_arrow).Color = col;

            Vector3 pos = m_cell.Position;
            if (m_cell.IsCastle)
            {
                pos += Vector3.down * 5.4f;
            }
            else if (m_cell.HasWater)
            {
                // For a water cell, the highlight is raised to the water surface plus one unit,
                // before the shared half-unit lift below.
                float heightOffset = (m_cell.WaterPoolHeight - m_cell.Height);
                pos.y = pos.y + heightOffset + 1.0f;
                m_gameObject.transform.position = pos;

                m_gameObject.transform.position += new Vector3(0.0f, heightOffset + 1.0f, 0.0f);
            }

            pos.y += 0.5f;
            m_gameObject.transform.position = pos;

            Vector3 scale = m_cell.CellType == GridCellType.Base ? Vector3.one : Vector3.one * 0.715f;

            float barTime = ((TutorialArrowAnimatedIcon) m_arrow).Progress;
            // Scales the footprint along x and z from 25% to 100% with the arrow's Progress.
            // Progress 0.5 gives 0.625, and on a non-Base cell the result is 0.715 · 0.625 ≈
            // 0.447.
            float tickTargetScaleMod = 0.25f + (0.75f * barTime);
            scale.Scale(new Vector3(tickTargetScaleMod, 1f, tickTargetScaleMod));

            m_gameObject.transform.localScale = scale;

            foreach(Transform child in m_gameObject.transform)
            {
                child.gameObject.GetComponent<Renderer>().material.color = col;
            }

            return false;
        }
    }
}
