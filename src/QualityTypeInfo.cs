/// <summary>
/// Provides extension methods that group QualityType values into five Windows tiers and five iPad
/// tiers. IsCustomQuality is the same test as IsIPad, so Windows tiers and any other value count as
/// not custom.
/// </summary>
public static class QualityTypeInfo
{
    public static bool IsWindows(this QualityType quality)
    {
        switch (quality)
        {
            case QualityType.Windows0VeryHigh:
            case QualityType.Windows1High:
            case QualityType.Windows2Middle:
            case QualityType.Windows3Low:
            case QualityType.Windows4VeryLow:
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsIPad(this QualityType quality)
    {
        switch (quality)
        {
            case QualityType.iPad2:
            case QualityType.iPad3:
            case QualityType.iPad4:
            case QualityType.iPad5:
            case QualityType.iPad6:
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsCustomQuality(this QualityType quality)
    {
        return quality.IsIPad();
    }
}
