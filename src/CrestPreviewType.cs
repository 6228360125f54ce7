/// <summary>
/// Lists the crest preview shapes, a banner and two shield types, with None last at 3.
/// </summary>
public enum CrestPreviewType
{
    Banner = 0,
    KiteShield = 1,
    RoundShield = 2,
    None = 3
}
