/*
 * Edits graphics and audio options on a working copy of the client's settings and applies that
 * copy only on Apply. `Setup` copies `Client.Instance.OptionsSettings` into `m_originalSettings`
 * and `m_newSettings`, then pushes each value through a private setter that updates both the
 * working copy and its widget. Volume changes also go straight to the sound engine so they are
 * heard at once, which is why Back restores the original percentages. Every frame,
 * `PanelFrameStepUpdate` enables Apply when the two settings differ and enables each previous/next
 * button only when a valid step exists in that direction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class GameOptionsPanel : GamePanel
    {
        /// <summary>
        /// One option row: its root object, the label showing the current value, and the buttons
        /// that step the value down or up; `Active` shows or hides the whole row.
        /// </summary>
        private class Setting
        {
            public GameObject GameObject { get; set; }
            public UILabel ValueLabel { get; set; }
            public UIButton PrevButton { get; set; }
            public UIButton NextButton { get; set; }

            public bool Active { set { NGUITools.SetActive(GameObject, value); } }
        }

        /// <summary>
        /// Display labels indexed by quality index 0 to 4; `QualityIndex` looks up its label here.
        /// </summary>
        private static readonly LocalizedStringID[] ms_qualityLabels = new LocalizedStringID[]
        {
            LocalizedStringID.Options_Quality_VeryLow,
            LocalizedStringID.Options_Quality_Low,
            LocalizedStringID.Options_Quality_Medium,
            LocalizedStringID.Options_Quality_High,
            LocalizedStringID.Options_Quality_VeryHigh
        };

        private readonly UIToggle m_vsyncToggle;
        private readonly UIToggle m_fullscreenToggle;

        private readonly Setting m_resolutionSetting;
        private readonly Setting m_qualitySetting;
        private readonly UIButton m_applyButton;

        private readonly UISlider m_musicVolumeSlider;
        private readonly UISlider m_sfxVolumeSlider;

        private OptionsSettings m_originalSettings;
        private OptionsSettings m_newSettings;

        public GameOptionsPanel(PanelManager panelManager) : base(panelManager, GamePanelType.GameOptionsPanel)
        {
            SetTitle(LocalizedStringID.Options_Title);

            // Full-screen, VSync and resolution widgets are created only on desktop, so on other
            // platforms those fields stay null.
            if(Client.IsDesktop)
            {
                m_fullscreenToggle = InitialiseToggle("FullScreenTitle", LocalizedStringID.Options_FullScreen, "FullScreenToggle", OnFullScreenToggleClicked);
                m_vsyncToggle = InitialiseToggle("VSyncTitle", LocalizedStringID.Options_VSync, "VSyncToggle", OnVSyncToggleClicked);
                m_resolutionSetting = InitialiseSetting("Resolution", LocalizedStringID.Options_Header_ScreenResolution, OnNextResolutionClicked, OnPreviousResolutionClicked);
            }

            m_qualitySetting = InitialiseSetting("Quality", LocalizedStringID.Options_Header_Quality, OnNextQualityClicked, OnPreviousQualityClicked);
            // On iOS or with a custom quality type the quality row is hidden and the field is set
            // to null, and `Setup` and the frame update both skip the quality row when the field
            // is null.
            if(Client.IsIos || QualityTypeInfo.IsCustomQuality(Client.ClientSettings.Quality))
            {
                //hide quality setting for ios and non-standard quality builds
                NGUITools.SetActive(m_qualitySetting.GameObject, false);
                m_qualitySetting = null;
            }

            Transform gridTransform = TransformHelpers.FindIncludingInactive(Transform, "Grid");
            if(gridTransform != null)
            {
                // Repositions after the quality row may have been hidden, so the grid's layout
                // matches the rows left active.
                gridTransform.GetComponent<UIGridExtended>().Reposition();
            }

            m_musicVolumeSlider = InitialiseSlider("MusicVolumeSlider", OnMusicVolumeChanged, "Title", LocalizedStringID.Options_Header_Music);
            m_sfxVolumeSlider = InitialiseSlider("SFXVolumeSlider", OnSFXVolumeChanged, "Title", LocalizedStringID.Options_Header_SoundEffects);
            
            InitialiseButton("EULA", OnEULAClicked, null, LocalizedStringID.Options_Action_Legal);
            InitialiseButton("Back", OnBackClicked);
            InitialiseButton("Credits", OnCreditsClicked, null, LocalizedStringID.Options_Action_Credits);
            m_applyButton = InitialiseButton("Apply", OnApplyClicked, null, LocalizedStringID.UI_Action_Apply);
        }

        /// <summary>
        /// Finds the row by name even when it is inactive, sets the row's Title child label, and
        /// finds the Next and Previous buttons under that row.
        /// </summary>
        private Setting InitialiseSetting(string gameObjectName, LocalizedStringID stringID, UIButtonClick.Clicked nextClicked, UIButtonClick.Clicked prevClicked)
        {
            Transform transform = TransformHelpers.FindIncludingInactive(Transform, gameObjectName);
            InitialiseLabel("Title", stringID, transform);
            Setting setting = new Setting
            {
                GameObject = transform.gameObject,
                ValueLabel = InitialiseLabel(gameObjectName, stringID),
                NextButton = InitialiseButton("Next", nextClicked, null, null, 0, transform),
                PrevButton = InitialiseButton("Previous", prevClicked, null, null, 0, transform)
            };
            return setting;
        }

        private void OnCreditsClicked(GameObject button)
        {
            m_panelManager.ShowCreditsPanel();
        }

        private void OnEULAClicked(GameObject button)
        {
            if(GamePanelManager != null)
            {
                GamePanelManager.HideCurrentPanel();
            }

            // All three documents are offered, and 0 is passed as the selection index into this
            // list.
            List<TermsOfServicePanel.TermsOfServiceSelectionType> selections = new List<TermsOfServicePanel.TermsOfServiceSelectionType>()
            {
                TermsOfServicePanel.TermsOfServiceSelectionType.TermsOfService,
                TermsOfServicePanel.TermsOfServiceSelectionType.EndUserLicenseAgreement,
                TermsOfServicePanel.TermsOfServiceSelectionType.PrivacyPolicy
            };
            m_panelManager.ShowTermsOfServicePanel(selections, 0);
        }

        private void OnApplyClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
            // Only here does the working copy replace the client's settings.
            Client.Instance.OptionsSettings = m_newSettings;
        }

        private void OnMusicVolumeChanged(float newValue)
        {
            // Slider values are scaled and truncated: 0.456 gives 45.6, which becomes 45.
            int newPercent = (int)(100f * newValue);
            MusicPercent = newPercent;
        }

        private void OnSFXVolumeChanged(float newValue)
        {
            int newPercent = (int)(100f * newValue);
            SoundPercent = newPercent;
        }

        /// <summary>
        /// Volume was applied live while the sliders moved, so the original percentages are
        /// restored; the working copy is not stored and the game menu is shown again.
        /// </summary>
        private void OnBackClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
            SoundEngine.SetListenerMusicPercent(m_originalSettings.MusicPercent);
            SoundEngine.SetListenerSoundPercent(m_originalSettings.SoundPercent);
            m_panelManager.ShowGameMenuPanel();
        }

        private int MusicPercent
        {
            // Keeps four things in step: the working copy, the "N%" label under the slider, the
            // slider position (45 becomes 0.45), and the sound engine's music level.
            set
            {
                m_newSettings.MusicPercent = value;
                InitialiseLabel("Value", value + "%", m_musicVolumeSlider.transform);
                m_musicVolumeSlider.value = value / 100f;
                SoundEngine.SetListenerMusicPercent(value);
            }
        }

        private int SoundPercent
        {
            set
            {
                m_newSettings.SoundPercent = value;
                InitialiseLabel("Value", value + "%", m_sfxVolumeSlider.transform);
                m_sfxVolumeSlider.value = value / 100f;
                SoundEngine.SetListenerSoundPercent(value);
            }
        }

        private int QualityIndex
        {
            set
            {
                // Stores the index, then shows the matching entry of `ms_qualityLabels`.
                m_newSettings.QualityIndex = value;
                LocalizeLabel(m_qualitySetting.ValueLabel, ms_qualityLabels[m_newSettings.QualityIndex]);
            }
        }

        private int QualityCount
        {
            // Allows 4 levels on Android devices with 1 GB or less and 5 elsewhere, so on those
            // devices the buttons never reach index 4 (very high).
            get { return Client.IsOneGigOrLowerAndroidDevice ? 4 : 5; }
        }

        private bool IsValidQualityIndex(int qualityIndex)
        {
            return (0 <= qualityIndex) && (qualityIndex < QualityCount);
        }

        private void OnNextQualityClicked(GameObject button)
        {
            // The pre-increment writes to the working copy first, then `Min` clamps it and the
            // setter stores the result. With a count of 5 at index 4: `++` gives 5, `Min(4, 5)`
            // gives 4, and 4 is stored.
            int maxIndex = QualityCount - 1;
            QualityIndex = Mathf.Min(maxIndex, ++m_newSettings.QualityIndex);
        }

        private void OnPreviousQualityClicked(GameObject button)
        {
            int minIndex = 0;
            // Mirrors the next handler: at index 0 the decrement gives -1, `Max(0, -1)` gives 0,
            // and 0 is stored.
            QualityIndex = Mathf.Max(minIndex, --m_newSettings.QualityIndex);
        }

        private void OnFullScreenToggleClicked(bool value)
        {
            FullScreen = value;
        }

        private void OnVSyncToggleClicked(bool value)
        {
            VSync = value;
        }
        
        private void OnNextResolutionClicked(GameObject button)
        {
            // The helper returns -1 when no valid index lies further up; in that case the click
            // changes nothing.
            int newIndex = GetNextValidResolutionIndex(m_newSettings.ResolutionIndex);
            if (newIndex >= 0)
            {
                m_newSettings.ResolutionIndex = newIndex;
                ResolutionIndex = newIndex;
            }
        }

        private void OnPreviousResolutionClicked(GameObject button)
        {
            int newIndex = GetPrevValidResolutionIndex(m_newSettings.ResolutionIndex);
            if (newIndex >= 0)
            {
                m_newSettings.ResolutionIndex = newIndex;
                ResolutionIndex = newIndex;
            }
        }

        /// <summary>
        /// Updates the working copy and keeps the toggle in step, for example when `Setup` loads a
        /// stored value.
        /// </summary>
        private bool FullScreen
        {
            set
            {
                m_newSettings.FullScreen = value;
                m_fullscreenToggle.value = value;
            }
        }

        private bool VSync
        {
            set
            {
                m_newSettings.VSync = value;
                m_vsyncToggle.value = value;
            }
        }

        private int ResolutionIndex
        {
            set
            {
                m_newSettings.ResolutionIndex = value;
                // Uses the index directly into `Resolution.ResolutionInfos` and shows it as, for
                // example, "1920 X 1080".
                UnityEngine.Resolution r = Resolution.ResolutionInfos[value];
                m_resolutionSetting.ValueLabel.text = r.width + " X " + r.height;
            }
        }

        private static int GetPrevValidResolutionIndex(int index)
        {
            // Moves down one step at a time, skipping indexes that `IsValidResolution` rejects.
            // From 3, with 2 invalid and 1 valid, it returns 1; from 0 it returns -1 straight
            // away.
            do
            {
                --index;
                if (index < 0)
                {
                    return -1;
                }
            } while(!Resolution.IsValidResolution(index));
            return index;
        }

        private int GetNextValidResolutionIndex(int index)
        {
            // Moves up, skipping invalid indexes, and returns -1 once it passes the last entry of
            // `ResolutionInfos`.
            do
            {
                ++index;
                if (index >= Resolution.ResolutionInfos.Length)
                {
                    return -1;
                }
            } while(!Resolution.IsValidResolution(index));
            return index;
        }

        public void Setup()
        {
            // Both fields start from the same current settings, so Apply starts disabled until an
            // edit makes them differ.
            m_originalSettings = Client.Instance.OptionsSettings;
            m_newSettings = m_originalSettings;
            
            if(m_qualitySetting != null)
            {
                QualityIndex = m_newSettings.QualityIndex;
            }

            // Resolution, full-screen and VSync are loaded only for the Windows quality type; the
            // frame update uses the same check.
            if(QualityTypeInfo.IsWindows(Client.ClientSettings.Quality))
            {
                ResolutionIndex = m_newSettings.ResolutionIndex;
                FullScreen = m_newSettings.FullScreen;
                VSync = m_newSettings.VSync;
            }

            // Setting the volumes here also sends them to the sound engine, matching what is heard
            // to the stored values.
            MusicPercent = m_newSettings.MusicPercent;
            SoundPercent = m_newSettings.SoundPercent;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Reads the settings stored by `Setup`; the comparison uses the `!=` operator of
            // `OptionsSettings`.
            m_applyButton.isEnabled = m_newSettings != m_originalSettings;

            if(m_qualitySetting != null)
            {
                // A button is enabled only when one step in its direction stays within 0 to
                // `QualityCount` - 1. At index 0, Previous checks -1 and is disabled.
                m_qualitySetting.PrevButton.isEnabled = IsValidQualityIndex(m_newSettings.QualityIndex - 1);
                m_qualitySetting.NextButton.isEnabled = IsValidQualityIndex(m_newSettings.QualityIndex + 1);
            }

            if (QualityTypeInfo.IsWindows(Client.ClientSettings.Quality))
            {
                // Runs the same searches the click handlers use, so a button is enabled exactly
                // when its click would find a valid resolution.
                m_resolutionSetting.PrevButton.isEnabled = GetPrevValidResolutionIndex(m_newSettings.ResolutionIndex) >= 0;
                m_resolutionSetting.NextButton.isEnabled = GetNextValidResolutionIndex(m_newSettings.ResolutionIndex) >= 0;
            }
        }
    }
}
