namespace KingdomsClient
{
    /// <summary>
    /// The pages of the construction options panel, in the order of their tabs ("0CityTab" ..
    /// "3ConstructionTab").
    /// </summary>
    public enum ConstructionPanelPageType
    {
        City = 0,
        Resources,
        Military,
        Construction,
        Count
    }
}
