/*
 * Keeps the registered battle panels and works with them in three ways. Each frame it shrinks the
 * GameUI root on narrow screens and advances the fade of visible panels. HideAllPanels hides every
 * panel except an optional one. It also finds, shows or hides panels by type. A type lookup
 * returns the first registered panel that is T or a subclass of it, so a later panel of the same
 * type cannot be reached through GetPanel.
 */
using System.Collections.Generic;

namespace KingdomsClient
{
    public class BattlePanelManager
    {
		#region Fields

		/// <summary>
		/// Width-over-height ratio below which GameUI is scaled down.
		/// </summary>
		private readonly float m_minAspect = 1.7f;

        private readonly List<BattlePanel> m_panels = new List<BattlePanel>();

        #endregion

        //----------------------------------------------------------------------

        public BattlePanelManager()
        {
        }

        //----------------------------------------------------------------------

        public void FramestepUpdate(float deltaRealtime)
        {
			AspectSizeAdjustment();
            foreach (BattlePanel panel in m_panels)
            {
                if (panel.IsVisible)
                {
                    panel.FramestepUpdate(deltaRealtime);
                }
            }
        }

        public void HideAllPanels(BattlePanel panelToIgnore = null)
        {
            foreach (BattlePanel panel in m_panels)
            {
                if (panel != panelToIgnore)
                {
                    panel.Hide();
                }
            }
        }

        public void AddPanel(BattlePanel panel)
        {
            m_panels.Add(panel);
        }

        public void ShowPanel<T>() where T : BattlePanel
        {
            GetPanel<T>().Show();
        }

        public void HidePanel<T>() where T : BattlePanel
        {
            GetPanel<T>().Hide();
        }

        public T GetPanel<T>() where T : BattlePanel
        {
            foreach (BattlePanel panel in m_panels)
            {
                if (panel is T)
                {
                    return panel as T;
                }
            }
            // Returns null when no registered panel is of type T.
            return default(T);
        }

		private void AspectSizeAdjustment()
		{
			UnityEngine.GameObject parent = UnityEngine.GameObject.Find("UIRoot/UICamera/GameUI");
			if (parent != null)
			{
				float aspectRatio = (float) UnityEngine.Screen.width / UnityEngine.Screen.height;
				if (aspectRatio < m_minAspect)
				{
					// Uniform scale of aspect / 1.7. A 4:3 screen (1.333) gives about 0.784, while
					// 16:9 (1.778) takes the else branch at scale 1.
					float scaleRatio = aspectRatio / m_minAspect;
					parent.transform.localScale = new UnityEngine.Vector3(scaleRatio, scaleRatio, scaleRatio);
				}
				else
				{
					parent.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
				}
			}
		}
	}
}
