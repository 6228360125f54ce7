/*
 * Lays out one cell's uncollected resource packages as an arc of NGUI icons and plays their
 * collection animation. Each unit gets one icon, except a gift package, which gets one. The
 * constructor places the icons and, when it replaces an older pickup, takes over that pickup's
 * animation start time. OnPickedUp or StartAnimation set the start time, and Update, called each
 * frame by its owner, scales, fades and moves the icons until the half-second run finishes and
 * reports that it is done. Destroy removes the icons from the UI manager and empties the
 * package-to-icons map, after which the icon counts read zero.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Holds a set of resource packages that visually present themselves as icons.
    /// </summary>
    public class ClientGridCellPickup
    {
        /// <summary>
        /// Length of the collection animation in seconds; Update maps the elapsed time to a
        /// progress p that runs from 0 to 1 over this span.
        /// </summary>
        private const float AnimTime = 0.5f;

        /// <summary>
        /// Cell the icons fly towards while animating; when it is null, the icons grow and fade in
        /// place.
        /// </summary>
        private ClientGridCell m_targetCollector;
        /// <summary>
        /// Time.time when the animation began; zero means idle, and Update sets it back to zero
        /// once progress reaches 1.
        /// </summary>
        private float m_animTimeStart;

        private readonly UIManager m_uiManager;
        private readonly List<ResourcePackage> m_resourcePackages;
        /// <summary>
        /// Each package maps to an array sized to the total icon count n of all packages and
        /// indexed by global icon position; a package fills only its own slots, so the other slots
        /// stay null.
        /// </summary>
        private readonly Dictionary<ResourcePackage, GridCellIcon[]> m_packageIconsPairs;

        public ClientGridCellPickup(UIManager uiManager, ClientGridCell gridCell, List<ResourcePackage> resourcePackages, ClientGridCellPickup previous = null)
        {
            m_packageIconsPairs = new Dictionary<ResourcePackage, GridCellIcon[]>();

            GridCell = gridCell;
            m_uiManager = uiManager;
            m_resourcePackages = resourcePackages;

            // n is the total icon count across all packages; it must be known before any icon is
            // placed because the spacing and the arc shape depend on it.
            int n = 0;
            foreach (var resourcePackage in m_resourcePackages)
            {
                n += GetUnitsCount(resourcePackage);
            }

            int i = 0;
            foreach (var resourcePackage in m_resourcePackages)
            {
                int unitsCount = GetUnitsCount(resourcePackage);

                var spriteName = GetSpriteName(resourcePackage);

                float gridIconX = uiManager.GridCellIconDimensions.x;
                // Spacing is half an icon width, narrowed when many icons share the cell: with a
                // 40-unit icon and n = 4, min(20, 40*1.5/4) = 15.
                float distanceX = Mathf.Min(gridIconX * 0.5f, gridIconX * 1.5f / n);
                // Centers the row on the cell: with n = 4 and spacing 15, the icons sit at x =
                // -22.5, -7.5, 7.5 and 22.5.
                Vector2 basePosition = new Vector2(-distanceX * (n - 1) * 0.5f, 0);

                if (!m_packageIconsPairs.ContainsKey(resourcePackage))
                {
                    m_packageIconsPairs.Add(resourcePackage, new GridCellIcon[n]);
                }

                for (int k = 0; k < unitsCount; k++)
                {
                    // i is the running offset of this package's first icon, so the indices run
                    // from 0 to n-1 across all packages.
                    int iconIndex = i + k;
                    Vector2 position = basePosition + Vector2.right * distanceX * iconIndex;
                    // phi runs from 0 for the first icon to pi for the last, so sin(phi) lowers
                    // the middle icons by up to half an icon height and the row forms a downward
                    // arc; a single icon gets phi 0 and stays at y = 0.
                    float phi = n > 1 ? Mathf.Lerp(0, Mathf.PI, iconIndex / (float)(n - 1)) : 0;
                    position.y = -uiManager.GridCellIconDimensions.y * Mathf.Sin(phi) * 0.5f;
                    GridCellIcon icon = m_uiManager.ShowGridCellIcon(gridCell, position, "Pickup" + iconIndex, spriteName, Color.white, Vector3.one, true, 0, true, true);
                    UISprite widget = icon.GameObject.GetComponent<UISprite>();
                    if (widget != null)
                    {
                        // Depths rise by 2 per icon, so later icons draw over earlier ones; the
                        // child sprite named Icon takes the even depth just below its frame's odd
                        // depth (100 and 101 for the first icon).
                        widget.depth = (iconIndex) * 2 + 101;
                    }

                    Transform t = icon.GameObject.transform.FindIncludingInactive("Icon");
                    if (t != null)
                    {
                        var w = t.GetComponent<UISprite>();
                        if (w != null)
                        {
                            w.depth = (iconIndex) * 2 + 100;
                        }
                    }

                    m_packageIconsPairs[resourcePackage][iconIndex] = icon;
                }
                i += unitsCount;
            }

            // If we are replacing an animating Pickup, transfer the existing animation
            if (previous != null)
            {
                this.m_animTimeStart = previous.m_animTimeStart;
            }
        }

        #region Properties
        public ClientGridCell GridCell { get; private set; }
        public bool IsAnimating { get { return m_animTimeStart > 0; } }

        /// <summary>
        /// AssociatedCell and ResourceType read only the first key the dictionary enumerates, so
        /// each describes a single package.
        /// </summary>
        public GridCell AssociatedCell
        {
            get { return m_packageIconsPairs.Keys.First().AssociatedCell; }
        }

        public ResourceType ResourceType
        {
            get { return m_packageIconsPairs.Keys.First().Type; }
        }

        /// <summary>
        /// Counts packages of the given type, not their units: two packages of five workers each
        /// give 2.
        /// </summary>
        public int ResourceTypeCount(ResourceType resourceType)
        {
            int count = 0;
            foreach (KeyValuePair<ResourcePackage, GridCellIcon[]> item in m_packageIconsPairs)
            {
                if (item.Key.Type == resourceType)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the ID in slot 0 of the first enumerated array, or an empty string when no
        /// packages remain, for example after Destroy.
        /// </summary>
        public string FirstID
        {
            get
            {
                foreach (var pair in m_packageIconsPairs)
                {
                    return pair.Value[0].ID;
                }

                return string.Empty;
            }
        }

        public bool HasActiveIcons { get { return IconCount > 0; } }
        /// <summary>
        /// Sums the array lengths, which counts slots whether filled or null; once Destroy has
        /// cleared the map it returns 0, and HasActiveIcons becomes false.
        /// </summary>
        public int IconCount
        {
            get
            {
                int count = 0;
                foreach (var pair in m_packageIconsPairs)
                {

                    count += pair.Value.Length;
                }
                return count;
            }
        }

        #endregion

        /// <summary>
        /// A package with the gift flag opens the daily reward panel, with the flag masked off to
        /// name the resource, and returns before any animation or sound; otherwise a call made
        /// while already animating is ignored.
        /// </summary>
        public void OnPickedUp(ClientGridCell targetCollector = null)
        {
            this.m_targetCollector = targetCollector;
            foreach (ResourcePackage pack in m_resourcePackages)
            {
                if ((pack.Type & ResourceType.IsGiftBit) > 0)
                {
                    var resourceType = pack.Type & ~ResourceType.IsGiftBit;
                    m_uiManager.GamePanelManager.TryShowDailyRewardPanel(resourceType.ToString(), pack.UnitCount, GridCell);
                    return;
                }
            }

            if (m_animTimeStart > 0)
            {
                return;
            }

            m_animTimeStart = Time.time;


            SoundEngine.TriggerUISound("realm_ui_pickup_generic");
        }

        /// <summary>
        /// Unlike OnPickedUp, this restarts the timer unconditionally, plays no sound and leaves
        /// the target collector unchanged.
        /// </summary>
        public void StartAnimation()
        {
            m_animTimeStart = Time.time;
        }

        /// <summary>
        /// Each removal call overwrites the flag, so the result comes from the last icon removed;
        /// it is false when there were no icons.
        /// </summary>
        public bool Destroy()
        {
            bool hasActiveDecal = false;

            foreach (KeyValuePair<ResourcePackage, GridCellIcon[]> keyValuePair in m_packageIconsPairs)
            {
                GridCellIcon[] val = keyValuePair.Value;

                for (int i = 0; i < val.Length; i++)
                {
                    if (val[i] != null)
                    {
                        m_uiManager.TryRemoveGridCellIcon(GridCell, val[i].ID, out hasActiveDecal);
                    }
                }
            }
            m_packageIconsPairs.Clear();

            return hasActiveDecal;
        }

        /// <summary>
        /// A gift package shows a single gift icon whatever its unit count; any other package shows
        /// one icon per unit.
        /// </summary>
        private int GetUnitsCount(ResourcePackage resourcePackage)
        {
            return ((resourcePackage.Type & ResourceType.IsGiftBit) > 0) ? 1 : resourcePackage.UnitCount;
        }

        private IconType GetSpriteName(ResourcePackage resourcePackage)
        {
            return ((resourcePackage.Type & ResourceType.IsGiftBit) > 0) ? IconType.ResourceGift : IconTypeInfo.GetIconType(resourcePackage.Type);
        }

        /// <summary>
        /// Returns true only on the frame the animation completes, which the owner uses to remove
        /// and destroy this pickup; while idle it returns false.
        /// </summary>
        public bool Update()
        {
            if (m_animTimeStart > 0)
            {
                // Example: 0.25 s after the start, p = 0.5.
                float p = Mathf.Clamp01((Time.time - m_animTimeStart) / AnimTime);
                foreach (KeyValuePair<ResourcePackage, GridCellIcon[]> kv in m_packageIconsPairs)
                {
                    // A soldier package finishes the animation at once: p is forced to 1 and the
                    // loop stops, so icons of this package and of later ones are left unchanged.
                    if (kv.Key.Type == ResourceType.Soldier)
                    {
                        p = 1f;
                        break;
                    }
                    
                    var icons = kv.Value;

                    bool visible = kv.Key.Visible;

                    if (visible)
                    {
                        for (int i = 0; i < icons.Length; i++)
                        {
                            if (icons[i] != null)
                            {
                                // Raising p to the power i + 1 staggers the icons: at p = 0.5, the
                                // first icon has alpha 0.5 and scale 1.25, and the second has
                                // alpha 0.75 and scale 1.125.
                                icons[i].GameObject.transform.localScale = icons[i].OriginalScale * (1f + 0.5f * Mathf.Pow(p, i + 1));
                                icons[i].GameObject.GetComponent<UIWidget>().alpha = 1 - Mathf.Pow(p, i + 1);

                                if (m_targetCollector != null)
                                {
                                    Vector3 toTarget = m_targetCollector.NGUIPosition(UIAnchor.Side.Center) - icons[i].GameObject.transform.localPosition;
                                    // Each frame moves an icon by a fraction p of its remaining
                                    // distance to the collector's center, so it lands on the
                                    // target when p reaches 1.
                                    icons[i].GameObject.transform.localPosition += toTarget * p;
                                }
                            }
                        }
                    }
                }

                if (p >= 1f)
                {
                    m_animTimeStart = 0f;
                }

                return p >= 1f;
            }

            return false;
        }

        /// <summary>
        /// Switches visibility through alpha only; while an animation runs, Update overwrites this
        /// alpha on its next frame.
        /// </summary>
        public void Show(bool value)
        {
            foreach (KeyValuePair<ResourcePackage, GridCellIcon[]> keyValuePair in m_packageIconsPairs)
            {
                var icons = keyValuePair.Value;

                foreach (var icon in icons)
                {
                    if (icon != null)
                    {
                        icon.GameObject.GetComponent<UIWidget>().alpha = value ? 1 : 0;
                    }
                }
            }
        }
    }
}
