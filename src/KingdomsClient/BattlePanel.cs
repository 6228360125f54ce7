/*
 * Base class for battle UI panels, each wrapping a GameObject that carries an NGUI UIPanel. Panels
 * fade in: Show resets alpha to zero each time it activates an inactive panel, and FramestepUpdate
 * raises alpha by five per second until it reaches one. Subclasses use the protected helpers
 * during construction. They find child widgets by name, including inactive ones, wire click
 * handlers and set label text.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class BattlePanel
    {
        //----------------------------------------------------------------------
        #region Fields

        private readonly UIPanel m_panel;

        public const float HouseColourScale = 0.7f;
        
        #endregion

        //----------------------------------------------------------------------

        protected BattlePanel(GameObject panelObject)
        {
            GameObject = panelObject;
            m_panel = panelObject.GetComponent<UIPanel>();
            // Starting at zero makes the first FramestepUpdate calls fade the panel in from fully
            // transparent.
            m_panel.alpha = 0.0f;
        }

        //----------------------------------------------------------------------
        #region Show and Hide

        public bool IsVisible
        {
            get
            {
                // BattlePanelManager advances the fade only for panels where this returns true.
                return NGUITools.GetActive(GameObject);
            }
        }

        public GameObject GameObject { get; private set; }

        public void Show(bool show = true)
        {
            // Only a real state change has any effect. Showing an active panel or hiding an
            // inactive one does nothing, so repeated Show calls do not restart the fade.
            if (!GameObject.activeSelf && show)
            {
                if (m_panel != null)
                {
                    m_panel.alpha = 0.0f;
                }
                NGUIHelpers.SetActive(GameObject, true);
            }
            else if (GameObject.activeSelf && !show)
            {
                NGUIHelpers.SetActive(GameObject, false);
            }
        }

        /// <summary>
        /// Virtual so subclasses can clean up before Show(false); AdvisorBattlePanel stops its
        /// button flash here.
        /// </summary>
        public virtual void Hide()
        {
            Show(false);
        }

        public void FramestepUpdate(float deltaTime)
        {
            if (m_panel != null && m_panel.alpha < 1.0f)
            {
                // A full fade takes 0.2 s. At 60 fps each frame adds about 0.083, so alpha reaches
                // 1 after 12 frames. A clamped long frame adds at most 1.0.
                deltaTime = Mathf.Min(0.2f, deltaTime);
                m_panel.alpha = Mathf.Min(1.0f, m_panel.alpha + (5.0f * deltaTime));
            }
        }

        #endregion

        //----------------------------------------------------------------------
        #region Utility functions

        protected LanguageManager LanguageManager
        {
            get
            {
                return ClientBattle.LanguageManager;
            }
        }

        protected UIWidget GetWidget(string widgetName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform, widgetName).GetComponent<UIWidget>();
        }

        protected UILabel GetLabel(string labelName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform, labelName).GetComponent<UILabel>();
        }

        /// <summary>
        /// A non-null searchStartTransform searches under that transform instead of the panel root.
        /// </summary>
        protected UISprite GetSprite(string gameObjectName, Transform searchStartTransform = null)
        {
            return TransformHelpers.FindIncludingInactive(searchStartTransform ?? GameObject.transform, gameObjectName).GetComponent<UISprite>();
        }

        protected UITexture GetTexture(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform, gameObjectName).GetComponent<UITexture>();
        }

        protected UIGridExtended GetGrid(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(GameObject.transform, gameObjectName).GetComponent<UIGridExtended>();
        }

        /// <summary>
        /// Localizes labelID and passes the result on as labelName, which is used as the button's
        /// label text, not as an object name.
        /// </summary>
        protected UIButton InitialiseButton(string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled, LocalizedStringID labelID)
        {
            return InitialiseButton(gameObjectName, onClicked, onClickedDisabled, LanguageManager.GetLocalizedString(labelID));
        }

        protected UIButton InitialiseButton(string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled = null, string labelName = null, int buttonID = 0)
        {
            Transform transform = TransformHelpers.FindIncludingInactive(GameObject.transform, gameObjectName);
            UIButtonClick buttonClick = transform.GetComponent<UIButtonClick>();

            return InitialiseButton(buttonClick, onClicked, onClickedDisabled, labelName, buttonID);
        }

        /// <summary>
        /// Sets the ID and both click handlers and writes labelName into the first direct child
        /// that has a UILabel; deeper descendants are not searched. BattleButton instances are also
        /// registered with ClientBattle.Instance. Returns the UIButton on the same GameObject.
        /// </summary>
        protected static UIButton InitialiseButton(UIButtonClick buttonClick, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled = null, string labelName = null, int buttonID = 0)
        {
            buttonClick.ID = buttonID;
            buttonClick.OnClicked = onClicked;
            buttonClick.OnClickedDisabled = onClickedDisabled;
            if (labelName != null)
            {
                foreach (Transform transform in buttonClick.transform)
                {
                    UILabel labelComponent = transform.GetComponent<UILabel>();
                    if (labelComponent != null)
                    {
                        labelComponent.text = labelName;
                        break;
                    }
                }
            }
            if (buttonClick is BattleButton)
            {
                ClientBattle.Instance.AddButton(buttonClick as BattleButton);
            }
            return buttonClick.GetComponent<UIButton>();
        }

        protected UILabel InitialiseLabel(string gameObjectName = "Label", string labelText = null)
        {
            UILabel label = TransformHelpers.FindIncludingInactive(GameObject.transform, gameObjectName).GetComponent<UILabel>();
            // A null labelText leaves the label's existing text untouched.
            if (labelText != null)
            {
                label.text = labelText;
            }
            return label;
        }

        protected UILabel InitialiseLabel(string gameObjectName, LocalizedStringID labelID)
        {
            // Localizes through Client.Instance.LanguageManager, while the button overload uses
            // the LanguageManager property backed by ClientBattle.
            return InitialiseLabel(gameObjectName, Client.Instance.LanguageManager.GetLocalizedString(labelID));
        }

        #endregion
    }
}
