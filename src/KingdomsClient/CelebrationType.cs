/*
 * Fourteen celebration kinds, from Gated at 0 to HOTDGift at 13, with no None member.
 */
namespace KingdomsClient
{
	public enum CelebrationType
	{
		Gated = 0,
		RewardDailyGold,
		RewardDailyHonour,
		RewardDailySkilledWorker,
		RewardDailySilver,
		QuestReward,
		PVP,
		MasterComplete,
		GoldPurchased,
		RegistrationGift,
		PlayerGift,
		VoucherGift,
		RealmResetCompensationGift,
		HOTDGift,
	}
}
