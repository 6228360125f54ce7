public enum FinancesPanelGroupTabType
{
    /// <summary>
    /// None is -1, so tabs start at 0 and default(...) is Shop.
    /// </summary>
    None = -1,
    Shop = 0,
    Exchange = 1,
    Voucher = 2,
    Count = 3,
    /// <summary>
    /// Named by UIManager's shop-result check; no tab of the finances group has this type.
    /// </summary>
    Stats = 4
}
