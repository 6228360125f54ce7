/// <summary>
/// StarterPack is 0 and the gold packs take 1 to 5; None and Count are both 6.
/// </summary>
public enum ShopItemType
{
	StarterPack = 0,
	GoldPack0,
	GoldPack1,
	GoldPack2,
	GoldPack3,
	GoldPack4,
	None,
	Count = 6,
}
