/// <summary>
/// Defines Infinite as the plain integer 9999 (hex 0x270f), so comparing against it is an ordinary
/// int comparison, not a floating-point infinity.
/// </summary>
public static class Distance
{
    public const int Infinite = 0x270f;
}
