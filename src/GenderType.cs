/// <summary>
/// Gives Male 0 and Female 1, with None last at 2, so the enum's default value 0 is Male.
/// </summary>
public enum GenderType
{
    Male = 0,
    Female = 1,
    None = 2
}
