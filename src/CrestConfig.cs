using System;

/// <summary>
/// A player's crest: one value per CrestAttributeType, written as the values separated by spaces.
/// </summary>
public class CrestConfig
{
    public CrestConfig(int[] attributeValues)
    {
        AttributeValues = attributeValues;
    }

    public int[] AttributeValues { get; private set; }

    /// <summary>
    /// The first value of every attribute.
    /// </summary>
    public static CrestConfig CreateDefaultSetup()
    {
        return new CrestConfig(new int[(int)CrestAttributeType.Count]);
    }

    public static string Serialize(CrestConfig config)
    {
        return string.Join(" ", config.AttributeValues);
    }

    public static CrestConfig Deserialize(string s)
    {
        return new CrestConfig(Array.ConvertAll(s.Trim().Split(' '), int.Parse));
    }
}
