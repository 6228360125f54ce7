namespace KingdomsRealm
{
    /// <summary>
    /// Base of the realm-wide managers (fish, forest, natural resources) that work over the whole
    /// realm rather than one cell.
    /// </summary>
    public abstract class SystemManager
    {
        protected SystemManager(RealmState realmState)
        {
            RealmState = realmState;
        }

        public RealmState RealmState { get; private set; }
    }
}
