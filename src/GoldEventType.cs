/// <summary>
/// Lists three gold-earning events, with Count equal to 3.
/// </summary>
public enum GoldEventType
{
    FindGoldDeposit = 0,
    TradingCattle = 1,
    HuntingWolves = 2,
    Count = 3
}
