/*
 * Collects debug line segments as pairs of points and passes them to Unity's Debug.DrawLine when
 * Draw runs. Shapes are broken into segments and appended to one of two shared static lists. The
 * temporary list is emptied after each Draw, while the forever list is redrawn on every Draw and
 * never cleared here. Most add methods first require the global Enabled flag and membership of
 * their group in the enabled set, which starts with group 0. The public methods carry a
 * Conditional attribute, so calls to them are dropped from builds without TWD_DEBUG; the Enabled
 * property does not.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace KingdomsClient
{
    public static class DebugDraw
    {
        /// <summary>
        /// One endpoint of a segment. The lists hold segments as consecutive start/end pairs, and
        /// Draw takes the colour from the start point.
        /// </summary>
        private struct Point
        {
            public readonly Vector3 Pos;
            public readonly Color Colour;
            public Point(Vector3 p, Color c) { Pos = p; Colour = c; }
        }

        /// <summary>
        /// Segments drawn on the next Draw only and then cleared.
        /// </summary>
        private static readonly List<Point> m_templines = new List<Point>();
        /// <summary>
        /// Segments redrawn on every Draw; no method shown removes them.
        /// </summary>
        private static readonly List<Point> m_foreverlines = new List<Point>();

        /// <summary>
        /// Group numbers allowed to draw. It starts with group 0, which is the default group
        /// argument of the add methods.
        /// </summary>
        private static readonly List<int> m_enabledGroups = new List<int> { 0 };

        static DebugDraw()
        {
            // Drawing starts switched on.
            Enabled = true;
        }

        [Conditional("TWD_DEBUG")]
        public static void EnableGroup(int group, bool enable = true)
        {
            if (enable)
            {
                // The Contains check keeps each group listed once, so a single Remove call when
                // disabling takes it out completely.
                if (!m_enabledGroups.Contains(group))
                {
                    m_enabledGroups.Add(group);
                }
            }
            else
            {
                m_enabledGroups.Remove(group);
            }
        }

        [Conditional("TWD_DEBUG")]
        public static void AddLine(Vector3 start, Vector3 end, Color color, int group = 0)
        {
            // Skipped when drawing is globally off or when this group hasn't been enabled.
            if (!IsEnabled(group))
            {
                return;
            }

            AddLine(m_templines, start, end, color);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddRay(Vector3 start, Vector3 delta, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            // delta is an offset from start, not an end point.
            AddLine(m_templines, start, start + delta, color);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddBox(Vector3 min, Vector3 max, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            AddBox(m_templines, min, max, color);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddBox(Bounds bounds, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }
        }

        [Conditional("TWD_DEBUG")]
        public static void AddCircle(Vector3 pos, float radius, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            AddCircle(m_templines, pos, radius, color, true);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddSphere(Vector3 pos, float radius, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            // Approximates a sphere with two circles through pos, one in the XZ plane and one in
            // the XY plane.
            AddCircle(m_templines, pos, radius, color, true);
            AddCircle(m_templines, pos, radius, color, false);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddForeverLine(Vector2D start, Vector2D end, Color color)
        {
        }

        [Conditional("TWD_DEBUG")]
        public static void AddForeverLine(Vector3 start, Vector3 end, Color color)
        {
            // Unlike the other forever methods, this checks only the global flag and takes no
            // group.
            if (!Enabled)
            {
                return;
            }

            AddLine(m_foreverlines, start, end, color);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddForeverRay(Vector3 start, Vector3 delta, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            AddLine(m_foreverlines, start, start + delta, color);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddForeverBox(Vector3 min, Vector3 max, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            AddBox(m_foreverlines, min, max, color);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddForeverCircle(Vector3 pos, float radius, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            AddCircle(m_foreverlines, pos, radius, color, true);
        }

        [Conditional("TWD_DEBUG")]
        public static void AddForeverSphere(Vector3 pos, float radius, Color color, int group = 0)
        {
            if (!IsEnabled(group))
            {
                return;
            }

            AddCircle(m_foreverlines, pos, radius, color, true);
            AddCircle(m_foreverlines, pos, radius, color, false);
        }

        [Conditional("TWD_DEBUG")]
        public static void Draw()
        {
            if (!Enabled)
            {
                return;
            }

            // Steps by two because each segment is a start/end pair. The list length stays even
            // because the private helpers always add points in pairs.
            for (int i = 0; i < m_templines.Count; i += 2)
            {
                UnityEngine.Debug.DrawLine(m_templines[i].Pos, m_templines[i + 1].Pos, m_templines[i].Colour);
            }
            // Clearing after drawing makes temporary shapes last for one Draw, so they must be
            // added again before each Draw to stay visible.
            m_templines.Clear();

            for (int i = 0; i < m_foreverlines.Count; i += 2)
            {
                UnityEngine.Debug.DrawLine(m_foreverlines[i].Pos, m_foreverlines[i + 1].Pos, m_foreverlines[i].Colour);
            }
        }

        public static bool Enabled { get; set; }

        private static bool IsEnabled(int group)
        {
            // Both conditions must hold, so enabling a group has no effect while Enabled is false.
            return Enabled && m_enabledGroups.Contains(group);
        }

        private static void AddLine(List<Point> list, Vector3 start, Vector3 end, Color color)
        {
            list.Add(new Point(start, color));
            list.Add(new Point(end, color));
        }

        private static void AddBox(List<Point> list, Vector3 min, Vector3 max, Color color)
        {
            // Adds the twelve edges of the axis-aligned box from min to max: three from the min
            // corner, three from the max corner, and two from each of the three corners next to
            // min.
            AddLine(list, new Vector3(min.x, min.y, min.z), new Vector3(max.x, min.y, min.z), color);
            AddLine(list, new Vector3(min.x, min.y, min.z), new Vector3(min.x, max.y, min.z), color);
            AddLine(list, new Vector3(min.x, min.y, min.z), new Vector3(min.x, min.y, max.z), color);

            AddLine(list, new Vector3(max.x, min.y, min.z), new Vector3(max.x, max.y, min.z), color);
            AddLine(list, new Vector3(max.x, min.y, min.z), new Vector3(max.x, min.y, max.z), color);

            AddLine(list, new Vector3(min.x, max.y, min.z), new Vector3(max.x, max.y, min.z), color);
            AddLine(list, new Vector3(min.x, max.y, min.z), new Vector3(min.x, max.y, max.z), color);

            AddLine(list, new Vector3(min.x, min.y, max.z), new Vector3(max.x, min.y, max.z), color);
            AddLine(list, new Vector3(min.x, min.y, max.z), new Vector3(min.x, max.y, max.z), color);

            AddLine(list, new Vector3(max.x, max.y, max.z), new Vector3(min.x, max.y, max.z), color);
            AddLine(list, new Vector3(max.x, max.y, max.z), new Vector3(max.x, min.y, max.z), color);
            AddLine(list, new Vector3(max.x, max.y, max.z), new Vector3(max.x, max.y, min.z), color);
        }

        private static void AddCircle(List<Point> list, Vector3 pos, float radius, Color color, bool horizontal)
        {
            Vector3 last = Vector3.zero;

            // Samples every 8 degrees up to and including 360, giving 46 points and 45 segments;
            // the 360 sample lands on the first point and closes the loop.
            for (int degree = 0; degree <= 360; degree += 8)
            {
                float theta = degree * (Mathf.PI / 180f);
                float circleX = Mathf.Cos(theta) * radius;
                float circleY = Mathf.Sin(theta) * radius;
                // When horizontal, the sine part goes on z, making a circle in the XZ plane;
                // otherwise it goes on y, in the XY plane.
                Vector3 pt = pos + new Vector3(circleX, horizontal ? 0 : circleY, horizontal ? circleY : 0);

                // The first sample has no previous point, so segments begin at the second sample.
                if (degree != 0)
                {
                    list.Add(new Point(last, color));
                    list.Add(new Point(pt, color));
                }
                last = pt;
            }
        }
    }
}
