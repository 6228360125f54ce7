/*
 * Plays a short unlock animation over a snapshot of the construction panel for a given set of
 * structure types. The constructor marks each structure button as locked, unlocking or available,
 * records the unlocking ones with their lock sprites, and then starts the clock. FrameStepUpdate
 * must be called each frame to step through a delay stage, a lock-break stage and a glow stage,
 * each timed from m_stageTimes. Finish can end the sequence early by clearing the glow and marking
 * it complete, after which the next update hides the snapshot.
 */
using UnityEngine;
using System.Collections.Generic;
using KingdomsClient;
using System;

namespace KingdomsRealm
{
    public class ConstructionPanelUnlockAnimator
    {
        public ConstructionPanelUnlockAnimator(ClientRealmState realmState,
                                                GameObject panelSnapshot,
                                                List<GridCellType> unlockTypes)
        {
            m_realmState = realmState;
            m_panelSnapshot = panelSnapshot;

            SetInitialButtonStates(unlockTypes);

            // The clock starts after the buttons are set up, so the initial delay is measured from
            // this point.
            m_startTime = Time.time;
        }

        public bool IsComplete
        {
            get;
            private set;
        }

        /// <summary>
        /// This can be called at any stage; it resets overbright to 0 so no button is left glowing.
        /// </summary>
        public void Finish()
        {
            foreach (KeyValuePair<GameObject, GameObject> buttonPair in m_unlockButtons)
            {
                GameObject button = (GameObject)buttonPair.Key;
                GameObject unlockSprite = (GameObject)buttonPair.Value;

                UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in sprites)
                {
                    if (sprite.gameObject != unlockSprite)
                    {
                        sprite.overbright = 0.0f;
                    }
                }
            }

            IsComplete = true;
        }

        public void FrameStepUpdate()
        {
            // The snapshot stays active while the animation runs and is deactivated on the first
            // update after completion.
            NGUITools.SetActive(m_panelSnapshot, !IsComplete);

            if (IsComplete)
            {
                return;
            }

            // Progress runs from 0 to 1 over the current stage's duration; with a 1 second stage,
            // 0.25 seconds in gives 0.25.
            float stageProgress = Mathf.Clamp01((Time.time - m_startTime) / m_stageTimes[(int)m_animStage]);

            switch (m_animStage)
            {
                case AnimStage.InitialDelay:
                    // Nothing
                    break;
                case AnimStage.LockBreak:
                    foreach (KeyValuePair<GameObject, GameObject> buttonPair in m_unlockButtons)
                    {
                        GameObject button = (GameObject)buttonPair.Key;
                        GameObject unlockSprite = (GameObject)buttonPair.Value;
                        // The lock grows from 1 to 5 times its size and fades out, because both
                        // colour and alpha scale toward zero; at progress 0.5 it is 3 times its
                        // size at half alpha.
                        unlockSprite.transform.localScale = Vector3.one + Vector3.one * 4.0f * stageProgress;
                        Color col = Color.white * (1.0f - stageProgress);
                        unlockSprite.GetComponent<UISprite>().color = col;
                        // Buttons that were disabled behind their locks become usable once the
                        // break starts.
                        button.GetComponent<UIButton>().isEnabled = true;
                    }
                    break;
                case AnimStage.Glow:
                    foreach (KeyValuePair<GameObject, GameObject> buttonPair in m_unlockButtons)
                    {
                        GameObject button = (GameObject)buttonPair.Key;
                        GameObject unlockSprite = (GameObject)buttonPair.Value;

                        UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
                        foreach (UISprite sprite in sprites)
                        {
                            if (sprite.gameObject != unlockSprite)
                            {
                                // The sine rises from 0 to full overbright at the halfway point
                                // and falls back to 0 at the end, leaving the lock sprite
                                // untouched.
                                sprite.overbright = Mathf.Sin(Mathf.PI * stageProgress);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            if (stageProgress >= 1.0f)
            {
                m_startTime = Time.time;

                // Advance to next stage
                AnimStage animStage = ++m_animStage;
                // Each stage indexes m_stageTimes, so that array needs one entry for each stage
                // before Count. After Glow the stage reaches Count and the animation is complete,
                // about three seconds in all.
                IsComplete = animStage >= AnimStage.Count;
            }
        }

        private void SetInitialButtonStates(List<GridCellType> unlockTypes)
        {
            UIButton[] buttons = m_panelSnapshot.GetComponentsInChildren<UIButton>();
            foreach (UIButton button in buttons)
            {
                if (button.gameObject.activeSelf == false)
                    continue;

                if (button.name.EndsWith("Tab"))
                {
                    // Not a structure type button
                    continue;
                }

                GridCellType gridCellType;

                // Buttons whose names do not parse as a GridCellType are skipped.
                try
                {
                    gridCellType = (GridCellType)Enum.Parse(typeof(GridCellType), button.name);
                }
                catch (System.Exception)
                {
                    continue;
                }

                bool unlock = unlockTypes.Contains(gridCellType);
                bool locked = !m_realmState.GatedContent.IsUnlocked(gridCellType);
                GameObject lockSprite = TransformHelpers.FindIncludingInactive(button.transform, "Lock").gameObject;
                // A lock is shown on buttons being unlocked as well as on ones still gated, so the
                // unlocking buttons start locked and disabled until the lock-break stage.
                NGUITools.SetActive(lockSprite, unlock || locked);
                button.GetComponent<UIButton>().isEnabled = !NGUITools.GetActive(lockSprite);

                if (unlock)
                {
                    m_unlockButtons.Add(button.gameObject, lockSprite);
                }
            }
        }

        /// <summary>
        /// Stages run in declaration order; Count only marks the end.
        /// </summary>
        private enum AnimStage
        {
            InitialDelay,
            LockBreak,
            Glow,
            Count
        }

        private float m_startTime;
        private AnimStage m_animStage;
        private readonly GameObject m_panelSnapshot;
        private readonly Dictionary<GameObject, GameObject> m_unlockButtons =
            new Dictionary<GameObject, GameObject>();

        private readonly float[] m_stageTimes =
        {
            1.0f,
            1.0f,
            1.0f
        };

        private readonly ClientRealmState m_realmState;
    };
}
