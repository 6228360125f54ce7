/// <summary>
/// Names four currencies, with None at 0, which is the enum's default value.
/// </summary>
public enum CurrencyType
{
    None = 0,
    USD = 1,
    GBP = 2,
    Eur = 3,
    Yen = 4
}
