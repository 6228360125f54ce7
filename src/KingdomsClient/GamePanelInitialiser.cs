namespace KingdomsClient
{
    /// <summary>
    /// Holds the values a panel needs and hands them to the panel's Setup when the panel is
    /// shown. Returning false refuses the show.
    /// </summary>
    public abstract class GamePanelInitialiser
    {
        public abstract bool Initialise(GamePanel panel);
    }
}
