namespace KingdomsClient
{
    using UnityEngine;

    /// <summary>
    /// This class represents the Loading panel, which is shown on startup and purely by itself (ie. no other panels are
    /// displayed when it is shown).
    /// Unlike all other panels, this panel is found in the Loading level, and is only instantiated as a client when in
    /// the Loading level.
    /// However, it is later made persistent via the DontDestroyOnLoad function when moved into the ClientCore level.
    /// </summary>
    public class LoadingPanel
    {
        /// <summary>
        /// Fade-in runs from alpha 0 to 1 over this many seconds, so with deltaTime capped at 0.2 a
        /// fade always spans at least five frames.
        /// </summary>
        private const float ShowDuration = 1f;
        private const float HideDuration = 1f;

        public enum IconType
        {
            Banner,
            RoundShield,
            KiteShield
        }

        private readonly GUITexture m_bannertexture;
        private readonly GUITexture m_roundShieldtexture;
        private readonly GUITexture m_kiteShieldtexture;
        private readonly Camera m_camera;

        private StateType m_state;
        private float m_hideDelay;
        private float m_alpha;
        /// <summary>
        /// Static, so the chosen icon outlives this instance and is kept across Show calls until
        /// another icon type is passed in.
        /// </summary>
        static IconType ms_showIconType = IconType.Banner;

        public LoadingPanel (Camera camera)
        {
            m_camera = camera;
            // The camera holds every icon texture, so keeping it alive across level loads keeps
            // the whole panel alive.
            Object.DontDestroyOnLoad (m_camera.gameObject);
            m_bannertexture = m_camera.transform.FindIncludingInactive ("BannerIcon").GetComponent<GUITexture> ();
            m_roundShieldtexture = m_camera.transform.FindIncludingInactive ("RoundShieldIcon").GetComponent<GUITexture> ();
            m_kiteShieldtexture = m_camera.transform.FindIncludingInactive ("KiteShieldIcon").GetComponent<GUITexture> ();

            SetTextures ();
            SetVisibleIcon ();
            // The starting state follows the camera's enabled flag so that Show and Hide work from
            // whatever the scene set up.
            m_state = m_camera.enabled ? StateType.Visible : StateType.Hidden;
        }

        public float Alpha
        {
            private get
            {
                return m_alpha;
            }
            set
            {
                // Unchanged values return early, which avoids walking every child of the camera on
                // each frame.
                if (m_alpha != value)
                {
                    // Update the color of all the text and image components of the loading scene
                    foreach (Transform child in m_camera.transform)
                    {
                        GUITexture guiTexture = child.GetComponent<GUITexture>();
                        if (guiTexture != null)
                        {
                            Color color = guiTexture.color;
                            // Textures get half the alpha, so a fully visible panel draws them at
                            // 0.5; only direct children of the camera that carry a GUITexture are
                            // changed.
                            color.a = 0.5f * value;
                            guiTexture.color = color;
                        }
                    }

                    m_alpha = value;
                }
            }
        }

        public bool IsFullyVisible
        {
            get { return m_state == StateType.Visible; }
        }

        public bool IsHidden
        {
            get { return m_state == StateType.Hidden; }
        }

        public Texture BannerIcon
        {
            set { SetTexture (m_bannertexture, value); }
        }

        public Texture RoundShieldIcon
        {
            set { SetTexture (m_roundShieldtexture, value); }
        }

        public Texture KiteShieldIcon
        {
            set { SetTexture (m_kiteShieldtexture, value); }
        }

        /// <summary>
        /// Shows the panel, and optionally fades it in.
        /// Additional calls to Show while the panel is fading or has been faded in are ignored.
        /// It is possible to reverse from a fade-out, by calling Show(fade:true) while the panel is fading out.
        /// </summary>
        /// <param name="fade">If set to <c>true</c>, fade in.</param>
        public void Show (IconType iconType, bool fade = true)
        {
            ms_showIconType = iconType;
            SetVisibleIcon ();

            if (fade)
            {
                // A second fading Show while the panel is already visible does nothing, and one
                // made while it is hiding carries on from the current alpha instead of jumping
                // back to 0.
                if (m_state != StateType.Visible)
                {
                    if (m_state == StateType.Hidden)
                    {
                        // Starting from zero is needed only from Hidden, where the stored alpha
                        // may be left over from an earlier fade.
                        Alpha = 0f;
                    }
                    m_state = StateType.Showing;
                }
            }
            else
            {
                Alpha = 1f;
                m_state = StateType.Visible;
            }

            // The camera is enabled in every case, because Hiding to Hidden is the only step that
            // turns it off.
            m_camera.enabled = true;
        }

