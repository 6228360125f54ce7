/// <summary>
/// Default is 0; Android tiers take 1 to 5, iPad 6 to 10, and Windows 11 to 15.
/// </summary>
public enum QualityType
{
	Default = 0,
	Android0VeryHigh,
	Android1High,
	Android2Middle,
	Android3Low,
	Android4VeryLow,
	iPad2,
	iPad3,
	iPad4,
	iPad5,
	iPad6,
	Windows0VeryHigh,
	Windows1High,
	Windows2Middle,
	Windows3Low,
	Windows4VeryLow,
}
