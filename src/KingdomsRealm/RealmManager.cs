namespace KingdomsRealm
{
    /// <summary>
    /// Realm-wide constants.
    /// </summary>
    public static class RealmManager
    {
        /// <summary>
        /// The number of real resources, ResourceType 0 to Count - 1: the length of the player's
        /// resource array.
        /// </summary>
        public const int ResourceCount = (int)ResourceType.Count;
    }
}
