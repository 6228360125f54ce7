/*
 * Records load-time profiling data. All methods except Get carry the Conditional TWD_FPS
 * attribute, so calls to them are compiled away unless that symbol is defined. Begin stores a
 * start time in milliseconds, End replaces it with the elapsed time, and Get returns seconds, or
 * -1 for an unknown name. DebugLogInit and DebugLogDone keep a stack of nested, colon-joined
 * labels for log lines.
 */
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace KingdomsClient
{
    public struct LoadTimes
    {
        static readonly Stack<string> m_folders = new Stack<string>();
        static readonly Stopwatch m_stopwatch = new Stopwatch();
        static Dictionary<string, float> m_sectionTime = new Dictionary<string, float>();

        [Conditional("TWD_FPS")]
        public static void Begin(string name)
        {
            // An elapsed time of zero means the stopwatch has not started yet, so the first Begin
            // starts it.
            if (m_stopwatch.ElapsedMilliseconds == 0)
            {
                m_stopwatch.Start();
            }
            if (m_sectionTime.ContainsKey(name))
            {
                m_sectionTime[name] = m_stopwatch.ElapsedMilliseconds;
            }
            else
            {
                m_sectionTime.Add(name, m_stopwatch.ElapsedMilliseconds);
            }
        }

        [Conditional("TWD_FPS")]
        public static void End(string name)
        {
            if (m_sectionTime.ContainsKey(name))
            {
                // An End with no matching Begin is ignored. For example, Begin at 1200 ms and End
                // at 1950 ms store 750, and Get returns 0.75.
                m_sectionTime[name] = m_stopwatch.ElapsedMilliseconds - m_sectionTime[name];
            }
        }

        public static float Get(string name)
        {
            if (m_sectionTime.ContainsKey(name))
            {
                return m_sectionTime[name] / 1000.0f;
            }
            return -1.0f;
        }

        [Conditional("TWD_FPS")]
        public static void DebugLog(string message)
        {
            Debug.Log("LT " + m_stopwatch.Elapsed + " " + message);
        }

        [Conditional("TWD_FPS")]
        public static void DebugLogInit(string message)
        {
            if (m_folders.Count == 0)
            {
                m_folders.Push(string.Empty);
            }
            // For example, Init "A" then Init "B" logs ":A" and then ":A:B"; each DebugLogDone
            // pops and logs the innermost label.
            string folder = m_folders.Peek() + ":" + message;
            Debug.Log("LT " + m_stopwatch.Elapsed + " Init" + folder);
            m_folders.Push(folder);
        }

        [Conditional("TWD_FPS")]
        public static void DebugLogDone()
        {
            string folder = m_folders.Pop();
            Debug.Log("LT " + m_stopwatch.Elapsed + " Done" + folder);
        }

    }
}
