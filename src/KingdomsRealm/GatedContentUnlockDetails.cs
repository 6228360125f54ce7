namespace KingdomsRealm
{
    /// <summary>
    /// The texts that announce a newly unlocked piece of gated content.
    /// </summary>
    public class GatedContentUnlockDetails
    {
        public string   Title;
        public string   Header;
        public string   Description;
        public string[] BulletPoints;
    }
}
