/*
 * Finds, loads, creates and caches UI panels, keeping one panel per type. GetPanel first reuses a
 * cached panel, then looks for the panel's node anywhere under the UI root. Only if that fails
 * does it instantiate a prefab from Resources and place it in the UI tree. CreatePanel then wraps
 * the node in its panel object, which is scaled and cached. Placement picks the modal or non-modal
 * root and, for grouped panels, a group node that may itself be created through GetPanel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public abstract class PanelManager
    {
        protected readonly Dictionary<GamePanelType, GamePanel> m_panels = new Dictionary<GamePanelType, GamePanel>();
        protected readonly DynamicTextureManager m_dynamicTextureManager;

        private readonly Transform m_modalPanelsRoot;
        private readonly Transform m_nonModalPanelsRoot;

        public abstract void HideAllPanels();

        public abstract void HideCurrentPanel();

        public abstract void ShowGameOptionsPanel();

        public abstract bool AreOptionsPanelsVisible { get; }

        public abstract void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> type, int preseletedIndex);

        public abstract void ShowGameMenuPanel();

        public abstract void ShowCreditsPanel();

        public GamePanel GetPanel(GamePanelType panelType)
        {
            if (!m_panels.ContainsKey(panelType))
            {
                Transform panelNode = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot.transform, GamePanel.PanelNodeName(panelType));

                if (panelNode == null)
                {
                    panelNode = LoadPanelPrefab(panelType);
                    if (panelNode == null)
                    {
                        return null;
                    }

                    // Remove "(clone)" suffix so that "FooPanel(Clone)" becomes "FooPanel"
                    panelNode.name = panelNode.name.Substring(0, panelNode.name.Length - "(Clone)".Length);

                    // After trimming, the name matches PanelNodeName: for example
                    // 'ShopPanel(Clone)' (16 characters) minus 7 gives 'ShopPanel'. Later scene
                    // searches therefore find the node.
                    PlacePanelInHierachy(panelType, panelNode);
                }
                
                // The base version builds only four panel types and returns null for the rest;
                // subclasses override it for other types.
                GamePanel panel = CreatePanel(panelType);
                panel.Transform.localScale = PanelScale;
                m_panels.Add(panelType, panel);
            }

            return m_panels[panelType];
        }

        public virtual void OnAcceptTermsAndConditions()
        {
        }

        public virtual void OnExitTermsAndConditions()
        {
        }

        public GamePanelType PreviousPanelType { protected get; set; }

        protected virtual Vector3 PanelScale
        {
            get
            {
                return Vector3.one;
            }
        }

        protected virtual GamePanel CreatePanel(GamePanelType panelType)
        {
            switch (panelType)
            {
                case GamePanelType.GameMenuPanel:
                    return new GameMenuPanel(this);
                case GamePanelType.GameOptionsPanel:
                    return new GameOptionsPanel(this);
                case GamePanelType.TermsOfServicePanel:
                    return new TermsOfServicePanel(this);
                case GamePanelType.GameCreditsPanel:
                    return new GameCreditsPanel(this, m_dynamicTextureManager);
            }

            return null;
        }

        protected PanelManager(DynamicTextureManager dynamicTextureManager)
        {
            m_dynamicTextureManager = dynamicTextureManager;

            // Related to the Flatten of the Main Prefab
            Transform allPanelsRoot = ClientComponent.UIRoot;
            m_modalPanelsRoot = TransformHelpers.FindIncludingInactive(allPanelsRoot, "ModalPanels");
            m_nonModalPanelsRoot = TransformHelpers.FindIncludingInactive(allPanelsRoot, "NonModalPanels");
        }

        protected virtual Transform LoadPanelPrefab(GamePanelType panelType)
        {
            // Builds a path such as 'Realm/NonModalPanels/' plus the node name. A missing prefab
            // yields null, which GetPanel hands back to its caller.
            string panelPath = "Realm/" +
                (GamePanelInfo.IsModal(panelType) ? "ModalPanels/" : "NonModalPanels/") +
                GamePanel.PanelNodeName(panelType);

            var prefab = Resources.Load(panelPath) as GameObject;
            if (prefab == null)
            {
                return null;
            }

            GameObject panel = (GameObject)GameObject.Instantiate(prefab);
            return panel.transform;
        }

        /// <summary>
        /// Group sets are checked first, then overlays, then modality, so a grouped type goes to
        /// its group node even when modal. folderPanelType names the group panel owning the node,
        /// or None when no panel owns it.
        /// </summary>
        private string PanelFolderName(GamePanelType panelType, out GamePanelType folderPanelType)
        {
            folderPanelType = GamePanelType.None;
            if (GamePanelInfo.SetupsGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.SetupsPanelGroupPanel;
                return "SetupsPanelGroupNode";
            }

            if (GamePanelInfo.RecordsGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.RecordsPanelGroupPanel;
                return "RecordsPanelGroupNode";
            }

            if (GamePanelInfo.FinancesGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.FinancesPanelGroupPanel;
                return "FinancesPanelGroupNode";
            }

            if (GamePanelInfo.SeasonsGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.SeasonsPanelGroupPanel;
                return "SeasonsPanelGroupNode";
            }

            if (GamePanelInfo.OverlayPanelTypes.Contains(panelType))
            {
                return "OverlayPanels(Layer NGUI2)";
            }

            if (GamePanelInfo.IsModal(panelType))
            {
                return m_modalPanelsRoot.name;
            }
            
            return m_nonModalPanelsRoot.name;
        }

        private void PlacePanelInHierachy(GamePanelType panelType, Transform panelNode)
        {
            Transform root = GamePanelInfo.IsModal(panelType) ? m_modalPanelsRoot : m_nonModalPanelsRoot;

            GamePanelType folderPanelType;
            var panelFolder = PanelFolderName(panelType, out folderPanelType);

            // When the folder name equals the root's own name, the root is used directly.
            // Otherwise the node is searched for under the whole UI root.
            Transform folder = panelFolder == root.name ? 
                root :
                TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, panelFolder);

            if (folder == null)
            {
                // A missing group node comes from getting, and if needed creating, its group panel
                // through a recursive GetPanel. A missing overlay node is made as an empty
                // GameObject. For example, placing ArmySetupPanel with no 'SetupsPanelGroupNode'
                // first runs GetPanel(SetupsPanelGroupPanel).
                folder = folderPanelType != GamePanelType.None ? GetPanel(folderPanelType).Transform : new GameObject(panelFolder).transform;
            }

            if (folder != null)
            {
                if (folder != root)
                {
                    // Folders are moved under the chosen root with unit scale and zero offset.
                    folder.parent = root;
                    folder.transform.localScale = Vector3.one;
                    folder.transform.localPosition = Vector3.zero;
                }

                // Changing the parent keeps world position in Unity. The local position is saved
                // and restored so the prefab keeps its layout offset inside the folder.
                Vector3 originalPosition = panelNode.transform.localPosition;
                panelNode.transform.parent = folder;
                panelNode.transform.localPosition = originalPosition;
            }
        }
    }
}
