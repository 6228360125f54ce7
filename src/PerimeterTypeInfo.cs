/// <summary>
/// Classifies perimeter types; inner, outer and gatehouse walls count as town walls.
/// </summary>
public static class PerimeterTypeInfo
{
    public static bool IsTownWall( PerimeterType perimeterType )
    {
        return perimeterType == PerimeterType.InnerWall || perimeterType == PerimeterType.OuterWall || perimeterType == PerimeterType.GatehouseWall;
    }
}
