/*
 * Drives the player summary panel: the lord's level bar, the portrait, the dueling rank flag and
 * the advisor button. Each frame it updates button and flag visibility from gated content and
 * advisor state, redraws the rank pips, and passes the lord's fractional level to BarAnimator.
 * BarAnimator moves the bar smoothly toward that value, plays a flash on each level-up, and spawns
 * a floating XP label whenever honor rises. The portrait is rendered into a RenderTexture, which
 * the dynamic texture manager obtains through CreateImageAvatar.
 */
using KingdomsClient;
using System;
using System.Linq;
using UnityEngine;

public class UserInfoPanel : GamePanel
{
	/// <summary>
	/// Animates the bar over a continuous level value: the integer part is the zero-based level and
	/// the fraction is progress within it. Level 5 with 0.4 progress is 4.4.
	/// </summary>
	class BarAnimator
	{
		/// <summary>
		/// Honor baseline; only increases over it spawn an XP popup and move it.
		/// </summary>
		private int m_lastHonorValue;
		private float m_startProgress;
		private float m_progress;
		/// <summary>
		/// m_startProgress and m_targetProgress bound the current run, and m_progress lies between
		/// them.
		/// </summary>
		private float m_targetProgress;
		/// <summary>
		/// Seconds left in the level-up flash, running from 1 to 0. While it is above zero, normal
		/// bar movement is paused.
		/// </summary>
		private float m_levelOverbright;
		private readonly UserInfoPanel m_userInfoPanel;

		public BarAnimator(UserInfoPanel userInfoPanel)
		{
			m_userInfoPanel = userInfoPanel;
			m_lastHonorValue = userInfoPanel.ClientRealmState.LordDetails.Honor;

			m_startProgress = m_progress = m_targetProgress = userInfoPanel.ClientRealmState.LordLevel - 1 + userInfoPanel.ClientRealmState.LordDetails.LevelProgress;
		}

		public void FrameStepUpdate(float targetProgress)
		{
			int honor = m_userInfoPanel.ClientRealmState.LordDetails.Honor;
			if (honor - m_lastHonorValue > 0)
			{
				m_userInfoPanel.CreateXPGainAnim(honor - m_lastHonorValue);
				m_lastHonorValue = honor;
			}

			if (m_levelOverbright > 0f)
			{
				// The flash lasts one second and pulses as sin(π·t), peaking at 0.5 s, while the
				// bar is held full.
				m_levelOverbright = Mathf.Max(0f, m_levelOverbright - Time.deltaTime);

				float val = Mathf.Sin(Mathf.PI * m_levelOverbright);

				m_userInfoPanel.SetProgressBar(1f, val, val);
			}
			else
			{
				// This test means the target changed; the run restarts from the current position
				// so there is no jump.
				if (m_targetProgress < targetProgress || m_targetProgress > targetProgress)
				{
					m_startProgress = m_progress;
					m_targetProgress = targetProgress;
				}

				// Each step is a fixed fraction of the whole span, so any run takes about one
				// second. From 4.4 to 5.2, the speed is 0.8 per second, about 0.013 per frame at
				// 60 fps. A drop in target snaps at once, because Min picks the lower target.
				float diff = (m_targetProgress - m_startProgress) * Time.deltaTime;
				int levelBefore = (int)m_progress;
				m_progress = Mathf.Min(m_targetProgress, m_progress + diff);
				int levelAfter = (int)m_progress;
				// Crossing a whole number updates the level label and starts the flash.
				if (levelBefore != levelAfter)
				{
					m_userInfoPanel.m_levelLabel.text = (levelAfter + 1).ToString();
					m_levelOverbright = 1f;
				}

				// Guards the division below against a zero or negative span.
				bool levelUpCompleted = m_targetProgress - m_startProgress <= 0f;
				float overbright = levelUpCompleted ? 0f : Mathf.Sin(Mathf.PI * (m_progress - m_startProgress) / (m_targetProgress - m_startProgress));

				// The bar shows only the fraction within the current level, so 4.4 draws at 40 %
				// width.
				m_userInfoPanel.SetProgressBar(m_progress % 1f, overbright, 0f);

				if (m_progress >= m_targetProgress)
				{
					// Collapsing the span ends the run, so later frames add nothing and the
					// overbright stays at zero.
					m_startProgress = m_targetProgress;
				}
			}
		}
	}

