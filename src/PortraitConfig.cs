using System;

/// <summary>
/// A player's portrait: one value per PortraitAttributeType, written as the values separated by
/// spaces.
/// </summary>
public class PortraitConfig
{
    public PortraitConfig(int[] attributeValues)
    {
        AttributeValues = attributeValues;
    }

    public int[] AttributeValues { get; private set; }

    public GenderType Gender
    {
        get { return (GenderType)AttributeValues[(int)PortraitAttributeType.Gender]; }
    }

    /// <summary>
    /// The first value of every attribute; the helmeted variant wears the first helmet.
    /// </summary>
    public static PortraitConfig CreateDefaultSetup(bool helmeted = false)
    {
        int[] values = new int[(int)PortraitAttributeType.Count];
        if (helmeted)
            values[(int)PortraitAttributeType.Helmet] = 1;
        return new PortraitConfig(values);
    }

    public static string Serialize(PortraitConfig config)
    {
        return string.Join(" ", config.AttributeValues);
    }

    public static PortraitConfig Deserialize(string s)
    {
        return new PortraitConfig(Array.ConvertAll(s.Trim().Split(' '), int.Parse));
    }
}
