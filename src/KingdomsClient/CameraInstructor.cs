/*
 * Plays queued camera instructions in order, one at a time, driven by FrameStepUpdate each frame.
 * Taking an instruction resets its flags and locks camera input. A pan finishes when the realm
 * state calls OnPanComplete, and a wait finishes once enough frame time has built up. Input is
 * unlocked only when an instruction finishes with nothing queued behind it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Plays queued camera instructions one after the other: a pan to a cell, or a wait. The
    /// player's camera input is locked until the queue is done.
    /// </summary>
    public class CameraInstructor
    {
        readonly ClientRealmState m_realmState;
        readonly Queue<CameraInstruction> m_instructions = new Queue<CameraInstruction>();
        /// <summary>
        /// Null between instructions. IsProcessingInstructions also counts the queue, so it stays
        /// true across the gap.
        /// </summary>
        CameraInstruction m_current;
        bool m_started;
        bool m_finished;
        float m_waited;

        public CameraInstructor(ClientRealmState realmState)
        {
            m_realmState = realmState;
        }

        public bool IsProcessingInstructions
        {
            get { return m_current != null || m_instructions.Count > 0; }
        }

        /// <summary>
        /// Added to the back. Adding while one runs lengthens the run and keeps input locked.
        /// </summary>
        public void AddInstructions(params CameraInstruction[] instructions)
        {
            foreach (CameraInstruction instruction in instructions)
            {
                m_instructions.Enqueue(instruction);
            }
        }

        public void FrameStepUpdate()
        {
            if (m_current == null)
            {
                if (m_instructions.Count == 0)
                    return;
                m_current = m_instructions.Dequeue();
                m_started = false;
                m_finished = false;
                m_waited = 0f;
                m_realmState.LockCameraInput(true);
            }

            switch (m_current.Type)
            {
                case CameraInstructionType.Pan:
                    // A pan refused while another runs is tried again next frame.
                    if (!m_started)
                    {
                        // TryPanCamera returns false when it refuses the pan. Once it accepts,
                        // m_started stays set and the instruction waits for OnPanComplete.
                        m_started = m_realmState.TryPanCamera(((ClientGridCell)m_current.Cell).Position, m_current.Time, -1f, OnPanComplete);
                    }
                    break;
                case CameraInstructionType.Wait:
                    // Time.deltaTime is scaled frame time. A 2 second wait at 60 frames per second
                    // takes about 120 frames.
                    m_waited += Time.deltaTime;
                    m_finished = m_waited >= m_current.Time;
                    break;
            }

            // The next instruction is taken on the following frame, not this one. Input stays
            // locked through that frame because the queue is not empty.
            if (m_finished)
            {
                m_current = null;
                if (m_instructions.Count == 0)
                {
                    m_realmState.LockCameraInput(false);
                }
            }
        }

        void OnPanComplete()
        {
            m_finished = true;
        }
    }
}
