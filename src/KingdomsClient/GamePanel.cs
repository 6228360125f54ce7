using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Base of the realm and login panels. A panel wraps its scene node ("…Node"), fades in and
    /// out through the node's UIPanel alpha, and tells the GamePanelManager when it starts and
    /// finishes showing or hiding.
    /// </summary>
    public class GamePanel
    {
        //----------------------------------------------------------------------
        #region Types and fields

        public enum StateType
        {
            /// <summary>
            /// Never shown since the panel was created.
            /// </summary>
            None,
            Hidden,
            Showing,
            Visible,
            Hiding
        }

        /// <summary>
        /// At 5 per second a fade takes 0.2 seconds from 0 to 1.
        /// </summary>
        private const float FadeRate = 5.0f;
        private const float MaxFadeStep = 0.2f;

        protected readonly PanelManager m_panelManager;
        protected readonly ClientRealm m_clientRealm;
        protected readonly UIManager m_uiManager;
        protected RenderTexture m_renderTexture;
        protected UITexture m_uiRenderTexture;
        protected StateType m_state = StateType.None;

        private readonly UIPanel m_panel;
        private bool m_fade;
        private UILabel[] m_costLabels;
        private UISprite[] m_costIcons;

        #endregion

        //----------------------------------------------------------------------

        public GamePanel(PanelManager panelManager, GamePanelType panelType)
        {
            m_panelManager = panelManager;
            PanelType = panelType;

            // The login scene's manager has no realm, so these stay null there.
            if (GamePanelManager != null)
            {
                m_clientRealm = GamePanelManager.ClientRealm;
                m_uiManager = GamePanelManager.UIManager;
            }

            Transform = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, PanelNodeName(panelType));
            m_panel = Transform.GetComponent<UIPanel>();
        }

        /// <summary>
        /// The scene node of a panel type: a trailing "Panel" becomes "Node", so
        /// SetupsPanelGroupPanel is "SetupsPanelGroupNode" and RealmMenuPanel is "RealmMenuNode".
        /// </summary>
        public static string PanelNodeName(GamePanelType panelType)
        {
            string name = panelType.ToString();
            if (name.EndsWith("Panel"))
            {
                name = name.Substring(0, name.Length - "Panel".Length);
            }
            return name + "Node";
        }

        //----------------------------------------------------------------------
        #region Properties

        public GamePanelType PanelType { get; private set; }

        public Transform Transform { get; private set; }

        public GameObject GameObject
        {
            get { return Transform.gameObject; }
        }

        public bool IsModal
        {
            get { return GamePanelInfo.IsModal(PanelType); }
        }

        public bool IsOverlay
        {
            get { return GamePanelInfo.OverlayPanelTypes.Contains(PanelType); }
        }

        public bool IsCellOptionsPanel
        {
            get { return GamePanelInfo.IsCellOptionsPanel(PanelType); }
        }

        /// <summary>
        /// An overlay that is also a big panel covers the whole screen, so the normal layer
        /// beneath it need not be drawn.
        /// </summary>
        public bool OverlayHidesNormalLayer
        {
            get { return IsOverlay && GamePanelInfo.IsBigPanel(PanelType); }
        }

        /// <summary>
        /// True once shown, and still true while fading out.
        /// </summary>
        public bool IsVisible
        {
            get { return m_state == StateType.Visible || m_state == StateType.Hiding; }
        }

        public bool IsBeingShown
        {
            get { return m_state == StateType.Showing; }
        }

        public bool IsHiding
        {
            get { return m_state == StateType.Hiding; }
        }

        /// <summary>
        /// Whether the node is active, whatever the panel state.
        /// </summary>
        public bool Active
        {
            get { return NGUITools.GetActive(GameObject); }
        }

        public virtual bool UserMustClose
        {
            get { return false; }
        }

        public virtual bool HideOptionsPanel
        {
            get { return true; }
        }

        public virtual bool CanInitialiseWhilstActive
        {
            get { return false; }
        }

        protected GamePanelManager GamePanelManager
        {
            get { return m_panelManager as GamePanelManager; }
        }

        public ClientRealmState ClientRealmState
        {
            get { return GamePanelManager != null ? GamePanelManager.ClientRealmState : null; }
        }

        public LanguageManager LanguageManager
        {
            get { return Client.Instance.LanguageManager; }
        }

        #endregion

        //----------------------------------------------------------------------
        #region Show and Hide

        /// <summary>
        /// Without a fade the panel is at full alpha at once and becomes Visible on the next state
        /// update; with a fade it starts transparent. Showing a panel that is fading out turns
        /// the fade around.
        /// </summary>
        public virtual void Show(bool fade = false)
        {
            if (m_state == StateType.Showing || m_state == StateType.Visible)
            {
                return;
            }

            m_fade = fade;
            if (m_panel != null && (m_state != StateType.Hiding || !fade))
            {
                m_panel.alpha = fade ? 0.0f : 1.0f;
            }
            NGUIHelpers.SetActive(GameObject, true);
            m_state = StateType.Showing;

            if (GamePanelManager != null)
            {
                GamePanelManager.OnPanelStartShowing(this);
            }
        }

        /// <summary>
        /// Without a fade the panel is hidden at once; with a fade it stays Hiding until its alpha
        /// reaches 0.
        /// </summary>
        public virtual void Hide(bool fade = false)
        {
            if (m_state == StateType.None || m_state == StateType.Hidden || m_state == StateType.Hiding)
            {
                return;
            }

            m_fade = fade;
            m_state = StateType.Hiding;

            if (GamePanelManager != null)
            {
                GamePanelManager.OnPanelStartHiding(this);
            }

            if (!fade)
            {
                FinishHiding();
            }
        }

        /// <summary>
        /// Steps the fade and the state. Returns true while the panel is on screen (showing,
        /// visible or hiding), when its PanelFrameStepUpdate should run. A state is left only on
        /// the update after its fade has ended, so each state is seen by at least one frame step.
        /// </summary>
        public virtual bool PanelStateUpdate(float deltaTime)
        {
            float step = FadeRate * Mathf.Min(MaxFadeStep, deltaTime);

            switch (m_state)
            {
                case StateType.Showing:
                    if (m_panel == null || m_panel.alpha >= 1.0f)
                    {
                        m_state = StateType.Visible;
                        if (GamePanelManager != null)
                        {
                            GamePanelManager.OnPanelFinishedShowing(this);
                        }
                    }
                    else
                    {
                        m_panel.alpha = m_fade ? Mathf.Min(1.0f, m_panel.alpha + step) : 1.0f;
                    }
                    return true;

                case StateType.Visible:
                    return true;

                case StateType.Hiding:
                    if (m_panel == null || m_panel.alpha <= 0.0f)
                    {
                        FinishHiding();
                        return false;
                    }
                    m_panel.alpha = Mathf.Max(0.0f, m_panel.alpha - step);
                    return true;
            }

            return false;
        }

        public virtual void PanelFrameStepUpdate(float deltaTime)
        {
        }

        public virtual void PostRealmDeserialization(int ackID)
        {
        }

        public virtual void FirstPostRealmDeserialization()
        {
        }

        /// <summary>
        /// Takes the highlights that the tutorial or an unlock put on this panel's widgets off.
        /// </summary>
        public void RemoveUnlockHighlight()
        {
            if (m_uiManager == null)
            {
                return;
            }

            var widgets = new List<GameObject>(m_uiManager.HighlightedWidgets.Keys);
            foreach (GameObject widget in widgets)
            {
                if (TransformHelpers.HasParent(widget.transform, Transform))
                {
                    m_uiManager.HighlightWidget(widget, false);
                }
            }
        }

        protected void HideCurrentPanel()
        {
            m_panelManager.HideCurrentPanel();
        }

        protected virtual void DestroyRenderTexture()
        {
            if (m_renderTexture != null)
            {
                Object.Destroy(m_renderTexture);
                m_renderTexture = null;
            }
        }

        private void FinishHiding()
        {
            if (m_panel != null)
            {
                m_panel.alpha = 0.0f;
            }
            NGUIHelpers.SetActive(GameObject, false);
            m_state = StateType.Hidden;
            DestroyRenderTexture();

            if (GamePanelManager != null)
            {
                GamePanelManager.OnPanelFinishedHiding(this);
            }
        }

        #endregion

        //----------------------------------------------------------------------
        #region Utility functions

        protected UILabel GetTitleLabel()
        {
            return GetLabel("Title");
        }

        protected void SetTitle(LocalizedStringID titleID)
        {
            SetTitle(LanguageManager.GetLocalizedString(titleID));
        }

        protected void SetTitle(string title)
        {
            GetTitleLabel().text = title;
        }

        protected UILabel GetLabel(string labelName, Transform searchStartTransform = null)
        {
            return TransformHelpers.FindIncludingInactive(searchStartTransform ?? Transform, labelName).GetComponent<UILabel>();
        }

        protected UISprite GetSprite(string gameObjectName, Transform searchStartTransform = null)
        {
            return TransformHelpers.FindIncludingInactive(searchStartTransform ?? Transform, gameObjectName).GetComponent<UISprite>();
        }

        protected UITexture GetTexture(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(Transform, gameObjectName).GetComponent<UITexture>();
        }

        protected UILabel InitialiseLabel(string gameObjectName = "Label", string labelText = null, Transform searchStartTransform = null)
        {
            UILabel label = TransformHelpers.FindIncludingInactive(searchStartTransform ?? Transform, gameObjectName).GetComponent<UILabel>();
            if (labelText != null)
            {
                label.text = labelText;
            }
            return label;
        }

        protected UILabel InitialiseLabel(string gameObjectName, LocalizedStringID labelID, Transform searchStartTransform = null)
        {
            return InitialiseLabel(gameObjectName, LanguageManager.GetLocalizedString(labelID), searchStartTransform);
        }

        protected void LocalizeLabel(UILabel label, LocalizedStringID labelID)
        {
            label.text = LanguageManager.GetLocalizedString(labelID);
        }

        protected UISprite InitialiseSprite(string gameObjectName, string spriteName)
        {
            UISprite sprite = GetSprite(gameObjectName);
            sprite.spriteName = spriteName;
            return sprite;
        }

        protected UIButton InitialiseButton(string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled, LocalizedStringID labelID)
        {
            return InitialiseButton(gameObjectName, onClicked, onClickedDisabled, LanguageManager.GetLocalizedString(labelID));
        }

        /// <summary>
        /// Sets the text of the child label named labelName, for buttons with more than one label.
        /// </summary>
        protected UIButton InitialiseButton(string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled, string labelName, LocalizedStringID labelID)
        {
            UIButton button = InitialiseButton(gameObjectName, onClicked, onClickedDisabled);
            InitialiseLabel(labelName, labelID, button.transform);
            return button;
        }

        /// <summary>
        /// Only the first child label gets labelText; deeper labels are not searched.
        /// </summary>
        protected UIButton InitialiseButton(string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled = null, string labelText = null, int buttonID = 0, Transform searchStartTransform = null)
        {
            UIButtonClick buttonClick = TransformHelpers.FindIncludingInactive(searchStartTransform ?? Transform, gameObjectName).GetComponent<UIButtonClick>();
            buttonClick.ID = buttonID;
            buttonClick.OnClicked = onClicked;
            buttonClick.OnClickedDisabled = onClickedDisabled;
            if (labelText != null)
            {
                foreach (Transform child in buttonClick.transform)
                {
                    UILabel labelComponent = child.GetComponent<UILabel>();
                    if (labelComponent != null)
                    {
                        labelComponent.text = labelText;
                        break;
                    }
                }
            }
            return buttonClick.GetComponent<UIButton>();
        }

        protected UICostButton InitialiseCostButton(string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled, string labelName, LocalizedStringID labelID, string valueLabelName)
        {
            return new UICostButton(InitialiseButton(gameObjectName, onClicked, onClickedDisabled, labelName, labelID), valueLabelName);
        }

        protected void SetButtonlabel(UIButton button, LocalizedStringID labelID)
        {
            button.SetName(labelID);
        }

        protected UIToggle InitialiseToggle(string titleName, LocalizedStringID titleID, string toggleName, UIToggleClick.ToggleClicked onToggleClicked)
        {
            InitialiseLabel(titleName, titleID);
            Transform toggle = TransformHelpers.FindIncludingInactive(Transform, toggleName);
            toggle.GetComponent<UIToggleClick>().OnToggleClicked = onToggleClicked;
            return toggle.GetComponent<UIToggle>();
        }

        /// <summary>
        /// The title label is looked up under the slider.
        /// </summary>
        protected UISlider InitialiseSlider(string sliderName, UISliderHandle.SliderChanged onSliderChanged, string titleName, LocalizedStringID titleID)
        {
            Transform slider = TransformHelpers.FindIncludingInactive(Transform, sliderName);
            slider.GetComponent<UISliderHandle>().OnSliderChanged = onSliderChanged;
            InitialiseLabel(titleName, titleID, slider);
            return slider.GetComponent<UISlider>();
        }

        /// <summary>
        /// During the tutorial only the highlighted buttons are enabled.
        /// </summary>
        protected bool TutorialEnabled(Transform buttonTransform)
        {
            return !ClientRealmState.TutorialActive || m_uiManager.IsWidgetHighlighted(buttonTransform.gameObject);
        }

        /// <summary>
        /// The two cost slots: "Resource1Label" / "Resource1Icon" and "Resource2Label" /
        /// "Resource2Icon", as in the construction popup.
        /// </summary>
        protected void InitialiseConstructionCostLabels()
        {
            m_costLabels = new[] { GetLabel("Resource1Label"), GetLabel("Resource2Label") };
            m_costIcons = new[] { GetSprite("Resource1Icon"), GetSprite("Resource2Icon") };
        }

        /// <summary>
        /// The first two positive amounts fill the slots in resource order, red where the player
        /// cannot cover them; unused slots are hidden.
        /// </summary>
        protected void ShowConstructionCost(ConstructionCost cost)
        {
            int slot = 0;
            for (int i = 0; i < (int)ResourceType.Count && slot < m_costLabels.Length; ++i)
            {
                var resource = (ResourceType)i;
                int amount = cost != null ? cost.Amount(resource) : 0;
                if (amount > 0)
                {
                    m_costLabels[slot].text = amount.ToString();
                    m_costLabels[slot].color = amount <= ClientRealmState.GetResourceAmount(resource) ? Color.white : Color.red;
                    m_costIcons[slot].spriteName = IconTypeInfo.GetIconSpriteName(resource);
                    NGUIHelpers.SetActive(m_costLabels[slot].gameObject, true);
                    NGUIHelpers.SetActive(m_costIcons[slot].gameObject, true);
                    ++slot;
                }
            }

            for (; slot < m_costLabels.Length; ++slot)
            {
                NGUIHelpers.SetActive(m_costLabels[slot].gameObject, false);
                NGUIHelpers.SetActive(m_costIcons[slot].gameObject, false);
            }
        }

        protected void HideConstructionCost()
        {
            ShowConstructionCost(null);
        }

        /// <summary>
        /// "amount tag" for each filled reward slot, e.g. "100 <Gold> 20 <Wood>"; Count marks an
        /// empty slot.
        /// </summary>
        protected string GetBatleRewardString(BattleReward battleReward)
        {
            var parts = new List<string>();
            if (battleReward.Type1 != ResourceType.Count && battleReward.Amount1 > 0)
            {
                parts.Add(battleReward.Amount1 + " " + IconTypeInfo.GetResourceEmoticon(battleReward.Type1));
            }
            if (battleReward.Type2 != ResourceType.Count && battleReward.Amount2 > 0)
            {
                parts.Add(battleReward.Amount2 + " " + IconTypeInfo.GetResourceEmoticon(battleReward.Type2));
            }
            return string.Join(" ", parts.ToArray());
        }

        #endregion
    }
}
