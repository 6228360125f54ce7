/*
 * Renders crest images into a RenderTexture. CreateMasks blits a mask-mixer pass into a fresh mask
 * texture, then stamps the emblem texture once per non-empty grid cell of the active EmblemConfig.
 * CreateComposite feeds that combined mask to a two-tone pass and then an emblem pass over the
 * target. Colours are looked up in the shared UI settings' CrestColours by entries of an attribute
 * array, so Awake must have found or created those settings before either Create method runs. The
 * config array can be reordered, grown and trimmed, and ActiveConfigIndex picks the entry that
 * drives the grid layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using KingdomsClient;

public class CrestLayout : MonoBehaviour
{
	public Color[]		TwoToneColours = new Color[2];
	public Color		EmblemColour;
	/// <summary>
	/// Both values go straight to the mask mixer material as _VerticalUVEnd and _XScale in
	/// CreateMasks.
	/// </summary>
	public float		TwoToneVerticalUVEnd = 1.0f;
	public float		TwoToneXScale = 1.0f;
	/// <summary>
	/// Border widths are in pixels of the mask texture. CreateMasks turns each positive value into
	/// a fraction of the mask size to inset the emblem grid; zero or a negative value leaves that
	/// edge at 0 or 1.
	/// </summary>
	public int			BorderLeft;
	public int			BorderRight;
	public int			BorderTop;
	public int			BorderBottom;
	public Material		ClearMaterial;
	/// <summary>
	/// Its width and height set the mask resolution in CreateMasks. It is also bound as _MainTex in
	/// both composite passes when a background is used.
	/// </summary>
	public Texture2D	BackgroundTexture;
	public Material		EmblemMaterial;
	public Texture2D	EmblemTexture;
	public Material		TwoToneMaterial;
	public Texture2D	TwoToneTexture;
	public Texture2D	InnerMask;
	public Texture2D	TranslucenceTexture;
	public Texture2D	LightTexture;
	public Material		MaskMixerMaterial;
	public Material		MaskRemoverMaterial;

	/// <summary>
	/// Built by CreateMasks and destroyed at the end of CreateComposite, so it is null again after
	/// a composite finishes.
	/// </summary>
	private RenderTexture				m_combinedMask;
	public	RenderTexture CombinedMask	{ get { return m_combinedMask; } }

	public EmblemConfig[] EmblemConfigs = new EmblemConfig[1];

	/// <summary>
	/// Swaps the entry with the one before it and moves the active index along, so the same config
	/// stays selected. Index 0 has nothing above it and does nothing.
	/// </summary>
	public void MoveConfigUp(int index)
	{
		if (index > 0)
		{
			EmblemConfig a = EmblemConfigs[index];
			EmblemConfig b = EmblemConfigs[index-1];
			EmblemConfigs[index] = b;
			EmblemConfigs[index-1] = a;
			ActiveConfigIndex = index-1;
		}
	}

	/// <summary>
	/// Mirror of MoveConfigUp: the last index has nothing below it, so it does nothing.
	/// </summary>
	public void MoveConfigDown(int index)
	{
		if (index < EmblemConfigs.Length - 1)
		{
			EmblemConfig a = EmblemConfigs[index];
			EmblemConfig b = EmblemConfigs[index+1];
			EmblemConfigs[index] = b;
			EmblemConfigs[index+1] = a;
			ActiveConfigIndex = index+1;
		}
	}

	// Private member data
	private int					m_emblemConfig;
	/// <summary>
	/// Returns null when the array is missing or the index is past its end, and CreateMasks treats
	/// that as nothing to draw.
	/// </summary>
	public	EmblemConfig		ActiveConfig	{ get { return EmblemConfigs != null && EmblemConfigs.Length > ActiveConfigIndex ? EmblemConfigs[ActiveConfigIndex] : null; } }
	public	int					ActiveConfigIndex	{
		get { return m_emblemConfig; }
		// Grows the array to hold the new index. For example, with a length of 1, setting 3
		// resizes to 4 and fills slots 1 to 3 with new configs. Any other null slot is filled in
		// the same pass.
		set { m_emblemConfig = value;
			if (EmblemConfigs == null)
			{
				EmblemConfigs = new EmblemConfig[value + 1];
			}
			else if (EmblemConfigs.Length < value + 1)
			{
				Array.Resize(ref EmblemConfigs, value + 1);
				for (int i = 0; i < EmblemConfigs.Length; i++)
				{
					if (EmblemConfigs[i] == null)
					{
						EmblemConfigs[i] = new EmblemConfig();
					}
				}
			}
		}
	}
	private KingdomsClient.ClientSharedUISetup m_uiSettings;
	#region Public Interface

	public void Destroy()
	{
		if (m_combinedMask != null)
		{
			// Release frees the GPU memory before Destroy removes the texture object.
			m_combinedMask.Release();
			Destroy(m_combinedMask);
			m_combinedMask = null;
			Destroy(gameObject);
		}
	}

	public void AddConfig()
	{
		// Array.Resize leaves the new last slot null.
		Array.Resize(ref EmblemConfigs, EmblemConfigs.Length + 1);
	}

	public void RemoveActiveConfig()
	{
		// Removes the entry at the current active index; the index itself is left as it was.
		if (m_emblemConfig < EmblemConfigs.Length)
		{
			List<EmblemConfig> configs = new List<EmblemConfig>(EmblemConfigs);
			configs.RemoveAt(m_emblemConfig);
			EmblemConfigs = configs.ToArray();
		}
	}

	/// <summary>
	/// Writes one finished crest into targetTexture. The combined mask is rebuilt and then
	/// discarded on every call, so nothing carries over between crests.
	/// </summary>
	public void CreateComposite(RenderTexture targetTexture, int[] attributeIndices, Texture2D backgroundTexture, Texture2D emblemTexture, bool usingBackground = true)
	{
		EmblemTexture = emblemTexture;
		TwoToneTexture = backgroundTexture;
		// attributeIndices needs at least six entries. Entries 1 and 2 pick the tone colours and
		// entry 4 picks the emblem colour, all from CrestColours; entry 5 is the config index, and
		// setting it can grow EmblemConfigs.
		TwoToneColours[0] = m_uiSettings.CrestColours[ attributeIndices[1] ];
		TwoToneColours[1] = m_uiSettings.CrestColours[ attributeIndices[2] ];
		EmblemColour = m_uiSettings.CrestColours[ attributeIndices[4] ];
		ActiveConfigIndex = attributeIndices[5];
		CreateMasks(usingBackground);
		// The old contents are discarded and the target is cleared with ClearMaterial, so the two
		// blending passes start from a known base.
		targetTexture.DiscardContents(true, true);
		Graphics.SetRenderTarget(targetTexture);
		Graphics.Blit(null, targetTexture, ClearMaterial);

		// Per-call copies keep texture and colour changes off the shared material assets. Each
		// copy is destroyed right after its blit.
		Material twoToneMaterial = Instantiate(TwoToneMaterial);
		// With usingBackground false, the background, soft-light and screen textures are bound as
		// null, matching the null inner mask CreateMasks uses in that case.
		Texture2D modifiedBackgroundTexture = (usingBackground) ? BackgroundTexture : null;
		Texture2D modifiedLightTexture = (usingBackground) ? LightTexture : null;
		Texture2D modifiedTranslucenceTexture = (usingBackground) ? TranslucenceTexture : null;
		twoToneMaterial.SetTexture("_MainTex", modifiedBackgroundTexture);
		twoToneMaterial.SetTexture("_CombinedMaskTex", m_combinedMask);
		twoToneMaterial.SetTexture("_SoftlightTex", modifiedLightTexture);
		twoToneMaterial.SetTexture("_ScreenTex", modifiedTranslucenceTexture);
		twoToneMaterial.SetColor("_ToneColour1", TwoToneColours[0]);
		twoToneMaterial.SetColor("_ToneColour2", TwoToneColours[1]);
		// The two-tone pass runs before the emblem pass, so the emblem blends over the toned
		// background.
		Graphics.Blit(null, targetTexture, twoToneMaterial);
		Destroy(twoToneMaterial);

		Material emblemMaterial	= Instantiate(EmblemMaterial);
		emblemMaterial.SetTexture("_MainTex", modifiedBackgroundTexture);
		emblemMaterial.SetTexture("_CombinedMaskTex", m_combinedMask);
		emblemMaterial.SetTexture("_SoftlightTex", modifiedLightTexture);
		emblemMaterial.SetTexture("_ScreenTex", modifiedTranslucenceTexture);
		emblemMaterial.SetColor("_EmblemColor", EmblemColour);
		Graphics.Blit(null, targetTexture, emblemMaterial);
		Destroy(emblemMaterial);

		// Unbinds the target before the mask is destroyed, so the mask is not left bound as the
		// active render texture.
		RenderTexture.active = null;
		DestroyImmediate(m_combinedMask);
		m_combinedMask = null;
	}

	public void CreateRealmFlag(Material material, RenderTexture flagsTexture, int[] attributeIndices, Texture backgroundTexture)
	{
		// The tone colours are stored on the component, but the material is given the colours by a
		// fresh lookup, and no mask is built for flags.
		TwoToneColours[0] = m_uiSettings.CrestColours[ attributeIndices[1] ];
		TwoToneColours[1] = m_uiSettings.CrestColours[ attributeIndices[2] ];
		flagsTexture.DiscardContents(true, true);
		Graphics.SetRenderTarget(flagsTexture);
		// Tells Unity the render-to-texture without a prior clear is intended, which avoids its
		// restore warning.
		flagsTexture.MarkRestoreExpected();
		material.SetTexture("_MainTex", backgroundTexture);
		material.SetColor("_ToneColour1", m_uiSettings.CrestColours[ attributeIndices[1] ]);
		material.SetColor("_ToneColour2", m_uiSettings.CrestColours[ attributeIndices[2] ]);
		Graphics.Blit(backgroundTexture, flagsTexture, material);
	}

	public void CreateMasks(bool usingBackground = true)
	{
		// The early return leaves m_combinedMask as it was, and CreateComposite then binds
		// whatever value it holds.
		if(ActiveConfig == null || EmblemConfigs == null || InnerMask == null)
		{
			return;
		}

		// The mask matches the background's pixel size, with a 32-bit depth buffer and ARGB32
		// colour.
		RenderTexture compositeMaskTexture = new RenderTexture(BackgroundTexture.width, BackgroundTexture.height, 32, RenderTextureFormat.ARGB32);
		RenderTexture.active = compositeMaskTexture;
		// GL.Clear acts on RenderTexture.active, so the mask must be made active first. PushMatrix
		// is paired with the PopMatrix after the emblem loop.
		GL.PushMatrix();
		GL.LoadPixelMatrix(0, compositeMaskTexture.width, compositeMaskTexture.height, 0);
		GL.Clear(true, true, Color.clear);
		Material maskMixer = Instantiate(MaskMixerMaterial);
		Material maskRemover = Instantiate(MaskRemoverMaterial);

		maskMixer.SetTexture("_InnerMask", usingBackground ? InnerMask : null);
		maskMixer.SetTexture("_TwoToneMask", TwoToneTexture);
		maskMixer.SetFloat("_VerticalUVEnd", TwoToneVerticalUVEnd);
		maskMixer.SetFloat("_XScale", TwoToneXScale);
		Graphics.Blit(null, compositeMaskTexture, maskMixer);

		if (EmblemTexture != null)
		{
			// This is the same entry ActiveConfig returns. Resize runs before the loop reads
			// Scales and Positions at index x + y * GridSize.
			EmblemConfig config = EmblemConfigs[m_emblemConfig];
			config.Resize(ActiveConfig.GridSize);

			float left = 0.0f;
			float right = 1.0f;
			float bottom = 1.0f;
			float top = 0.0f;

			// Edges are fractions in a top-down layout where top is 0. Example: a mask 256 pixels
			// wide with left and right borders of 16 gives left = 0.0625 and right = 240 / 256 =
			// 0.9375.
			if (BorderLeft > 0)
			{
				left = (float)BorderLeft / (float)compositeMaskTexture.width;
			}
			if (BorderRight > 0)
			{
				right = (float)(compositeMaskTexture.width - BorderRight) / (float)compositeMaskTexture.width;
			}
			if (BorderBottom > 0)
			{
				bottom = (float)(compositeMaskTexture.height - BorderBottom) / (float)compositeMaskTexture.height;
			}
			if (BorderTop > 0)
			{
				top = (float)BorderTop / (float)compositeMaskTexture.height;
			}

			// With the widths above and a GridSize of 2, xSize = 0.875 / 2 = 0.4375 of the texture
			// per cell.
			float xSize = (right - left) / (float)ActiveConfig.GridSize;
			float ySize = (bottom - top) / (float)ActiveConfig.GridSize;

			for (int y = 0; y < ActiveConfig.GridSize; ++y)
			{
				for (int x = 0; x < ActiveConfig.GridSize; ++x)
				{
					float scale = ActiveConfig.Scales[x + y * ActiveConfig.GridSize];
					// A cell whose scale is zero or below gets no emblem.
					if (scale <= 0.0f)
					{
						continue;
					}

					float scaledWidth = xSize * scale;
					float scaledHeight = ySize * scale;
					// Centres the shrunken emblem in its cell. Example: xSize 0.4375 and scale 0.5
					// give a width of 0.21875 and an adjustment of 0.109375.
					float xPivotCentreAdjust = (xSize - scaledWidth) * 0.5f;
					float yPivotCentreAdjust = (ySize - scaledHeight) * 0.5f;

					float xOffset = left + (xSize * x);
					float yOffset = top + (ySize * y);

					// Offsets are in the same texture fractions as the cell sizes and are added to
					// the cell's top-left corner.
					Vector2 offset = ActiveConfig.Positions[x + y * ActiveConfig.GridSize];
					if (offset != Vector2.zero)
					{
						xOffset += offset.x;
						yOffset += offset.y;
					}

					// The layout measures y from the top, so it is flipped into UV space. With one
					// full cell (top 0, scale 1), y = 1 - 0 - 1 = 0. Continuing the x example,
					// cell x = 1 starts at 0.0625 + 0.4375 + 0.109375 = 0.609375.
					Rect emblemUVTransform = new Rect(xOffset + xPivotCentreAdjust, 1.0f - (yOffset + yPivotCentreAdjust) - ySize * scale, xSize * scale, ySize * scale);

					// Packs the reciprocal of the cell's size and its origin into one vector for
					// the mask remover shader.
					maskRemover.SetVector("_offset_ST", new Vector4(1.0f / emblemUVTransform.width, 1.0f / emblemUVTransform.height, emblemUVTransform.x, emblemUVTransform.y));

					Graphics.Blit(EmblemTexture, compositeMaskTexture, maskRemover);
				}
			}
		}
		// Restores the GL matrix pushed above and unbinds the mask before it is kept as the
		// combined mask.
		GL.PopMatrix();
		RenderTexture.active = null;
		m_combinedMask = compositeMaskTexture;

		Destroy(maskMixer);
		Destroy(maskRemover);
	}
	#endregion // Public Interface

	void Awake()
	{
		// Reuses a settings instance already in the scene, found by its clone name, or
		// instantiates one from Resources.
		GameObject uiSettings = GameObject.Find("ClientSharedUISettings(Clone)") ?? (GameObject)(Instantiate(Resources.Load("ClientSharedUISettings")));
		m_uiSettings = uiSettings.GetComponent<KingdomsClient.ClientSharedUISetup>();
	}
}