    private readonly UILabel m_levelLabel;
    private readonly UISprite m_levelProgress;
    private readonly UISprite m_crown;
    private readonly UISprite m_edgeGlow;
    private readonly UIButton m_advisorButton;

    private readonly Transform m_flag0Transform;
    private readonly Transform m_flag1Transform;
    private readonly Transform m_flag2Transform;

    /// <summary>
    /// Three rank pips under the dueling flag, found by the names Pip0 to Pip2.
    /// </summary>
    private readonly Transform[] m_rankPipTransforms = new Transform[3];
    private readonly UITexture m_portraitTexture;

    private readonly UILabel m_flag0Label;

    /// <summary>
    /// Replaced by a 112×144 texture on every UpdateAvatar call.
    /// </summary>
    private RenderTexture m_portraitRenderedTexture = new RenderTexture(140, 180, 32);
    private readonly Transform m_gainedXPTemplate;
    private readonly BarAnimator m_barAnimation;
    /// <summary>
    /// Full bar width, read once from the sprite, which SetProgressBar scales.
    /// </summary>
    private readonly int m_progressBarWidth;

    public UserInfoPanel(PanelManager panelManager) : base(panelManager, GamePanelType.UserInfoPanel)
    {
        Transform.FindIncludingInactive("AvatarBorder").GetComponent<UIButtonClick>().OnClicked = OnAvatarClicked;
        m_portraitTexture = Transform.FindIncludingInactive("PortraitTexture").GetComponent<UITexture>();

        Transform.FindIncludingInactive("Advisors").GetComponent<UIButtonClick>().OnClicked = OnAdvisorClicked;
        m_advisorButton = Transform.FindIncludingInactive("Icon").GetComponent<UIButton>();
        m_advisorButton.GetComponent<UIButtonClick>().OnClicked = OnAdvisorClicked;

        m_flag0Transform = Transform.FindIncludingInactive("Flag0");
        m_flag1Transform = Transform.FindIncludingInactive("Flag1");
        m_flag2Transform = Transform.FindIncludingInactive("Flag2");

        for (int i = 0; i < 3; i++)
        {
            m_rankPipTransforms[i] = Transform.FindIncludingInactive("Pip" + i);
        }

        m_flag0Label = Transform.FindIncludingInactive("Flag0Label").GetComponent<UILabel>();

        Transform.FindIncludingInactive("Flag0").GetComponent<UIButtonClick>().OnClicked = OnFlag0Clicked;
        Transform.FindIncludingInactive("Flag1").GetComponent<UIButtonClick>().OnClicked = OnFlag1Clicked;
        Transform.FindIncludingInactive("Flag2").GetComponent<UIButtonClick>().OnClicked = OnFlag2Clicked;

        // The panel and the flags start hidden; PanelFrameStepUpdate decides the flags' visibility
        // from then on.
        NGUITools.SetActive(Transform.gameObject, false);

        NGUITools.SetActive(m_flag0Transform.gameObject, false);
        NGUITools.SetActive(m_flag1Transform.gameObject, false);
        NGUITools.SetActive(m_flag2Transform.gameObject, false);
     
        m_levelLabel = Transform.FindIncludingInactive("Level").GetComponent<UILabel>();
        m_levelLabel.text = ClientRealmState.LordLevel.ToString();
        m_crown = Transform.FindIncludingInactive("Crown").GetComponent<UISprite>();
        m_levelProgress = Transform.FindIncludingInactive("HonorLevel").GetComponent<UISprite>();
        m_progressBarWidth = m_levelProgress.width;
        m_edgeGlow = Transform.FindIncludingInactive("EdgeGlow").GetComponent<UISprite>();
        m_gainedXPTemplate = Transform.FindIncludingInactive("GainedXP").transform;
        // Detached from the panel so it acts only as a template; each copy is parented back under
        // UserInfoPanel.
        m_gainedXPTemplate.parent = null;

        m_barAnimation = new BarAnimator(this);

        var clientRealm = Client.Instance.ActiveComponent as ClientRealm;
        // Registers CreateImageAvatar as the producer of the avatar texture.
        clientRealm.DynamicTextureManager.CreateTexture(CreateImageAvatar);
    }

    public override void PanelFrameStepUpdate(float deltaTime)
    {
        base.PanelFrameStepUpdate(deltaTime);

        NGUITools.SetActive(m_advisorButton.gameObject, ClientRealmState.HasActiveAdvisor);


        if (ClientRealmState.PVPRank != null && ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling))
        {
            UpdateRank(ClientRealmState.PVPRank);
        }

