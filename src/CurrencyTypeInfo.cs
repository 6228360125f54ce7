/// <summary>
/// Turns a three-letter currency code into a CurrencyType. Matching is exact and case-sensitive, so
/// "gbp", null or an unknown code all give CurrencyType.None.
/// </summary>
public static class CurrencyTypeInfo
{
    public static CurrencyType GetCurrency(string currencyString)
    {
        switch (currencyString)
        {
            case "GBP":
                return CurrencyType.GBP;
            case "EUR":
                return CurrencyType.Eur;
            case "USD":
                return CurrencyType.USD;
            case "YEN":
                return CurrencyType.Yen;
        }
        return CurrencyType.None;
    }
}
