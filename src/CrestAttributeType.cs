/// <summary>
/// Index into a crest's AttributeValues. The six real attributes keep the order CrestLayout
/// and AvatarSettings index by (colours at 1, 2 and 4, layout at 5; six gold-unlock lists).
/// The other names are the same slots under the names CelebrationPanel uses.
/// </summary>
public enum CrestAttributeType
{
	Background = 0,
	PrimaryColour,
	SecondaryColour,
	Emblem,
	EmblemColour,
	Layout,
	Count,
	Pattern = Background,
	Colour = PrimaryColour,
	EmblemPosition = Layout,
	EmblemScale = Layout,
}
