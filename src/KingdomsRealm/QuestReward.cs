/*
 * Holds a quest reward's kind and amount, and maps a reward kind onto the resource enum.
 */
namespace KingdomsRealm
{
    public class QuestReward
    {
        public QuestReward(QuestRewardType rewardType, int amount)
        {
            Amount = amount;
            RewardType = rewardType;
        }

        public int Amount { get; private set; }
        public QuestRewardType RewardType { get; private set; }

        public static ResourceType RewardToResourceType(QuestRewardType rewardType)
        {
            // Any kind with a value above Monarch collapses to OnceMonarch before the cast to
            // ResourceType.
            return (ResourceType)(rewardType > QuestRewardType.Monarch ? QuestRewardType.OnceMonarch : rewardType);
        }
    }
}
