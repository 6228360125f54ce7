using System;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Draws a lord's portrait into a render texture: each attribute is a layer texture
    /// ("Avatar/Portrait/" + its name in the string table + number, e.g. "Face_Male_03")
    /// composited through the avatar composite material, back to front in attribute order.
    /// </summary>
    public static class PortraitGenerator
    {
        private const string LayerFolder = "Avatar/Portrait/";

        /// <summary>
        /// How many choices an attribute has for a gender: as many as the attribute has names
        /// in the string table ("Portrait_Face_Female_01".."Portrait_Face_Female_13" gives 13).
        /// Backgrounds are shared by both genders, and women wear hats where men wear helmets.
        /// </summary>
        public static int AttributeVariationCount(GenderType gender, PortraitAttributeType attribute)
        {
            if (attribute == PortraitAttributeType.Gender)
            {
                return (int)GenderType.None;
            }

            string prefix = "Portrait_" + LayerName(gender, attribute);
            int count = 0;
            foreach (string name in Enum.GetNames(typeof(LocalizedStringID)))
            {
                if (name.StartsWith(prefix))
                {
                    ++count;
                }
            }
            return count;
        }

        public static RenderTexture CreateRenderTexture(int width = 310, int height = 400, bool useMipMap = false)
        {
            var texture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32) { name = "RT Portrait", useMipMap = useMipMap };
            texture.Create();
            return texture;
        }

        public static void RenderPortrait(int[] attributeValues, RenderTexture target)
        {
            var material = Resources.Load<Material>("Avatar/Materials/CompositeMaterial");
            var gender = (GenderType)attributeValues[(int)PortraitAttributeType.Gender];

            Graphics.SetRenderTarget(target);
            GL.Clear(true, true, Color.clear);
            for (var attribute = PortraitAttributeType.Background; attribute < PortraitAttributeType.Count; ++attribute)
            {
                // Value 0 is "none" for the optional layers; layer numbers start at 01.
                int value = attributeValues[(int)attribute];
                var layer = Resources.Load<Texture2D>(LayerFolder + LayerName(gender, attribute) + (value + 1).ToString("00"));
                if (layer != null && material != null)
                {
                    Graphics.Blit(layer, target, material);
                }
            }
            RenderTexture.active = null;
        }

        public static void Destroy(RenderTexture texture)
        {
            texture.Release();
            UnityEngine.Object.Destroy(texture);
        }

        /// <summary>
        /// The attribute's name in the string table with the gender part, e.g. "Face_Male_",
        /// "Hat_Female_", "Background_".
        /// </summary>
        private static string LayerName(GenderType gender, PortraitAttributeType attribute)
        {
            switch (attribute)
            {
                case PortraitAttributeType.Background: return "Background_";
                case PortraitAttributeType.HairStyle: return "Hair_" + gender + "_";
                case PortraitAttributeType.Helmet: return (gender == GenderType.Female ? "Hat_" : "Helmet_") + gender + "_";
                default: return attribute + "_" + gender + "_";
            }
        }
    }
}
