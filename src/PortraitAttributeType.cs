/// <summary>
/// Eight portrait attributes, from Gender at 0 to HairColour at 7; Count is 8.
/// </summary>
public enum PortraitAttributeType
{
	Gender = 0,
	Background,
	Clothes,
	Face,
	FacialHair,
	HairStyle,
	Helmet,
	HairColour,
	Count,
}
