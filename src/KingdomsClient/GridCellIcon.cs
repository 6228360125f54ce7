/*
 * Wraps scene objects used as markers over grid cells. GridCellIcon instantiates a prefab under a
 * panel and sets sprite depths, colour, scale, frame and an optional number label. Each Update
 * call places it over its cell, and clicks are forwarded to ClientRealmState. During the tutorial,
 * only icons the UI manager reports as highlighted get through. GridCellProgressBar clones a
 * progress-bar template found once under the UI root and exposes setters for value, colour,
 * position and width. HuntingPreyGridCellIcon is a fixed-style icon offset above its cell. Each
 * Destroy method removes the object's scene GameObject.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
	// This is a wrapper class for stuff in the Unity scene.
	public class GridCellIcon
	{
        /// <summary>
        /// Holds the prefab's own local scale, captured at construction. Scale multiplies against
        /// this value, so repeated sets do not compound.
        /// </summary>
        public readonly Vector3 OriginalScale;

        private readonly ClientRealmState m_clientRealmState;

        /// <summary>
        /// Most of the setup runs only when Instantiate yields a GameObject; otherwise
        /// OriginalScale stays zero and no click handler is wired.
        /// </summary>
        public GridCellIcon(ClientRealmState clientRealmState, GameObject panel, GameObject prefab, ClientGridCell cell, Vector2 offset, string id, IconType iconType, Color colour, Vector3 scale, bool showFrame, float angle = 0f, bool interactive = false)
		{
			m_clientRealmState = clientRealmState;

            ID = id;
            Cell = cell;
            Type = iconType;
            GameObject = (GameObject.Instantiate(prefab) as GameObject);

            if (GameObject != null)
            {
                GameObject.name = id;

                // Each icon type gets a band of three depths: frame at depthOffset, icon at +1 and
                // label at +2. A type with value 5 draws at 15, 16 and 17, so higher types draw
                // above lower ones.
                int depthOffset = (int)iconType * 3;

                UISprite sprite = GameObject.GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.color = colour;
                    sprite.pivot = UIWidget.Pivot.Center;
                    sprite.depth = depthOffset;
                }

                // The prefab must have an Icon child with a UISprite. Its sprite name comes from
                // the icon type.
                UISprite icon = GameObject.transform.FindIncludingInactive("Icon").GetComponent<UISprite>();
                icon.spriteName = IconTypeInfo.GetIconSpriteName(iconType);
                icon.depth = depthOffset + 1;

                Transform quantityTransform = GameObject.transform.FindIncludingInactive("Label");
                if (quantityTransform != null)
                {
                    quantityTransform.GetComponent<UILabel>().depth = depthOffset + 2;
                }

                // Captured before the requested scale is applied, so it is the prefab's unscaled
                // size.
                OriginalScale = GameObject.transform.localScale;

                Vector3 effectiveScale = OriginalScale;
                // Component-wise product. A prefab scale of (2,2,1) with scale (0.5,0.5,1) gives
                // (1,1,1).
                effectiveScale.Scale(scale);

                // The local scale is set after re-parenting, so the final local scale under the
                // panel is exactly effectiveScale.
                GameObject.transform.parent = panel.transform;
                GameObject.transform.localScale = effectiveScale;

                // Angle rotates the object now. Offset is stored and only applied when Update
                // runs.
                Angle = angle;
                Offset = offset;

                if (quantityTransform != null)
                {
                    // Types 123 to 132 show a number equal to the type minus 123, i.e. 0 to 9;
                    // type 127 shows "4", which gets a trailing space. Every other type gets an
                    // empty string, which deactivates the label.
                    string val = ((int)iconType >= 123) && ((int)iconType <= 132) ? ((int)iconType-123).ToString() : string.Empty;
                    if (val == "4")
                        val = val + " ";
                    quantityTransform.GetComponent<UILabel>().text = val;
                    NGUIHelpers.SetActive(GameObject.transform.FindIncludingInactive("Label").gameObject, string.IsNullOrEmpty(val) ? false : true);
                }
                NGUIHelpers.SetActive(GameObject, true);

                // Must follow the assignment of Type, because the setter switches on it.
                ShowCircleFrame = showFrame;

                UIButtonClick button = GameObject.GetComponent<UIButtonClick>();
                if (button != null)
                {
                    // Clicks are routed to OnClicked. The component is enabled only when
                    // interactive was passed as true.
                    button.enabled = interactive;
                    button.OnClicked = OnClicked;
                }
            }
		}

        public Vector2 Offset { get; set; }

        public GameObject GameObject { get; private set; }
        public ClientGridCell Cell { get; private set; }
        public IconType Type { get; set; }
        public string ID { get; private set; }

        /// <summary>
        /// Tints every UISprite in the icon and its children, frame included, white or gray. This
        /// replaces any colour set earlier through Colour or the constructor.
        /// </summary>
        public void ShowEnabled(bool enabled)
        {
            UISprite[] iconSprites = GameObject.GetComponentsInChildren<UISprite>();
            foreach(UISprite sprite in iconSprites)
            {
                sprite.color = enabled ? Color.white : Color.gray;
            }
        }

        /// <summary>
        /// Gold, Food, Stone, Silver and Wood use the round frame whatever the value. Other types
        /// use the round frame for true and the diamond frame for false. Only the frame sprite on
        /// the root is changed.
        /// </summary>
        public bool ShowCircleFrame
        {
            set
            {
                UISprite sprite = GameObject.GetComponent<UISprite>();
                if (sprite != null)
                {
                    switch (Type)
                    {
                        case IconType.Gold:
                            sprite.spriteName = "RE_resource_frame";
                            break;
                        case IconType.Food:
                        case IconType.Stone:
                        case IconType.Silver:
                        case IconType.Wood:
                            sprite.spriteName = "RE_resource_frame";
                            break;
                        default:
                            sprite.spriteName = (value ? "RE_resource_frame" : "RE_resource_frame_diamond");
                            break;
                    }
                }
            }
        }

        public Color Colour
        {
            set
            {
                UISprite sprite = GameObject.GetComponent<UISprite>();
                if (sprite != null)
                {
                    GameObject.GetComponent<UISprite>().color = value;
                }
            }
        }

        /// <summary>
        /// The result depends only on the latest value. A value of (2,2,1) on an original scale of
        /// (1,1,1) gives (2,2,1) no matter how often it is set.
        /// </summary>
        public Vector3 Scale
        {
            set
            {
                Vector3 eScale = OriginalScale;
                eScale.x *= value.x;
                eScale.y *= value.y;
                eScale.z *= value.z;

                GameObject.transform.localScale = eScale;
            }
        }

        /// <summary>
        /// Rotates about the z axis by value degrees, replacing any earlier rotation.
        /// </summary>
        public float Angle
        {
            set
            {
                GameObject.transform.localRotation = Quaternion.Euler(0, 0, value);
            }
        }

		/// <summary>
		/// Clearing GameObject makes a second call do nothing. The other members dereference
		/// GameObject and must not be used after this.
		/// </summary>
		public void Destroy()
		{
			if (GameObject != null)
			{
				UnityEngine.Object.Destroy(GameObject);
                GameObject = null;
			}	
		}

        /// <summary>
        /// Hides by making the frame sprite fully transparent rather than deactivating the object.
        /// Showing again sets opaque white, replacing any colour set through Colour.
        /// </summary>
        public void Show(bool show)
        {
            UISprite sprite = GameObject.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.color = show ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Passes this icon's Cell and ID to the realm state, not the clicked GameObject.
        /// </summary>
        private void OnClicked(GameObject icon)
        {
            // If tutorial is active, and this cell has not been highlighted, exit.
            if (!m_clientRealmState.TutorialActive || m_clientRealmState.UIManager.IsIconHighlighted(icon))
            {
                m_clientRealmState.OnGridCellIconClicked(Cell, ID);
            }
        }

		/// <summary>
		/// Must be called repeatedly for the icon to follow its cell. Offset is divided by
		/// NGUIHelpers.UIScale before being added to the cell centre, so offset (0,10) at UIScale 2
		/// moves the icon 5 units up. Z is fixed at 10.
		/// </summary>
		public virtual void Update()
		{
            Vector3 gridPosition = Cell.NGUIPosition(UIAnchor.Side.Center) + new Vector3(Offset.x, Offset.y, 0f) / NGUIHelpers.UIScale;

            int relativeStackedIndex = 0;
			GameObject.transform.localPosition = new Vector3(gridPosition.x, gridPosition.y + relativeStackedIndex, 10f);
		}
	}

    public class GridCellProgressBar
    {
        private readonly UISlider m_progressDisplay;
        private readonly UIFilledSprite m_progressDisplayBar;
        /// <summary>
        /// Starts at -1 so the first PixelWidth assignment of any real width always reaches the
        /// widgets.
        /// </summary>
        private int m_pixelWidth = -1;
        /// <summary>
        /// Shared by all bars. It is looked up once, on first construction, and then reused as the
        /// source that each bar clones.
        /// </summary>
        private static GameObject msProgressDisplayPrefab = null;

        public GridCellProgressBar(string name = null)
        {
            // Look up the progress bar template in the UI root the first time it is needed.
            if(msProgressDisplayPrefab == null)
            {
                msProgressDisplayPrefab = ClientComponent.UIRoot.FindIncludingInactive("StructureConstructionProgress").gameObject;
            }
            GameObject progressDisplay = GameObject.Instantiate(msProgressDisplayPrefab) as GameObject;
            if(name != null)
            {
                progressDisplay.name = name;
            }

            progressDisplay.SetActive(true);
            // Each clone sits beside the template under the same parent, at the parent's origin
            // and with the template's scale.
            progressDisplay.transform.parent = msProgressDisplayPrefab.transform.parent;
            progressDisplay.transform.localPosition = Vector3.zero;
            progressDisplay.transform.localScale = msProgressDisplayPrefab.transform.localScale;

            m_progressDisplay = progressDisplay.GetComponent<UISlider>();
            m_progressDisplayBar = progressDisplay.transform.FindIncludingInactive("Foreground").GetComponent<UIFilledSprite>();
            NGUIHelpers.SetActive(m_progressDisplay.gameObject, true);
        }

        public float Value
        {
            set
            {
                m_progressDisplay.value = value;
            }
        }

        public Color Colour
        {
            set
            {
                m_progressDisplayBar.color = value;
            }
        }

        public Vector3 Position
        {
            set
            {
                m_progressDisplay.transform.localPosition = value;
            }
        }

        /// <summary>
        /// The foreground is 4 narrower than the background, so 100 gives widths of 100 and 96.
        /// Setting the width already applied skips the widget updates.
        /// </summary>
        public int PixelWidth
        {
            set
            {
                if (m_pixelWidth != value)
                {
                    m_progressDisplay.backgroundWidget.width = value;
                    m_progressDisplay.foregroundWidget.width = value - 4;
                    m_pixelWidth = value;
                }
            }
        }

        public void Destroy()
        {
            // Destroys only this bar's clone; the shared template stays in place for later bars.
            GameObject.Destroy(m_progressDisplay.gameObject);
        }
    }

    // This is a wrapper class for stuff in the Unity scene.
    public class HuntingPreyGridCellIcon : GridCellIcon
	{
		/// <summary>
		/// Uses fixed settings: offset (0,10), white, no circle frame (so non-resource types get
		/// the diamond frame) and no click handling.
		/// </summary>
		public HuntingPreyGridCellIcon(ClientRealmState clientRealmState, GameObject panel, GameObject prefab, ClientGridCell preyCell, string id, IconType iconType)
            : base(clientRealmState, panel, prefab, preyCell, Vector2.up * 10f, id, iconType, Color.white, Vector2.one, false)
		{
            NGUIHelpers.SetActive(GameObject, true);
		}
		
		/// <summary>
		/// Places the icon the same way as the base Update: cell centre plus Offset scaled by
		/// NGUIHelpers.UIScale, at z 10.
		/// </summary>
		public override void Update()
		{
            Vector3 nguiPosition = Cell.NGUIPosition(UIAnchor.Side.Center);

            nguiPosition += new Vector3(Offset.x, Offset.y, 0f) / NGUIHelpers.UIScale;

            GameObject.transform.localPosition = new Vector3(nguiPosition.x, nguiPosition.y, 10f);
		}
	}
}
