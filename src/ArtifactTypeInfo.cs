/// <summary>
/// Maps each artifact type to its display data through three parallel switches: one for the sprite
/// name, one for the header name ID and one for the flavour text ID. GetPowerType finds the power
/// tied to an artifact by searching in the other direction. Values with no case fall out of a
/// switch to null or LocalizedStringID.None, so a caller has to handle those results. Adding an
/// artifact means adding a case to each switch, and also to PowerTypeInfo so that GetPowerType can
/// find it.
/// </summary>
public class ArtifactTypeInfo
{
	public static string GetArtifactSpriteName(ArtifactType artifactType)
	{
		switch (artifactType)
		{
			case ArtifactType.Chalice: return "RE_artifact_challice";
			case ArtifactType.Nail: return "RE_artifact_holy_nail";
			case ArtifactType.Blood: return "RE_artifact_holy_blood";
			case ArtifactType.ThornCrown: return "RE_artifact_crown_thorns";
			case ArtifactType.Robe: return "RE_artifact_robe";
			case ArtifactType.Veil: return "RE_artifact_veil";
			case ArtifactType.Cross: return "RE_artifact_fragment_cross";
			case ArtifactType.Lance: return "RE_artifact_lance";
			case ArtifactType.IronCrown: return "RE_artifact_iron_crown";
		}

		// Values with no case reach here and get null rather than a sprite name, so code that
		// loads the sprite needs a null check.
		return null;
	}

	public static LocalizedStringID GetArtifactNameStringID(ArtifactType artifactType)
	{
		switch (artifactType)
		{
			case ArtifactType.Chalice: return LocalizedStringID.Church_Header_Artifact_Chalice;
			case ArtifactType.Nail: return LocalizedStringID.Church_Header_Artifact_Nail;
			case ArtifactType.Blood: return LocalizedStringID.Church_Header_Artifact_Blood;
			case ArtifactType.ThornCrown: return LocalizedStringID.Church_Header_Artifact_ThornCrown;
			case ArtifactType.Robe: return LocalizedStringID.Church_Header_Artifact_Robe;
			case ArtifactType.Veil: return LocalizedStringID.Church_Header_Artifact_Veil;
			case ArtifactType.Cross: return LocalizedStringID.Church_Header_Artifact_Cross;
			case ArtifactType.Lance: return LocalizedStringID.Church_Header_Artifact_Lance;
			case ArtifactType.IronCrown: return LocalizedStringID.Church_Header_Artifact_IronCrown;
		}

		return LocalizedStringID.None;
	}

    public static LocalizedStringID GetArtifactFlavourStringID(ArtifactType artifactType)
    {
        switch (artifactType)
        {
            case ArtifactType.Chalice: return LocalizedStringID.Church_Info_Artifact_Chalice;
            case ArtifactType.Nail: return LocalizedStringID.Church_Info_Artifact_Nail;
            case ArtifactType.Blood: return LocalizedStringID.Church_Info_Artifact_Blood;
            case ArtifactType.ThornCrown: return LocalizedStringID.Church_Info_Artifact_ThornCrown;
            case ArtifactType.Robe: return LocalizedStringID.Church_Info_Artifact_Robe;
            case ArtifactType.Veil: return LocalizedStringID.Church_Info_Artifact_Veil;
            case ArtifactType.Cross: return LocalizedStringID.Church_Info_Artifact_Cross;
            case ArtifactType.Lance: return LocalizedStringID.Church_Info_Artifact_Lance;
            case ArtifactType.IronCrown: return LocalizedStringID.Church_Info_Artifact_IronCrown;
        }

        return LocalizedStringID.None;
    }

    public static PowerType GetPowerType(ArtifactType artifactType)
    {
        // This is a reverse lookup: it casts each integer 0 through 9 to PowerType and asks
        // PowerTypeInfo which artifact that power belongs to. The first matching power wins, and
        // no power value above 9 is ever tried. For example, if power 3 maps to Lance,
        // GetPowerType(Lance) stops at i = 3 and returns (PowerType)3.
        for (int i = 0; i < 10; i++)
        {
            PowerType powerType = (PowerType)i;
            if (PowerTypeInfo.GetArtifactType(powerType) == artifactType)
                return powerType;
        }
        // Reached when none of the ten tried powers maps to this artifact.
        return PowerType.None;
    }
}
