/// <summary>
/// Gives two sequence modes, sample-accurate at 0 and normal transition at 1.
/// </summary>
public enum DynamicSequenceType
{
    DynamicSequenceType_SampleAccurate = 0,
    DynamicSequenceType_NormalTransition = 1
}
