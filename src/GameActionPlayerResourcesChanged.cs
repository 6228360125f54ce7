using KingdomsRealm;

/// <summary>
/// Example:
/// Players Resources have changed.
/// </summary>

public class GameActionPlayerResourcesChanged : GameAction
{
    public GameActionPlayerResourcesChanged(int[] newResourceValues)
    {
    }
}
