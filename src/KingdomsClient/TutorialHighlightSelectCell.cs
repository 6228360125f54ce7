/*
 * Draws the tutorial's "select this cell" highlight, a coloured 3D marker with a bobbing arrow
 * above it. It uses the same colour cycling, arrow handling and cell-height placement as the hold
 * highlight, but keeps a fixed scale with no pulse. Update always returns false, and Destroy also
 * removes the owned arrow.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class TutorialHighlightSelectCell : AnimatedIcon3D
    {
        private readonly ClientGridCell m_cell;

        private readonly AnimatedIcon m_arrow;

        public TutorialHighlightSelectCell(ClientGridCell cell) : base(ClientRealm.RealmUISettings.TutorialHighlightPrefab)
        {
            m_cell = cell;

            m_arrow = new TutorialArrowAnimatedIcon(m_cell);
        }

        public override void Destroy()
        {
            base.Destroy();

            m_arrow.Destroy();
        }

        public override bool Update()
        {
            float totalSequenceTime = 0.0f;
            foreach(HighlightColorSequence sequence in ClientRealm.RealmUISettings.TutorialHighlightColorSequence)
            {
                totalSequenceTime += sequence.TweenTime;
            }

            Color col = Color.white;

            // Takes the time modulo the length of the whole sequence and finds the segment that
            // holds it. The lerped colour then goes to the arrow and to every child renderer.
            float t = Time.time % totalSequenceTime;
            foreach (HighlightColorSequence sequence in ClientRealm.RealmUISettings.TutorialHighlightColorSequence)
            {
                t -= sequence.TweenTime;
                if(t <= 0.0f)
                {
                    t += sequence.TweenTime;
                    float r = t / sequence.TweenTime;
                    col = Color.Lerp(sequence.ColorA, sequence.ColorB, r);
                    col.a = 1.0f; // Ensure Alpha Value is set back after the joint colours alpha were lerped.
                    break;
                }
            }

            m_arrow.Update();
            ((TutorialArrowAnimatedIcon) m_arrow).Color = col;

            Vector3 pos = m_cell.Position;
            // Castles sink 5.4 units; water cells rise to the water's surface. Every cell then
            // gets the extra half-unit lift.
            if (m_cell.IsCastle)
            {
                pos += Vector3.down * 5.4f;
            }
            else if (m_cell.HasWater)
            {
                float heightOffset = (m_cell.WaterPoolHeight - m_cell.Height);
                pos.y = pos.y + heightOffset + 1.0f;
                m_gameObject.transform.position = pos;

                m_gameObject.transform.position += new Vector3(0.0f, heightOffset + 1.0f, 0.0f);
            }

            pos.y = pos.y + 0.5f;
            m_gameObject.transform.position = pos;

            // A Base cell uses full size, and any other cell 71.5%.
            Vector3 scale = m_cell.CellType == GridCellType.Base ? Vector3.one : Vector3.one * 0.715f;
            m_gameObject.transform.localScale = scale;

            foreach(Transform child in m_gameObject.transform)
            {
                child.gameObject.GetComponent<Renderer>().material.color = col;
            }

            return false;
        }
    }
}
