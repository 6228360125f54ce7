/*
 * Computes a 30 percent purchase bonus while the bonus flag is unused, and reports starter pack
 * state; both checks are virtual.
 */
using System;

public class TWBShop 
{
    private const float InitialPurchaseBonus = 0.3f;

    protected bool m_starterPackUsed;
    protected bool m_bonusGoldUsed;


    public TWBShop() : base()
    {
    }

    public virtual bool HasPurchasedStarterPack
    {
        get { return m_starterPackUsed; }
    }

    public int BonusAmount(ShopItemType itemType, int value)
    {
        if (!BonusPurchaseAvailable || itemType == ShopItemType.None)
        {
            return 0;
        }
        // E.g. a value of 100 gives 30, while a None item or a used bonus gives 0.
        return (int) Math.Round(value*InitialPurchaseBonus);
    }

    public virtual bool BonusPurchaseAvailable
    {
        get { return !m_bonusGoldUsed; }
    }
}