        // Flag0 follows the dueling unlock every frame; Flag1 and Flag2 are always kept off.
        NGUITools.SetActive(m_flag0Transform.gameObject, ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling));
        NGUITools.SetActive(m_flag1Transform.gameObject, false);
        NGUITools.SetActive(m_flag2Transform.gameObject, false);

        m_barAnimation.FrameStepUpdate(ClientRealmState.LordLevel - 1 + ClientRealmState.LordDetails.LevelProgress);
    }

    private void CreateXPGainAnim(int amount)
    {
        GameObject newXp = UnityEngine.Object.Instantiate(m_gainedXPTemplate.gameObject) as GameObject;
        newXp.transform.parent = Transform.FindIncludingInactive("UserInfoPanel");
        newXp.AddComponent<XPGainAnim>().Play(amount);
    }

    private void UpdateRank(PVPRank pvpRank)
    {
        NGUITools.SetActive(m_flag0Transform.gameObject, true);

        for (int i = 0; i < 3; i++)
        {
            // Pips up to and including MedalIndex are lit. With MedalIndex 1, pips 0 and 1 are lit
            // and pip 2 is dark; with -1, all three are dark.
            var rankAchieved = i <= pvpRank.MedalIndex;
            UISprite spr = m_rankPipTransforms[i].GetComponent<UISprite>();
            string newSprName = spr.spriteName;
            // True when the sprite's dark suffix disagrees with the rank. A dark name is trimmed
            // at its first "_dark", and a lit one gets "_dark" appended.
            if (!newSprName.EndsWith("_dark") != rankAchieved)
            {
                if (newSprName.EndsWith("_dark"))
                {
                    newSprName = newSprName.Substring(0, newSprName.IndexOf("_dark", StringComparison.Ordinal));
                }
                else
                {
                    newSprName = newSprName + "_dark";
                }
            }

            spr.spriteName = newSprName;
        }

        m_flag0Label.text = pvpRank.Rank.ToString();
    }

    public void UpdateAvatar(PortraitConfig portraitConfig)
    {
        m_portraitRenderedTexture = PortraitGenerator.CreateRenderTexture(112, 144, false);
		
        PortraitGenerator.RenderPortrait(portraitConfig.AttributeValues, m_portraitRenderedTexture);
		m_portraitTexture.mainTexture = m_portraitRenderedTexture;
    }

    public RenderTexture CreateImageAvatar()
    {
        UpdateAvatar(ClientRealm.AvatarPortraitConfig);

        return m_portraitRenderedTexture;
    }

    private void OnAvatarClicked(GameObject button)
    {
        if (!ClientRealmState.TutorialActive && !ClientRealmState.AvatarSettings.InitialPortraitSelection)
        {
            ClientRealmState.UIManager.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait, null);
        }
    }

    private void OnAdvisorClicked(GameObject button)
    {
        if (!ClientRealmState.TutorialActive)
        {
            ClientRealmState.UIManager.GamePanelManager.TryShowCourtAdvisorsPanel();
        }

        // The highlight call runs on every click, even while the tutorial blocks the panel from
        // opening.
        ClientRealmState.UIManager.TryHighlightButton(m_advisorButton.transform.parent.name + "/" + m_advisorButton.name, false);
    }

    private void OnFlag0Clicked(GameObject button)
    {
        if (!ClientRealmState.TutorialActive)
        {
            ClientRealmState.UIManager.GamePanelManager.TryShowDuelBattlePanel(false);
        }
    }

    private void OnFlag1Clicked(GameObject button)
    {
    }

    private void OnFlag2Clicked(GameObject button)
    {
    }

    private void SetProgressBar(float progress, float barOverbright, float crownAndEdgeOverbright)
    {
        // Below 2 pixels the bar is hidden; with a full width of 300, a progress of 0.005 gives 1
        // pixel and hides it.
        int newBarWidth = (int)(m_progressBarWidth * progress);

        m_levelProgress.width = newBarWidth;
        m_levelProgress.overbright = barOverbright;

        // The edge glow's alpha follows its overbright, and the glow is switched off at zero.
        m_edgeGlow.alpha = m_crown.overbright = m_edgeGlow.overbright = crownAndEdgeOverbright;
        m_edgeGlow.gameObject.SetActive(m_edgeGlow.alpha > 0);

        m_levelProgress.gameObject.SetActive(newBarWidth >= 2);
    }
}
