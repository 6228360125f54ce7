using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Draws a crest (on a banner or a shield) into a render texture through the CrestLayout of
    /// that shape ("Avatar/Crest/" + shape), from the crest's attributes: pattern, two colours,
    /// emblem, emblem colour and emblem layout. Colours index ClientSharedUISetup.CrestColours;
    /// patterns and emblems are the textures "Avatar/Crest/Pattern01".. and "Avatar/Crest/Emblem01"...
    /// </summary>
    public static class CrestGenerator
    {
        private const string CrestFolder = "Avatar/Crest/";

        private static readonly System.Collections.Generic.Dictionary<CrestPreviewType, CrestLayout> ms_layouts = new System.Collections.Generic.Dictionary<CrestPreviewType, CrestLayout>();

        // The shared UI settings of the realm or of the battle, whichever loaded them.
        private static ClientSharedUISetup SharedUISettings
        {
            get { return ClientRealm.SharedUISettings != null ? ClientRealm.SharedUISettings : ClientBattle.UISettings; }
        }

        public static int CrestColourCount
        {
            get { return SharedUISettings.CrestColours.Length; }
        }

        /// <summary>
        /// Two armies (or the two tones of a crest) must not share a colour.
        /// </summary>
        public static bool IsallowedColourCombo(int colourIndex, int otherColourIndex)
        {
            return colourIndex != otherColourIndex && SharedUISettings.CrestColours[colourIndex] != SharedUISettings.CrestColours[otherColourIndex];
        }

        /// <summary>
        /// Two different colours, at random, that both go with the given one.
        /// </summary>
        public static Vector2 RandomIndexColorsBasedOn(int colourIndex)
        {
            int first = RandomAllowedColour(colourIndex, -1);
            int second = RandomAllowedColour(colourIndex, first);
            return new Vector2(first, second);
        }

        public static Color PrimaryColour(int[] attributeValues)
        {
            return SharedUISettings.CrestColours[attributeValues[(int)CrestAttributeType.PrimaryColour]];
        }

        /// <summary>
        /// Soldiers wear the crest's second tone, which stands out on the first.
        /// </summary>
        public static Color PrimarySoldierColour(int[] attributeValues)
        {
            return SharedUISettings.CrestColours[attributeValues[(int)CrestAttributeType.SecondaryColour]];
        }

        /// <summary>
        /// Colours count the colour table; patterns, emblems and layouts count the textures and
        /// layouts shipped for them.
        /// </summary>
        public static int AttributeVariationCount(CrestAttributeType attribute)
        {
            switch (attribute)
            {
                case CrestAttributeType.PrimaryColour:
                case CrestAttributeType.SecondaryColour:
                case CrestAttributeType.EmblemColour:
                    return CrestColourCount;
                case CrestAttributeType.Layout:
                    CrestLayout layout = LoadLayout(CrestPreviewType.Banner);
                    return layout != null ? layout.EmblemConfigs.Length : 0;
                default:
                    int count = 0;
                    while (Resources.Load<Texture2D>(TextureName(attribute, count)) != null)
                    {
                        ++count;
                    }
                    return count;
            }
        }

        public static RenderTexture CreateRenderTexture(int width, int height, bool useMipMap)
        {
            var texture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32) { name = "RT Crest", useMipMap = useMipMap };
            texture.Create();
            return texture;
        }

        public static void RenderCrest(CrestPreviewType previewType, int[] attributeValues, RenderTexture target, bool usingBackground)
        {
            CrestLayout layout = LoadLayout(previewType);
            if (layout == null)
            {
                return;
            }

            layout.CreateComposite(target, attributeValues,
                Resources.Load<Texture2D>(TextureName(CrestAttributeType.Pattern, attributeValues[(int)CrestAttributeType.Pattern])),
                Resources.Load<Texture2D>(TextureName(CrestAttributeType.Emblem, attributeValues[(int)CrestAttributeType.Emblem])),
                usingBackground);
        }

        /// <summary>
        /// Redraws the realm's flags, whose texture the realm's flag material holds.
        /// </summary>
        public static void RenderFlag(int[] attributeValues)
        {
            CrestLayout layout = LoadLayout(CrestPreviewType.Banner);
            Material material = ClientRealm.RealmSettings.CrestFlagsMaterial;
            if (layout == null)
            {
                return;
            }

            layout.CreateRealmFlag(ClientRealm.RealmSettings.CrestFlagsCompositeMaterial, material.GetTexture("_MainTex") as RenderTexture, attributeValues,
                Resources.Load<Texture2D>(TextureName(CrestAttributeType.Pattern, attributeValues[(int)CrestAttributeType.Pattern])));
        }

        public static void Destroy(RenderTexture texture)
        {
            texture.Release();
            Object.Destroy(texture);
        }

        /// <summary>
        /// Lets go of the layouts made for drawing.
        /// </summary>
        public static void Destroy()
        {
            foreach (CrestLayout layout in ms_layouts.Values)
            {
                layout.Destroy();
                Object.Destroy(layout.gameObject);
            }
            ms_layouts.Clear();
        }

        private static int RandomAllowedColour(int colourIndex, int otherThan)
        {
            int colour;
            do
            {
                colour = Random.Range(0, CrestColourCount);
            } while (!IsallowedColourCombo(colourIndex, colour) || colour == otherThan);
            return colour;
        }

        /// <summary>
        /// The layout of a shape, made from its prefab on first use.
        /// </summary>
        private static CrestLayout LoadLayout(CrestPreviewType previewType)
        {
            if (!ms_layouts.ContainsKey(previewType))
            {
                var prefab = Resources.Load(CrestFolder + previewType) as GameObject;
                if (prefab == null)
                {
                    return null;
                }
                ms_layouts.Add(previewType, ((GameObject)Object.Instantiate(prefab)).GetComponent<CrestLayout>());
            }
            return ms_layouts[previewType];
        }

        private static string TextureName(CrestAttributeType attribute, int index)
        {
            return CrestFolder + (attribute == CrestAttributeType.Pattern ? "Pattern" : "Emblem") + (index + 1).ToString("00");
        }
    }
}
