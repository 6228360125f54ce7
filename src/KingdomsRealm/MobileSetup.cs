namespace KingdomsRealm
{
    /// <summary>
    /// The tuning of one kind of herd: how long each grazer action takes and what it yields at a
    /// collector's tier.
    /// </summary>
    public abstract class MobileSetup
    {
        public abstract int GrazerCollectionSeconds(GrazerActionType actionType);
        public abstract int TierCollectionValue(GrazerActionType actionType, int tier);
    }
}