        /// <summary>
        /// Hides this panel, optionally with a delay.
        /// Additional calls to Hide will reset the delay with the new time.
        /// If this method is called while the panel is still fading in, hiding won't properly start until Show fades
        /// in, and then either the delay has elapsed, or a call to Hide(delay:0) is made.
        /// </summary>
        /// <param name="delay">The delay between now and when the hide happens (in seconds).</param>
        public void Hide (float delay = 0f)
        {
            m_hideDelay = delay;

            // A positive delay only arms the countdown in FramestepUpdate, while zero or a
            // negative delay starts hiding at once.
            if (delay <= 0f && m_state != StateType.Hidden)
            {
                m_state = StateType.Hiding;
            }
        }

        public void FramestepUpdate (float deltaTime)
        {
            // Catch any not-yet-loaded client crests as soon as they are being shown
            Client.Instance.CrestClientCrestCheck();
            // Textures are pulled again each frame so crests that finish loading after the panel
            // appears still get shown.
            SetTextures();

            deltaTime = Mathf.Min (0.2f, deltaTime); // Cap large delta times to prevent instantaneous state change

            if (m_hideDelay > 0)
            {
                // The countdown keeps running while the panel is Showing, so it can run out early
                // and switch Showing straight to Hiding.
                m_hideDelay -= deltaTime;

                // Just started hiding?
                if (m_hideDelay <= 0 && m_state != StateType.Hidden)
                {
                    m_state = StateType.Hiding;
                }
            }

            switch (m_state)
            {
                case StateType.Showing:
                    Alpha = Mathf.Min (1f, Alpha + deltaTime / ShowDuration);
                    if (Alpha >= 1)
                    {
                        m_state = StateType.Visible;
                    }
                    break;

                case StateType.Hiding:
                    Alpha = Mathf.Max (0f, Alpha - deltaTime / HideDuration);
                    if (Alpha <= 0)
                    {
                        // The camera is disabled only once alpha reaches 0, so the panel stays
                        // drawn for the whole fade-out.
                        m_camera.enabled = false;
                        m_state = StateType.Hidden;
                    }
                    break;
            }
        }

        /// <summary>
        /// Changing the texture resizes the inset to the image, centred on its position; for
        /// example, a 64x32 image gets width 64 and height 32 with its centre at (-32,-16). A null
        /// texture keeps the old inset.
        /// </summary>
        private static void SetTexture (GUITexture guiTexture, Texture newTexture)
        {
            // Ensure the gui texture adjusts in size to fit the image.
            if (guiTexture.texture != newTexture)
            {
                if (newTexture != null)
                {
                    guiTexture.pixelInset = new Rect
                    {
                        center = new Vector2 (-(newTexture.width * 0.5f), -(newTexture.height * 0.5f)),
                        width = newTexture.width,
                        height = newTexture.height
                    };
                }
                guiTexture.texture = newTexture;
            }
        }

        /// <summary>
        /// Exactly one icon stays active, the one matching the stored type.
        /// </summary>
        private void SetVisibleIcon ()
        {
            m_bannertexture.gameObject.SetActive (ms_showIconType == IconType.Banner);
            m_roundShieldtexture.gameObject.SetActive (ms_showIconType == IconType.RoundShield);
            m_kiteShieldtexture.gameObject.SetActive (ms_showIconType == IconType.KiteShield);
        }

        private void SetTextures ()
        {
            BannerIcon = Client.Instance.ClientCrestBannerTexture;
            RoundShieldIcon = Client.Instance.ClientCrestRoundShieldTexture;
            KiteShieldIcon = Client.Instance.ClientCrestKiteShieldTexture;
        }

        private enum StateType
        {
            Hidden,
            Showing,
            Visible,
            Hiding
        }
    }
}
